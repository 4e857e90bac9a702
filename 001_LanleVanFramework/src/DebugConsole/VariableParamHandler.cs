/*
 * Generic delegate type taking any number of T arguments through params.
 */
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.DebugConsole
{
	public delegate void VariableParamHandler<T>(params T[]args); 
}
