/*
 * Button that caches its first child Text for the Text property and plays an optional sound on
 * every click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using LanleVan.Framework.Sound;

namespace LanleVan.OrionTrail.UI
{
	public class OTButton : Button 
	{
		[NonSerialized]
		public object data;
		
		private Text _text;
		
		public string Text 
		{
			set
			{
				if(this._text != null)
					this._text.text = value;
				else
					Debug.LogWarning("Trying to assign text to a button that doesn't have text");
			}
			get
			{
				return this._text.text;
			}
		}

		public AudioClip pressedSFx;

		protected override void Awake ()
		{
			// The true argument includes inactive children; with none found, _text stays null and
			// the setter only logs a warning.
			Text[] texts = this.GetComponentsInChildren<Text>(true);
			if(texts != null && texts.Length > 0)
				this._text = texts[0];

			this.onClick.AddListener( new UnityAction( OnBtnPressed ) );
		}

		public void OnBtnPressed()
		{
			if (pressedSFx != null)
				SoundManager.Play2DClip(pressedSFx);
		}
	}
}
