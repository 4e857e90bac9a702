/*
 * Holds one command bar entry: its label, the callback CommandBar.ExecuteCommand invokes, and an
 * optional check that decides whether CommandBarVisual draws its button.
 */
using LanleVan.Framework.DebugConsole;

namespace LanleVan.Framework.CommandBar
{
	public class CommandBarInfo
	{
		public string label;
		public CallbackInfo callbackInfo;

		private CommandBarInfoVisibilityCallback visibilityCheck;

		public bool IsVisible
		{
			get
			{
				// With no check given, the entry is always shown.
				if (visibilityCheck == null) return true;

				return visibilityCheck ();
			}
		}

		public CommandBarInfo (string label, CallbackInfo callbackInfo, CommandBarInfoVisibilityCallback visibilityCheck)
		{
			this.label = label;
			this.callbackInfo = callbackInfo;
			this.visibilityCheck = visibilityCheck;
		}
	}
}
