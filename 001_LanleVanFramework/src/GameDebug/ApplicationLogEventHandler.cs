/*
 * Delegate type for callbacks that receive an application log event's arguments.
 */
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.GameDebug
{
	public delegate void ApplicationLogEventHandler(LogEventArgs args);
}
