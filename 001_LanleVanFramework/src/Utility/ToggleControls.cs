/*
 * Serializable pairs, each holding an enabled flag next to an int, float, bool, string, Vector2 or
 * Vector3 value, so that both can be stored as one field.
 */
using System;
using UnityEngine;

namespace LanleVan.Framework.Utility
{
	[Serializable]
	public class ToggleInt
	{
		public bool enabled;
		public int value;
	}
	
	[Serializable]
	public class ToggleFloat
	{
		public bool enabled;
		public float value;
	}
	
	[Serializable]
	public class ToggleBool
	{
		public bool enabled;
		public bool value;
	}
	
	[Serializable]
	public class ToggleString
	{
		public bool enabled;
		public string value;
	}
	
	[Serializable]
	public class ToggleVector2
	{
		public bool enabled;
		public Vector2 value;
	}
	
	[Serializable]
	public class ToggleVector3
	{
		public bool enabled;
		public Vector3 value;
		
	}
}
