using UnityEngine;

namespace LanleVan.Framework.Extensions
{
	/// <summary>
	/// Hierarchy helpers for GameObjects.
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Moves the object under parent, or to the scene root when parent is null, keeping its
		/// local position, rotation and scale.
		/// </summary>
		public static void ReparentTo(this GameObject gameObject, GameObject parent)
		{
			gameObject.transform.SetParent(parent != null ? parent.transform : null, false);
		}

		/// <summary>
		/// The names from the root down to this object joined by '/', e.g. "Root/Child/Leaf".
		/// </summary>
		public static string GetNodePath(this GameObject gameObject)
		{
			string path = gameObject.name;
			for (Transform t = gameObject.transform.parent; t != null; t = t.parent)
				path = t.name + "/" + path;
			return path;
		}

		/// <summary>
		/// Finds a descendant by name at any depth, inactive ones included, searching each child
		/// before its own children; null when there is none.
		/// </summary>
		public static GameObject FindDescendant(this GameObject gameObject, string name)
		{
			foreach (Transform child in gameObject.transform)
			{
				if (child.name == name)
					return child.gameObject;

				GameObject found = child.gameObject.FindDescendant(name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
