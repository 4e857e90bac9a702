/*
 * Animation event receivers that spawn effects through EffectsManager at this object or one of its
 * children.
 */
using UnityEngine;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Log;

namespace LanleVan.Librariana.Characters.Curiosos
{
	public class EffectEventListener : MonoBehaviour
	{
		private static Notify Log = Notify.GetInstance(typeof(EffectEventListener));

		public void PlayEffect(Object obj)
		{
			GameObject eff = EffectsManager.Instance.CreatePooledEffect(obj as GameObject);
			eff.name = obj.name;
			eff.ReparentTo(this.gameObject);
		}

		/// <summary>
		/// Runs only when the event carries an object and GlobalManager is ready. The string names
		/// a child transform to spawn at, falling back to this object when it is empty or not
		/// found. A nonzero int asks OneShot to reparent, and a positive float sets the flag passed
		/// just before the animation state.
		/// </summary>
		public void PlayEffectAdvanced(AnimationEvent ae)
		{
			if (ae.objectReferenceParameter != null && GlobalManager.IsReady) {
				Transform parent = this.gameObject.transform;

				if (!string.IsNullOrEmpty(ae.stringParameter)) {
					Transform t = this.gameObject.transform.Find(ae.stringParameter);

					if (t != null) {
						parent = t;
					}
				}

				bool reparent = ((ae.intParameter == 0) ? false : true);

				EffectsManager.Instance.OneShot(
					ae.objectReferenceParameter as GameObject,
					ae.objectReferenceParameter.name,
					parent.position,
					parent.rotation,
					null,
					reparent,
					parent,
					(ae.floatParameter > 0),
					ae.animationState
				);
			}
		}
	}
}
