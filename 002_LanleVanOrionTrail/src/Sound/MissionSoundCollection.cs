/*
 * Sound collection with an intro clip; Awake resets the inherited lastIndex to -1.
 */
using UnityEngine;

using LanleVan.Framework.Sound;

namespace LanleVan.OrionTrail.Sound
{
	public class MissionSoundCollection : SoundCollection 
	{
		public AudioClip IntroClip;

		public void Awake()
		{
			this.lastIndex = -1;
		}
	}
}
