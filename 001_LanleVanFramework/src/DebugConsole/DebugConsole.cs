using LanleVan.Framework.InputManagement;
using LanleVan.Framework.Log;
using UnityEngine;
using LanleVan.Framework.GameConsole.Methods;

namespace LanleVan.Framework.DebugConsole
{
	/// <summary>
	/// Handler taking any number of arguments of one type.
	/// </summary>
	public delegate void VariableParamHandler<T>(params T[]args); 
}
