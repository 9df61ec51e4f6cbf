/*
 * Stretches the object up and down along y forever while it is enabled. Awake takes the scale set
 * in the scene and derives a shorter and a longer target from it, and each enable alternates
 * between those targets.
 */
using UnityEngine;
using CommandLibrary;
using System;

public class ShopRay : MonoBehaviour
{
    /// <summary>
    /// 缩放变化量。
    /// </summary>
    private const float scaleChange = 0.10f;

    /// <summary>
    /// 缩放持续时间。
    /// </summary>
    private const float scaleDuration = 1.00f;

    private Vector3 startScale;
    private Vector3 endScale;

    private void Awake()
    {
        this.startScale = this.transform.localScale;
        // For example, a y scale of 2 gives a start y of 1.8 and an end y of 2.2.
        this.startScale.y *= (1.0f - ShopRay.scaleChange);
        this.endScale = this.transform.localScale;
        this.endScale.y *= (1.0f + ShopRay.scaleChange);
    }

    private void OnEnable()
    {
        this.transform.localScale = Vector3.one;

        var queue = new CommandLibrary.CommandQueue();
        queue.Enqueue(CommandLibrary.Commands.RepeatForever(this.EffectTickCommands()));

        this.StartCoroutine(queue.WaitTillFinished(true));
    }

    private void OnDisable()
    {
        this.StopAllCoroutines();
    }

    private CommandLibrary.CommandDelegate[] EffectTickCommands()
    {
        // The duration is drawn once, when this array is built in OnEnable, so both halves of
        // every repeat share one value between 0.9 and 1.1 seconds.
        float duration = ShopRay.scaleDuration * UnityEngine.Random.Range(0.9f, 1.1f);

        return new CommandLibrary.CommandDelegate[]
        {
            CommandLibrary.Commands.ScaleTo(this.gameObject, this.endScale, duration, CommandLibrary.Ease.InOutSin()),
            CommandLibrary.Commands.ScaleTo(this.gameObject, this.startScale, duration, CommandLibrary.Ease.InOutSin()),
        };
    }
}
