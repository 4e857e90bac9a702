/*
 * On every enable, plays the named legacy animation clip from a random start time between time.x
 * and time.y. For example, time = (0, 2) starts it somewhere in its first two seconds. If the
 * component or the clip is missing, it logs a warning with the object's path instead.
 */
using System;
using UnityEngine;
using LanleVan.Framework;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Utility
{
	public class AnimationStartupUtility : MonoBehaviour 
	{
		static LanleVan.Framework.Log.Notify Log = LanleVan.Framework.Log.Notify.GetInstance(typeof(AnimationStartupUtility));
		public Vector2 time;
		public string animationName;

		public void OnEnable()
		{
			if (animation != null && animation[animationName] != null)
			{
				float randTime = UnityEngine.Random.Range(time.x, time.y);
				animation[animationName].time = randTime;
				animation.Play(animationName);
			}
			else if (animation == null)
			{
				Log.Warning("Couldn't find animation component on GameObject: {0}", gameObject.GetNodePath());
			}
			else if (animation[animationName] == null)
			{
				Log.Warning("Couldnt' find animation with name: {0} on GameObject: {1}", animationName, gameObject.GetNodePath());
			}
		}
	}
}
