/*
 * Hosts a CommandQueue that advances by frame time each Update and runs an optional callback when
 * disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommandLibrary;

namespace Belrino.Mahjong
{
	public class CommandQueueBehaviour : MonoBehaviour 
	{
		private CommandQueue queue;
        private System.Action onDisableAction;

		/// <summary>
		/// Null until Awake creates the queue.
		/// </summary>
		public CommandQueue Queue
		{
			get
			{
				return queue;
			}
		}

        /// <summary>
        /// Write-only; a new value replaces the previous callback, and null disables it.
        /// </summary>
        public System.Action OnDisableAction
        {
            set
            {
                onDisableAction = value;
            }
        }

        void Awake()
		{
			queue = new CommandQueue("cqb");
		}

		void Update() 
		{
			queue.Update(Time.deltaTime);
		}

        private void OnDisable()
        {
            if (onDisableAction != null)
            {
                onDisableAction();
            }
        }
    }
}
