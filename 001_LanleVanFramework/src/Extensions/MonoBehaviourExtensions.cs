using System;
using System.Collections;

using UnityEngine;

using LanleVan.Framework.Concurrency;


namespace LanleVan.Framework.Extensions
{
    /// <summary>
    /// Extends the MonoBehaviour class with our specialized coroutine support.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        #region Execution Loop Extensions

        /// <summary>
        /// Enables a function execution to occur immediately after the standard Unity update loop.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour to enable the early update on.</param>
        /// <param name="earlyUpdateCallback">The function to execute directly after the standard Unity update loop.</param>
        public static void EnableEarlyUpdate(this MonoBehaviour monoBehaviour, Action earlyUpdateCallback)
        {
            // The callback runs once right away and then after every frame.
            earlyUpdateCallback();

            monoBehaviour.StartCoroutine(EarlyUpdateLoop(earlyUpdateCallback));
        }

        /// <summary>
        /// Internal coroutine to create the early update control loop.
        /// </summary>
        /// <param name="earlyUpdateCallback">The function to execute directly after the standard Unity update loop.</param>
        private static IEnumerator EarlyUpdateLoop(Action earlyUpdateCallback)
        {
            while (true)
            {
                // Resumes after the frame has been rendered, so it runs after all Update and
                // LateUpdate calls. The loop never ends by itself. It stops only with the
                // MonoBehaviour's coroutines, for example when its GameObject is deactivated or
                // destroyed.
                yield return new WaitForEndOfFrame();
                earlyUpdateCallback();
            }
        }

        /// <summary>
        /// Enables a function execution to occur immediately after the standard Unity fixed update loop.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour to enable the late fixed update on</param>
        /// <param name="lateFixedUpdateCallback">The function to execute directly after the standard Unity fixed update loop.</param>
        public static void EnableLateFixedUpdate(this MonoBehaviour monoBehaviour, Action lateFixedUpdateCallback)
        {
            // Unlike EnableEarlyUpdate there is no immediate call; the first run follows the next
            // fixed update.
            monoBehaviour.StartCoroutine(LateFixedUpdateLoop(lateFixedUpdateCallback));
        }

        /// <summary>
        /// Internal coroutine to create the late fixed update control loop.
        /// </summary>
        /// <param name="lateFixedUpdateCallback">The function to execute directly after the standard Unity fixed update loop.</param>
        /// <returns>An IEnumerator to support Unity's legacy IEnumerator coroutine support.</returns>
        private static IEnumerator LateFixedUpdateLoop(Action lateFixedUpdateCallback)
        {
            while (true)
            {
                // Resumes after every FixedUpdate and physics step. Depending on the fixed
                // timestep, this can happen zero or several times in one rendered frame. Like the
                // early update loop, it never ends on its own.
                yield return new WaitForFixedUpdate();
                lateFixedUpdateCallback();
            }
        }
        #endregion

        #region Tracked Coroutine Extensions

        /// <summary>
        /// Starts a tracked coroutine.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour to start the coroutine on.</param>
        /// <param name="routine">The routine to execute as a coroutine.</param>
        /// <returns>The Unity Coroutine object that was created.</returns>
        public static Coroutine StartTrackedCoroutine(this MonoBehaviour monoBehaviour, IEnumerator routine)
        {
            return TrackedCoroutine.StartTrackedCoroutine(monoBehaviour, routine);
        }

        /// <summary>
        /// Starts a named tracked coroutine.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour to start the coroutine on.</param>
        /// <param name="name">The name of the routine to start.</param>
        /// <returns>The Unity Coroutine object that was created.</returns>
        public static Coroutine StartTrackedCoroutine(this MonoBehaviour monoBehaviour, string name)
        {
            return TrackedCoroutine.StartTrackedCoroutine(monoBehaviour, name);
        }

        /// <summary>
        /// Starts a named tracked coroutine with an argument.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour to start the coroutine on.</param>
        /// <param name="name">The name of the routine to start.</param>
        /// <param name="arg">The argument to pass to the routine.</param>
        /// <returns>The Unity Coroutine object that was created.</returns>
        public static Coroutine StartTrackedCoroutine(this MonoBehaviour monoBehaviour, string name, object arg)
        {
            return TrackedCoroutine.StartTrackedCoroutine(monoBehaviour, name, arg);
        }

        /// <summary>
        /// Stops a named tracked coroutine.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour that started the tracked coroutine.</param>
        /// <param name="name">The name of the routine to stop.</param>
        public static void StopTrackedCoroutine(this MonoBehaviour monoBehaviour, string name)
        {
            TrackedCoroutine.StopTrackedCoroutine(monoBehaviour, name);
        }

        /// <summary>
        /// Stops all tracked coroutines on the mono behaviour.
        /// </summary>
        /// <param name="monoBehaviour">The mono behaviour of which to stop all tracked coroutines.</param>
        public static void StopAllTrackedCoroutines(this MonoBehaviour monoBehaviour)
        {
            TrackedCoroutine.StopAllTrackedCoroutines(monoBehaviour);
        }
        #endregion
    }
}
