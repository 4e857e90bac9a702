// Stand-in for how the engine hands an AnimationEvent to the scripts on the animated object:
// a receiver taking one parameter gets the event itself, or the event's float, int (or enum),
// string or object parameter, by the parameter's type; one taking none is just called.
using System;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class AnimationEvent
    {
        internal void Send(GameObject go)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb._destroyed) continue;
                MethodInfo m = Engine.FindMethod(mb.GetType(), functionName, 1);
                if (m == null) received |= Engine.Send(mb, functionName);
                else
                {
                    Engine.Invoke(mb, m, new[] { Argument(m.GetParameters()[0].ParameterType) });
                    received = true;
                }
            }
            if (!received && messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError(string.Format("AnimationEvent '{0}' has no receiver!", functionName));
        }

        private object Argument(Type type)
        {
            if (type == typeof(AnimationEvent)) return this;
            if (type == typeof(float)) return floatParameter;
            if (type == typeof(int)) return intParameter;
            if (type.IsEnum) return Enum.ToObject(type, intParameter);
            if (type == typeof(string)) return stringParameter;
            return type.IsInstanceOfType(objectReferenceParameter) ? objectReferenceParameter : null;
        }
    }
}
