/*
 * InputListener is the base for input handlers: subclasses must implement ProcessInput, while
 * Update, Abandon and DrawDebugGUI do nothing unless overridden. InputListenerStack keeps
 * listeners in the order they were added.
 */
using System.Collections.Generic;

namespace LanleVan.Framework.InputManagement
{
    public abstract class InputListener
    {
        protected delegate bool ProcessUpdateDelegate(TrackedInput[] inputs);
        protected ProcessUpdateDelegate updater;

        public abstract bool ProcessInput(TrackedInput[] inputs);

        public virtual void Update(float dt)
        {

        }

        public virtual void Abandon()
        {

        }

        public virtual void DrawDebugGUI(TrackedInput[] inputs, bool details)
        {

        }
    }

    public class InputListenerStack
    {
        /// <summary>
        /// Only the stack itself can replace the list; code in this assembly can read it and change
        /// its contents.
        /// </summary>
        internal List<InputListener> Listeners { get; private set; }

        public InputListenerStack()
        {
            Listeners = new List<InputListener>();
        }

        public void Add(InputListener listener)
        {
            Listeners.Add(listener);
        }
    }
}
