using System.Collections;
using UnityEngine;

namespace LanleVan.Framework.State
{
	/// <summary>
	/// Enumeration that specifies what to do if a transition is requested when
	/// the state manager is currently transistioning (the IAppState hasn't finished
	/// initializing, updating, or shutting down from a previous call)
	/// </summary>
	public enum InTransitionHandler
    {
        /* Will throw exception */
		ThrowError,
        
		/* Will ignore transition request */
        IgnoreRequest,
        
		/* Will queue request in a Stack */
        QueueRequest
    }
}
