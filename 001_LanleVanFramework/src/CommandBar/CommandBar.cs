using System;
using System.Collections.Generic;
using LanleVan.Framework.DebugConsole;
using LanleVan.Framework.Log;
using UnityEngine;

namespace LanleVan.Framework.CommandBar
{
	/// <summary>
	/// Keeps track of the menu commands and provides way to invoke them.
	/// </summary>
	public static class CommandBar
	{
		private static Notify Log = Notify.GetInstance (typeof(CommandBar));

		// Dic of registered commands
		private static Dictionary<string,CommandBarInfo> _itemDictionary = new Dictionary<string,CommandBarInfo> ();
		/// <summary>
		/// Keeps registration order for display, while the dictionary gives lookup by lower-cased
		/// label; both must change together.
		/// </summary>
		private static List<CommandBarInfo> _items = new List<CommandBarInfo>();
	
		/// <summary>
		/// Returns a range of values that represent the system menu.
		/// </summary>
		/// <value>The menu.</value>
		public static IList<CommandBarInfo> Items
		{
			get
			{
				// Read-only view over the current list; ClearAll swaps in a new list, so views
				// taken earlier keep the old items.
				return _items.AsReadOnly ();
			}
		}

		public static void ClearAll ()
		{
			// Replaces the collections instead of clearing them.
			_itemDictionary = new Dictionary<string,CommandBarInfo> ();
			_items = new List<CommandBarInfo> ();
		}

		/// <summary>
		/// Adds a new menu item to the system menu.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="callbackFunc">Callback func.</param>
		/// <param name="visibilityCheck">Visibility check.</param>
		public static void AddSystemMenuItem (string label, Delegate callBackFunc, CommandBarInfoVisibilityCallback visibilityCheck = null)
		{
			CallbackInfo cbInfo = new CallbackInfo (callBackFunc);
			// Labels are keyed in lower case, so "Reload" and "reload" count as the same item.
			string key = label.ToLower (); 

			// An invalid callback or an already used label leaves the existing entry as it is; the
			// first registration wins.
			if (cbInfo.IsValidCommand && !_itemDictionary.ContainsKey(key)) {
				CommandBarInfo info = new CommandBarInfo(label, cbInfo, visibilityCheck);
				
				_itemDictionary[key] = info;
				_items.Add (info);
			} else {
				Log.Warning(string.Format("Attempt to register system menu item '{0}' was invalid. Replacing old value with new value.", label));
			}
		}

		/// <summary>
		/// Removes registered menu item.
		/// </summary>
		/// <returns><c>true</c>, if system menu item was removed, <c>false</c> otherwise.</returns>
		/// <param name="label">Label.</param>
		public static bool RemoveSystemMenuItem (string label)
		{
			bool retVal = false;
			string key = label.ToLower ();

			if (!string.IsNullOrEmpty (key) && _itemDictionary.ContainsKey (key)) {
				CommandBarInfo info = _itemDictionary[key];

				_itemDictionary.Remove (key);
				_items.Remove(info);

				retVal = true;
			}

			if (!retVal) Log.Warning (string.Format ("Attempt to remove system menu '{0}' was invalid", label));

			return retVal;
		}

		/// <summary>
		/// Unknown or empty labels are ignored without a warning, unlike removal.
		/// </summary>
		public static void ExecuteCommand(string label)
		{
			string key = label.ToLower ();
			
			if (!string.IsNullOrEmpty (key) && _itemDictionary.ContainsKey (key)) {
				CommandBarInfo commandInfo = _itemDictionary [key];
				commandInfo.callbackInfo.Invoke ();
			}
		}
	}

}
