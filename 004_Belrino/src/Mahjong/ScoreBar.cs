/*
 * Drives the level score bar, which is made of a fill image, a score text and a star meter.
 * AddProgress is called for each score gain and queues steps on progressAddQueue, which Update
 * advances every frame: set the text, animate the fill, record last, then light any newly passed
 * stars. SetProgress instead plays a one-off coroutine that fills the bar and counts up the text
 * while stars appear at staggered times. Reset stops coroutines and clears the score, the stars
 * and the fill. All of these paths share current, last and starsReached.
 */
using UnityEngine;
using UnityEngine.UI;
using CommandLibrary;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System.Linq;

namespace Belrino.Mahjong
{
  public class ScoreBar : MonoBehaviour
  {
    /// <summary>
    /// About 0.083 seconds per queued fill step. It is also the default fill time for SetProgress.
    /// </summary>
    private const float AddDuration = 0.5f / 6f;

    /// <summary>
    /// Scale the text gets when the counted value lands on its target, and the scale
    /// ScaleTextToNormal eases toward.
    /// </summary>
    private const float TextFillAnimationPopScale = 0.8f;
    private const float TextFillAnimationRecoverSpeed = 2.5f; // > 1 is faster
    
    [SerializeField]
    private StarMeter starMeter;

    [SerializeField]
    private Image scoreBar;

    [SerializeField]
    private TMPro.TMP_Text scoreText;

    [SerializeField]
    private ParticleSystem starredParticles;

    [SerializeField]
    private float starTimeStartOffset = 0f;

    [SerializeField]
    private float starTimeOffset;


    /// <summary>
    /// current is the score total shown, last is the total the bar had reached after its last
    /// finished fill step, and starsReached is the index of the next star threshold to pass.
    /// </summary>
    private float current;
    private float last;
    private int starsReached;

    private CommandQueue progressAddQueue = new CommandQueue();


    private static AudioController Audio
    {
      get
      {
        return AudioController.Instance;
      }
    }


    public void AdjustStarPositions(float[] starScores)
    {
      starMeter.SetPositionsForScores(starScores);
    }

    public void AddProgress(float deltaScore, float[] starScores)
    {
      // A difference between last and current means a fill step is still pending. The queue is
      // replaced, dropping those steps, so the new fill runs from the bar's present fill straight
      // to the new total.
      if (!Mathf.Approximately(last, current) && starsReached < starMeter.StarCount)
      {
        progressAddQueue = new CommandQueue();
      }

      current += deltaScore;
      
      progressAddQueue.Enqueue(Commands.Do(() =>
      {
        SetText(((int)current).ToString());
      }));

      // Once every star is lit, only the text keeps changing and the bar stays where it is.
      if (starsReached == starMeter.StarCount)
      {
        return;
      }

      // The lambdas read the field current when they run, not when they are queued.
      progressAddQueue.Enqueue(Commands.Coroutine(() => UpdateBar(current, starScores, AddDuration, Ease.Linear())));
      progressAddQueue.Enqueue(Commands.Do(() => last = current));

      if (IsNextstarReached(current, starScores))
      {
        progressAddQueue.Enqueue(Commands.Coroutine(() => ShowStar(current, starScores)));
      }
    }

    private bool IsNextstarReached(float score, float[] starScores)
    {
      // For example, thresholds {100, 200, 300} with starsReached 1 and score 250 give true.
      if (starsReached >= starScores.Length)
      {
        return false;
      }

      return score >= starScores[starsReached];
    }

    /// <summary>
    /// Runs the bar fill, the text count and starCount star reveals in parallel. Star i appears at
    /// starTimeStartOffset + i * starTimeOffset, so offsets 0.5 and 0.3 give 0.5, 0.8 and 1.1 s.
    /// This method does not change starsReached.
    /// </summary>
    public void SetProgress(float score, float[] starScores, int starCount, float fillDuration = AddDuration, System.Action endAction = null)
    {
      var commandQueue = new CommandQueue();

      var pars = new List<CommandDelegate>();
      pars.Add(Commands.Coroutine(() => UpdateBar(score, starScores, fillDuration, Ease.Linear())));
      pars.Add(Commands.Coroutine(() => UpdateText(score, fillDuration, Ease.Linear())));

      for (int i = 0; i < starCount; i++)
      {
        var index = i;
        
        pars.Add(Commands.Sequence(
          Commands.WaitForSeconds(starTimeStartOffset + i * starTimeOffset),
          Commands.Do(() => 
            { 
              ShowOneStar(index); 
              Audio.PlayAudio(SoundEffectType.GetStar, index: index); 
            })));
      }

      if (endAction != null)
      {
        // endAction fires at the same delay as the second star, whatever starCount is.
        pars.Add(Commands.Sequence(
          Commands.WaitForSeconds(starTimeStartOffset + starTimeOffset),
          Commands.Do(() => { endAction.Invoke(); })));
      }

      commandQueue.Enqueue(Commands.Parallel(pars.ToArray()));

      // Runs only after every parallel part has finished.
      commandQueue.Enqueue(Commands.ScaleTo(scoreText.gameObject, 1, 0.3f, Ease.OutBack(1.3f)));

      StartCoroutine(commandQueue.WaitTillFinished());
    }

