using System.Collections.Generic;
using UnityEngine.Assertions;

namespace CommandLibrary
{
    /// <summary>
    /// Runs commands one after another, advanced by Update. The time a finished command leaves
    /// over goes on to the next one in the same Update, and commands may enqueue more while the
    /// queue runs.
    /// </summary>
    public class CommandQueue
    {
        private readonly Queue<CommandDelegate> commands = new Queue<CommandDelegate>();
        private readonly string name;

        public CommandQueue() : this(string.Empty)
        {
        }

        public CommandQueue(string name)
        {
            this.name = name;
        }

        public void Enqueue(params CommandDelegate[] commands)
        {
            foreach (var command in commands)
            {
                Assert.IsTrue(command != null, "command != null");
                this.commands.Enqueue(command);
            }
        }

        /// <summary>
        /// Advances the queue by deltaTime seconds.
        /// </summary>
        /// <returns>True once the queue is empty.</returns>
        public bool Update(double deltaTime)
        {
            while (commands.Count > 0)
            {
                if (!commands.Peek()(ref deltaTime, name))
                {
                    return false;
                }

                commands.Dequeue();
            }

            return true;
        }
    }
}
