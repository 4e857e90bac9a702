/*
 * Receives animation events that switch a descendant on or off, found from the event's string
 * parameter, and logs a warning with this object's path when none is found. A nonzero int
 * parameter also clears the particles of each ParticleEmitter under that descendant.
 */
using UnityEngine;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Log;

namespace LanleVan.Framework.Effects
{
	public class GameObjectEventListener : MonoBehaviour
	{
		private static Notify Log = Notify.GetInstance(typeof(GameObjectEventListener));

		public void ActivateChild(AnimationEvent ae)
		{
			GameObject child = this.gameObject.FindDescendant(ae.stringParameter);

			if(child != null)
			{
				child.SetActive(true);

				if(ae.intParameter != 0)
				{
					ClearEmitters(child);
				}
			}
			else
			{
				Log.Warning("Couldn't find child:"+ae.stringParameter+" from "+this.gameObject.GetNodePath());
			}
		}

		public void DeactivateChild(AnimationEvent ae)
		{
			GameObject child = this.gameObject.FindDescendant(ae.stringParameter);

			if(child != null)
			{
				child.SetActive(false);

				if(ae.intParameter != 0)
				{
					ClearEmitters(child);
				}
			}
			else
			{
				Log.Warning("Couldn't find child:"+ae.stringParameter+" from "+this.gameObject.GetNodePath());
			}
		}

		private void ClearEmitters(GameObject go)
		{
			if(go != null)
			{
				// Passing true includes inactive children, which matters right after
				// DeactivateChild has switched them off.
				ParticleEmitter[] emitters = go.transform.GetComponentsInChildren<ParticleEmitter>(true);

				for(int i = 0; i < emitters.Length; i++)
				{
					ParticleEmitter emitter = emitters[i];

					emitter.ClearParticles();
				}
			}
		}
	}
}
