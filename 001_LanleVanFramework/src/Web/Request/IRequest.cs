using System;
using LanleVan.Framework.Managers;
using UnityEngine;

namespace LanleVan.Framework.Web.Request
{
    /// <summary>
    /// Asynchronous request with event hooks for start, success and failure.
    /// </summary>
    public interface IRequest 
    {
        /// <summary>
        /// Handler that will fire if the request started
        /// </summary>
        void AddStartedHandler(EventHandler handler);
        /// <summary>
        /// Removes the handler from the event delegate (Started)
        /// </summary>
        void RemoveStartedHandler(EventHandler handler);

        /// <summary>
        /// Adds a handler that will be fired if the request is successful
        /// </summary>
        void AddSucceededHandler(EventHandler handler);
        /// <summary>
        /// Removes the handler from the event delegate (Succeeded)
        /// </summary>
        void RemoveSucceededHandler(EventHandler handler);

        /// <summary>
        /// Adds a handler that will be fired if the request should failed for any reason.
        /// </summary>
        void AddFailedHandler(EventHandler handler);
        /// <summary>
        /// Removes the handler from the event delegate (Failed)
        /// </summary>
        void RemoveFailedHandler(EventHandler handler);

        /// <summary>
        /// True after the request is marked as succeeded or as failed. Indicates
        /// that the request is completed and resolved
        /// </summary>
        bool IsDone { get; }
        /// <summary>
        /// True if the request is complete and the request succeeded
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// possible error of the request as a string
        /// </summary>
        string ErrorString { get; }

        /// <summary>
        /// executes the request using a behavior that it takes in.
        /// </summary>
        Coroutine Execute(MonoBehaviour behavior);

        /// <summary>
        /// cancels the current request without marking it as failed.
        /// This method is for time resources that are time dependent and
        /// may time out on the client if not done within a certain time
        /// range (i.e. continuously updating score).
        /// </summary>
        void Abort();
    }

}
