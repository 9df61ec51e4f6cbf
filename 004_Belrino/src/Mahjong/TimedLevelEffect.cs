/*
 * Plays a one-shot clock animation that flies into a timer and then destroys its own game object.
 * Setting Timer starts the sequence: the clock resets, wobbles, moves to the timer while
 * shrinking, vanishes, and then the timer's parent bounces. TimerImpact bounces the timer itself
 * on its own.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using CommandLibrary;

namespace Belrino.Mahjong
{
  public class TimedLevelEffect : MonoBehaviour
  {
    [SerializeField]
    private float idleTime;

    [SerializeField]
    private float startDelay;

    [SerializeField]
    private RectTransform clock;

    private Transform timer;

    public Transform Timer
    {
      get
      {
        return timer;
      }
      // Each assignment starts a new sequence, so assigning twice runs two at once.
      set
      {
        timer = value;

        var commandQueue = new CommandQueue();
        commandQueue.Enqueue(Commands.Coroutine(TriggerEffect));
        StartCoroutine(commandQueue.WaitTillFinished());
      }
    }

    public void TimerImpact()
    {
      var commandQueue = new CommandQueue();
      commandQueue.Enqueue(Commands.ScaleTo(Timer, 0.85f, 0.3f, Ease.OutBounce()));
      commandQueue.Enqueue(Commands.ScaleTo(Timer, 1.0f, 0.2f, Ease.OutBounce()));
      StartCoroutine(commandQueue.WaitTillFinished());
    }

    private IEnumerator<CommandDelegate> TriggerEffect()
    {
      clock.anchoredPosition = Vector2.zero;
      clock.localScale = Vector3.one;
      clock.localRotation = Quaternion.identity;

      var qRef = new Ref<Quaternion>(() => clock.localRotation, val => { clock.localRotation = val; });

      yield return Commands.WaitForSeconds(0.3f);

      // Six swings between -15° and 15°, each round taking 0.3 s, for 1.8 s in total.
      for (int i = 0; i < 6; i++)
      {
        yield return Commands.RotateTo(qRef, Quaternion.Euler(0, 0, -15), 0.15f, Ease.InOutSin());
        yield return Commands.RotateTo(qRef, Quaternion.Euler(0, 0, 15), 0.15f, Ease.InOutSin());
      }

      yield return Commands.Parallel(
        Commands.MoveTo(clock.transform, Timer.position, 0.4f, Ease.InSin(), false),
        Commands.ScaleTo(clock.transform, 0.3f, 0.4f, Ease.OutSin()),
        Commands.RotateTo(qRef, Quaternion.identity, 0.3f, Ease.InSin()));
      // Zero scale hides the clock once it has reached the timer.
      clock.transform.localScale = Vector3.zero;

      yield return Commands.ScaleTo(Timer.parent, 0.85f, 0.2f, Ease.OutBounce());
      yield return Commands.ScaleTo(Timer.parent, 1.0f, 0.15f, Ease.OutBounce());

      // Destroying the whole object means the effect plays only once.
      Destroy(gameObject);
    }
  }
}
