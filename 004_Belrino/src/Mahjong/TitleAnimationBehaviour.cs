/*
 * Drives the title animation and plays title sounds in order. TriggerSecondAnim marks the first
 * animation done, then waits until FirstStart is cleared before firing the GameLoaded trigger.
 * Each PlaySound adds a temporary AudioSource that plays the next clip and is removed and
 * destroyed after the clip's length. Disabling destroys any sources still listed.
 */
using CommandLibrary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class TitleAnimationBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private AudioClip[] titleSounds;

        private List<AudioSource> audioSourceList;

        /// <summary>
        /// Index of the next clip; it must stay below titleSounds.Length, and Reset returns it to
        /// the first clip.
        /// </summary>
        private uint soundCount;

        public bool FirstStart { get; set; }

        public bool AnimDone { get; private set; }

        public Animator Animator { get { return animator; } }

        public IEnumerator TriggerSecondAnim()
        {
            AnimDone = true;
            // Polls once per frame until FirstStart is set to false.
            while(FirstStart)
            {
                yield return new WaitForEndOfFrame();
            }
            Animator.SetTrigger("GameLoaded");
        }

        private void Awake()
        {
            AnimDone = false;
            FirstStart = true;
            audioSourceList = new List<AudioSource>();
        }

        /// <summary>
        /// Unity also calls Reset in the editor when the component is added or reset.
        /// </summary>
        public void Reset()
        {
            soundCount = 0;
        }

        public void PlaySound()
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            audioSourceList.Add(source);
            source.clip = titleSounds[soundCount];
            source.playOnAwake = false;
           
            var cmdQueue = new CommandQueue();

            cmdQueue.Enqueue(Commands.Do(() =>
            {
                source.Play();
            }));

            cmdQueue.Enqueue(Commands.WaitForSeconds(source.clip.length));

            cmdQueue.Enqueue(Commands.Do(() =>
            {
                audioSourceList.Remove(source);
            }));

            cmdQueue.Enqueue(Commands.Do(() =>
            {
                Destroy(source);
            }));
            StartCoroutine(cmdQueue.WaitTillFinished());

            soundCount++;
        }

        public void OnDisable()
        {
            audioSourceList.ForEach(source =>
            {
                Destroy(source);
            });
        }
    }
}
