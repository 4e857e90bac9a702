using System;

namespace LanleVan.Framework.DebugConsole
{
	/// <summary>
	/// Use this attribute on a static callback method to add a description to that command.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
	public class CommandDescriptionAttribute : Attribute
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">A short descriptive text for the command that is associated with the callback.</param>
		public CommandDescriptionAttribute(string description)
		{
			// CallbackInfo.GetDescription reads this from the callback method. Since AllowMultiple
			// is false, a method carries at most one description.
			Description = description;
		}

		/// <summary>
		/// The description for the command.
		/// </summary>
		public readonly string Description;
	}
}
