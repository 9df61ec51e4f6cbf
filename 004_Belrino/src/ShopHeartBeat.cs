/*
 * Makes the object pulse like a heartbeat until it is disabled. OnEnable resets the scale and
 * starts a coroutine that runs a command queue, which repeats one cycle forever: a long pause,
 * then two quick pulses separated by a short pause. OnDisable stops that coroutine, so every
 * re-enable starts a fresh cycle from scale one.
 */
using UnityEngine;
using CommandLibrary;
using UnityEngine.Assertions;

/// <summary>
/// 心跳效果。
/// </summary>
public class ShopHeartBeat : MonoBehaviour
{
    /// <summary>
    /// 心跳放大持续时间。
    /// </summary>
    [SerializeField]
    private float beatScaleUpDuration = 0.10f;

    /// <summary>
    /// 心跳缩放大小。
    /// </summary>
    [SerializeField]
    private float beatScale = 1.1f;

    /// <summary>
    /// 心跳缩小持续时间。
    /// </summary>
    [SerializeField]
    private float beatScaleDownDuration = 0.20f;

    /// <summary>
    /// 心跳动效暂停时间。
    /// </summary>
    [SerializeField]
    private float beatPause = 0.10f;

    /// <summary>
    /// 心跳动效暂停时间(长)。
    /// </summary>
    [SerializeField]
    private float beatPauseLong = 0.50f;

    private void Awake()
    {
        // Every duration and pause must be positive; these checks run once, before the first
        // OnEnable.
        Assert.IsTrue(this.beatScaleUpDuration > 0f, "beatScaleUpDuration > 0f");
        Assert.IsTrue(this.beatScaleDownDuration > 0f, "beatScaleDownDuration > 0f");
        Assert.IsTrue(this.beatPause > 0f, "beatPause > 0f");
        Assert.IsTrue(this.beatPauseLong > 0f, "beatPauseLong > 0f");
    }

    private void OnEnable()
    {
        // Without this reset, a loop stopped mid-pulse by OnDisable would leave the object
        // enlarged when the cycle restarts.
        this.transform.localScale = Vector3.one;

        var queue = new CommandLibrary.CommandQueue();
        queue.Enqueue(CommandLibrary.Commands.RepeatForever(this.EffectTickCommands()));

        this.StartCoroutine(queue.WaitTillFinished(true));
    }

    private void OnDisable()
    {
        // This stops every coroutine on this behaviour, which ends the repeating queue started in
        // OnEnable.
        this.StopAllCoroutines();
    }

    private CommandLibrary.CommandDelegate[] EffectTickCommands()
    {
        // With the defaults, one cycle takes 0.5 + 0.1 + 0.2 + 0.1 + 0.1 + 0.2 = 1.2 seconds.
        return new CommandLibrary.CommandDelegate[]
        {
            CommandLibrary.Commands.WaitForSeconds(this.beatPauseLong),
            CommandLibrary.Commands.ScaleTo(this.gameObject, this.beatScale, this.beatScaleUpDuration, CommandLibrary.Ease.OutSin()),
            CommandLibrary.Commands.ScaleTo(this.gameObject, 1f, this.beatScaleDownDuration, CommandLibrary.Ease.InSin()),
            CommandLibrary.Commands.WaitForSeconds(this.beatPause),
            CommandLibrary.Commands.ScaleTo(this.gameObject, this.beatScale, this.beatScaleUpDuration, CommandLibrary.Ease.OutSin()),
            CommandLibrary.Commands.ScaleTo(this.gameObject, 1f, this.beatScaleDownDuration, CommandLibrary.Ease.InSin()),
        };
    }
}
