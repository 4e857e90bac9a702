/*
 * Lazily builds one shared description of the running platform, mapping Application.platform to an
 * input type plus touch-device and web-player flags.
 */
using UnityEngine;
using System;
using LanleVan.Framework.InputManagement;

namespace LanleVan.Framework
{
    public class PlatformInfo
    {
		private static PlatformInfo instance;
		public static PlatformInfo Instance
		{
			get
			{
				if( instance == null )
				instance = new PlatformInfo();
				return instance;
			}
		}

        private PlatformInfo()
        {
            // Any platform not listed throws, so instance stays null and every later read of
            // Instance builds it again and throws again.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                    PlatformInputType = InputManager.InputType.Mouse;
                    break;
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                    PlatformInputType = InputManager.InputType.Mouse;
                    IsWebPlayer = true;
                    break;
                // Mobile players use MultiTouch and report as touch devices, desktop and editor
                // platforms use Mouse, and web players also set IsWebPlayer.
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                    PlatformInputType = InputManager.InputType.MultiTouch;
                    IsTouchDevice = true;
                    break;
                default:
                    PlatformInputType = InputManager.InputType.Invalid;
                    throw new Exception("Platform " + Application.platform + " is not supported!");
            }

            // In the editor, treat ourselves like a "PC" platform so we can get the benefits of mouse button definitions for testing
            if (Application.isEditor)
                IsTouchDevice = false;
        }

        /// <summary>
        /// These are set only in the constructor; IsTouchDevice and IsWebPlayer stay false unless a
        /// matching case sets them.
        /// </summary>
        public InputManager.InputType PlatformInputType { get; private set; }

        public bool IsTouchDevice { get; private set; }

        public bool IsWebPlayer { get; private set; }
    }
}