    public void Reset()
    {
      StopAllCoroutines();

      current = 0;
      last = 0;

      SetText("0");
      starsReached = 0;
      scoreBar.fillAmount = 0;

      for (var i = 0; i < starMeter.StarCount; i++)
      {
        starMeter.DisableStar(i);
      }
    }


    private void Awake()
    {
      Assert.IsTrue(starMeter != null, "starMeter != null");
      Assert.IsTrue(scoreBar != null, "scoreBar != null");
      Assert.IsTrue(scoreText != null, "scoreText != null");
      Assert.IsTrue(starTimeOffset > 0, "starTimeOffset > 0");
      Assert.IsTrue(starTimeStartOffset > 0, "starTimeStartOffset > 0");
    }

    private void Update()
    {
			progressAddQueue.Update(Time.deltaTime);
    }

    /// <summary>
    /// Places the last star's threshold at MaxFillForLastStar of the bar. If that constant were 0.9
    /// and the last star were 1000, maxFill would be about 1111 and a score of 500 would fill 0.45.
    /// </summary>
    private IEnumerator<CommandDelegate> UpdateBar(float score, float[] starScores, float duration, CommandEase ease)
    {
      var maxFill = starScores[starMeter.StarCount - 1] / StarMeter.MaxFillForLastStar;
      var percentage = score / maxFill;
      var clampedTargetScore = Mathf.Clamp01(percentage);
      // Reaching the last star's share jumps straight to a full bar.
      if (clampedTargetScore >= StarMeter.MaxFillForLastStar)
      {
        clampedTargetScore = 1;
      }

      var fillRef = new Ref<float>(() => scoreBar.fillAmount, newFill => { scoreBar.fillAmount = newFill; });

      yield return Commands.ChangeTo(fillRef, clampedTargetScore, duration, ease);
    }

    /// <summary>
    /// Tweens a local value from current to target. Each time its integer part changes, current and
    /// the text follow, which leaves current at the target when the tween ends. The text scale
    /// snaps to 1 on each step and to the pop scale when the value lands on the target.
    /// </summary>
    private IEnumerator<CommandDelegate> UpdateText(float target, float duration, CommandEase ease)
    {
      var animValue = current;
      var sizeDeltaRef = new Ref<float>(() => animValue, val => 
      {
        animValue = val;

        if ((int)animValue != (int)current)
        {
          current = animValue;
          SetText(((int)current).ToString());

          if (Mathf.Approximately(current, target))
          {
            scoreText.transform.localScale = Vector3.one * TextFillAnimationPopScale;
          }
          else
          {
            scoreText.transform.localScale = Vector3.one;
          }
        }
      });

      var parallels = new List<CommandDelegate>();
      parallels.Add(Commands.Coroutine(() => ScaleTextToNormal(duration)));
      parallels.Add(Commands.ChangeTo(sizeDeltaRef, target, duration, ease));
      yield return Commands.Parallel(parallels.ToArray());
    }

    private IEnumerator<CommandDelegate> ScaleTextToNormal(float duration)
    {
      // Lerps toward the pop scale with a factor of 2.5 × deltaTime per frame until duration runs
      // out.
      while (duration > 0)
      {
        duration -= Time.deltaTime;
        scoreText.transform.localScale = Vector3.Lerp(scoreText.transform.localScale, Vector3.one * TextFillAnimationPopScale, TextFillAnimationRecoverSpeed * Time.deltaTime);
        yield return null;
      }
    }

    private IEnumerator<CommandDelegate> ShowStar(float score, float[] starScores)
    {
      var parallels = new List<CommandDelegate>();
      // Lights every threshold the score has passed in one go. For example, jumping from 50 to 350
      // with thresholds 100, 200 and 300 lights three stars.
      while (IsNextstarReached(score, starScores))
      {
        starsReached++;

        // The index is copied so that each closure keeps its own star.
        var index = starsReached - 1;
        parallels.Add(Commands.Do(() => { ShowOneStar(index); Audio.PlayAudio(SoundEffectType.GetStar, index: index, pitch: 0.35f); }));
      }

      yield return Commands.Parallel(parallels.ToArray());
    }

    private void ShowOneStar(int index)
    {
      starMeter.EnableStar(index);
    }

    private void SetText(string text)
    {
      scoreText.text = text;
    }
  }
}
