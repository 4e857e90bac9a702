using SystemLog = LanleVan.Framework.Log;
using Touch = UnityEngine.Touch;
using Input = UnityEngine.Input;

namespace LanleVan.Framework.InputManagement.InputCollectors
{
    public class MultiTouchInputCollector : IInputCollector
    {
        private static SystemLog.Notify Log = LanleVan.Framework.Log.Notify.GetInstance(typeof(MultiTouchInputCollector));

        /// <summary>
        /// Writes each touch into the slot indexed by its fingerId, so inputs must hold at least
        /// InputManager.MAX_INPUTS entries. Slots with no touch this frame are left untouched.
        /// </summary>
        public void CollectInput(ref TrackedInput[] inputs)
        {
            Touch[] touches = Input.touches;
            foreach (Touch t in touches)
            {
                // An out-of-range finger id logs a warning and is skipped; touches after it in the
                // array are still stored.
                if (t.fingerId >= InputManager.MAX_INPUTS)
                {
                    Log.Warning("Bad Touch ID: " + t.fingerId);
                    continue;
                }

                inputs[t.fingerId].SetInput(t);
            }
        }
    }
}
