/*
 * Parameterless delegate type that returns a bool, for command bar info visibility.
 */
using UnityEngine;


namespace LanleVan.Framework.CommandBar
{
	public delegate bool CommandBarInfoVisibilityCallback();

}
