/*
 * Plays a looping sparkle. On enable it hides every particle sprite and queues a repeating tick in
 * a command queue, which runs as a coroutine and stops on disable. Each tick fades and scales
 * several particles in parallel at random spots within the radius, each after a random delay. It
 * then waits before the next tick.
 */
using CommandLibrary;
using System.Collections.Generic;
using UnityEngine;
using Belrino.Extension;
using System;

namespace Belrino.Mahjong
{
    public class StarBarParticleEffect : MonoBehaviour
    {
        [SerializeField]
        private float timeTick;

        [SerializeField]
        private float lifeTime;

        [SerializeField]
        private float radius;

        [SerializeField]
        private SpriteRenderer[] particles;

        /// <summary>
        /// Invalid durations are only logged, and the effect still starts.
        /// </summary>
        private void Awake()
        {
            if (timeTick <= 0f)
            {
                Logger.Log(Logger.LogCode.DurationZeroOrLessError, "timeTick <= 0", transform.GetGameObjectDepth());
            }

            if (lifeTime <= 0f)
            {
                Logger.Log(Logger.LogCode.DurationZeroOrLessError, "lifeTime <= 0", transform.GetGameObjectDepth());
            }

            if (lifeTime / 2f <= 0f)
            {
                Logger.Log(Logger.LogCode.DurationZeroOrLessError, "lifeTime / 2f <= 0", transform.GetGameObjectDepth());
            }
        }

        private void OnEnable()
        {
            Array.ForEach(particles, p => 
            {
                // Zero scale and zero alpha keep the particles invisible until their effect
                // starts.
                p.transform.localScale = Vector3.zero;
                p.color = new Color(p.color.r, p.color.g, p.color.b, 0f);
            });

            var commandQueue = new CommandQueue();
            commandQueue.Enqueue(Commands.RepeatForever(EffectTickCommands()));
            StartCoroutine(commandQueue.WaitTillFinished());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private CommandDelegate[] EffectTickCommands()
        {
            // Integer Range excludes its upper bound, so a tick uses 1 to Length minus 1
            // particles, always taken from the start of the array.
            int randomParticleCount = UnityEngine.Random.Range(1, particles.Length);
            CommandDelegate[] showEffectsParallel = new CommandDelegate[randomParticleCount];
            for (int i = 0;  i < randomParticleCount; i++)
            {
                // Copied on each iteration so each lambda captures its own index.
                int index = i;
                showEffectsParallel[i] = Commands.Coroutine(() => ShowEffect(particles[index], UnityEngine.Random.Range(0.01f, timeTick)));
            }

            // The wait of timeTick + lifeTime covers the longest effect. With timeTick 0.5 and
            // lifeTime 1, a delay of up to 0.5 plus the one-second fade ends by 1.5.
            return new CommandDelegate[]
            {
                Commands.Parallel(showEffectsParallel),
                Commands.WaitForSeconds(timeTick + lifeTime)
            };           
        }

        private IEnumerator<CommandDelegate> ShowEffect(SpriteRenderer particle, float delay)
        {
            yield return Commands.WaitForSeconds(delay);

            Vector3 randomPosition = UnityEngine.Random.insideUnitCircle * radius;
            // Picks a random point in a disc of the given radius, at a local z of 1.
            particle.transform.localPosition = Vector3.zero + new Vector3(randomPosition.x, randomPosition.y, 1f);

            // The particle grows in over half of lifeTime and shrinks out over the other half, and
            // alpha follows the same timing in parallel.
            float time = lifeTime / 2f;
            CommandDelegate scaleCommands = Commands.Sequence(
                Commands.ScaleTo(particle.gameObject, 1f, time, Ease.InSin()),
                Commands.ScaleTo(particle.gameObject, 0f, time, Ease.OutSin())
            );

            CommandDelegate alphaCommands = Commands.Sequence(
                Commands.AlphaTo(particle, 1f, time, Ease.InSin()),
                Commands.AlphaTo(particle, 0f, time, Ease.OutSin())
            );       
  
            yield return Commands.Parallel(
                scaleCommands,
                alphaCommands 
            );
        }
    }
}
