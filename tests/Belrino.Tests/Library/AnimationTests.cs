using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Belrino.Mahjong;
using CommandLibrary;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Library
{
    /// <summary>
    /// Animations run through CommandQueue: the score bar's count-up, and the queue's timing rules
    /// that every animation rests on.
    /// </summary>
    [Collection("Engine")]
    public class AnimationTests : System.IDisposable
    {
        public void Dispose()
        {
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// Only fields declared on the object's own type are searched; an unknown name gives a null
        /// FieldInfo, and GetValue then throws NullReferenceException.
        /// </summary>
        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void ScoreBarCountsUpToTheScoreAndFillsTheBar()
        {
            var folder = Belrino.Tests.Data.DataFrameworkSetup.NewFolder("scorebar");
            Engine.Reset(folder, Path.Combine(folder, "persistent"));
            var bar = Engine.BuildRoot(typeof(ScoreBar)).GetComponent<ScoreBar>();
            var stars = new Animator[3];
            for (var i = 0; i < stars.Length; i++)
            {
                stars[i] = new GameObject("star" + i).AddComponent<Animator>();
            }

            // Three Animators go into the star meter's private stars field, one for each of the
            // three thresholds passed to SetProgress below.
            typeof(StarMeter).GetField("stars", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Get(bar, "starMeter"), stars);
            var text = (TMPro.TMP_Text)Get(bar, "scoreText");
            var fill = (UnityEngine.UI.Image)Get(bar, "scoreBar");

            bar.Reset();
            // The score of 150 is set against thresholds of 100, 200 and 300; the eight steps of
            // 1/30 s that follow advance about 0.27 s.
            bar.SetProgress(150, new[] { 100f, 200f, 300f }, 0, 0.5f);
            for (var i = 0; i < 8; i++)
            {
                Engine.Step(1 / 30f);
            }

            // Half way through the fill the text shows a number on its way up.
            Assert.InRange(int.Parse(text.text), 1, 149);
            Assert.InRange(fill.fillAmount, 0.01f, 0.47f);

            for (var i = 0; i < 30; i++)
            {
                Engine.Step(1 / 30f);
            }

            Assert.Equal("150", text.text);
            // The final fill is the score's share of the top threshold scaled by
            // MaxFillForLastStar, that is 150/300 of it, compared to 4 decimals.
            Assert.Equal(150 * StarMeter.MaxFillForLastStar / 300, fill.fillAmount, 4);
            Assert.Equal(1f, text.transform.localScale.x);
        }

        private static IEnumerator<CommandDelegate> Steps(List<string> log)
        {
            log.Add("a");
            yield return null;
            log.Add("b");
            yield return Commands.WaitForSeconds(0.25);
            log.Add("c");
        }

        [Fact]
        public void QueuePassesLeftOverTimeOnAndWaitsForTheLongestOfParallels()
        {
            var log = new List<string>();
            var value = 0f;
            var queue = new CommandQueue();
            queue.Enqueue(
                Commands.ChangeTo(new Ref<float>(() => value, v => value = v), 10, 1),
                Commands.Parallel(Commands.WaitForSeconds(0.125), Commands.WaitForSeconds(0.5)),
                Commands.Repeat(2, Commands.Do(() => log.Add("repeat"))),
                Commands.Require(() => false, Commands.Do(() => log.Add("skipped"))),
                Commands.Coroutine(() => Steps(log)));

            // ChangeTo runs from 0 to 10 over 1 s, so 0.25 s gives 2.5. The next 0.875 s finishes
            // the change after 0.75 s and passes 0.125 s into the parallel, whose longest wait is
            // 0.5 s.
            Assert.False(queue.Update(0.25));
            Assert.Equal(2.5f, value);
            Assert.False(queue.Update(0.875));
            Assert.Equal(10f, value);
            Assert.Empty(log);

            // 0.125 s was left after the change; the parallel needs 0.375 s more.
            Assert.False(queue.Update(0.375));
            Assert.Equal(new[] { "repeat", "repeat", "a" }, log);
            // After the null yield the coroutine logs "b" and starts its 0.25 s wait, which this
            // update and the next 0.125 s cover together. Update returns true only once the whole
            // queue is done.
            Assert.False(queue.Update(0.125));
            Assert.Equal("b", log[3]);
            Assert.True(queue.Update(0.125));
            Assert.Equal("c", log[4]);
        }
    }
}
