/*
 * Runs a callback with the component of type T only when GetComponent on the given component or
 * game object finds one; otherwise nothing happens and nothing is returned.
 */
using UnityEngine;

namespace LanleVan.Framework.Extensions
{
	public static class ComponentExtensions
	{
		public delegate void ComponentHandler<T>(T component) where T:Component;

		public static void HasComponent<T>(this Component component, ComponentHandler<T> handler)where T:Component
		{
			T validComponent = component.GetComponent<T>();

			if(validComponent != null) handler.Invoke(validComponent);
		}

		public static void HasComponent<T>(this GameObject gameObject, ComponentHandler<T> handler)where T:Component
		{
			T validComponent = gameObject.GetComponent<T>();

			if(validComponent != null) handler.Invoke(validComponent);
		}
	}
}
