namespace LanleVan.Framework.InputManagement
{
	/// <summary>
	/// Collects trackable input, can be added to the tracked input manager to have listeners respond to detected input,
	/// aligned input (i.e. swipes across multiple fingers), and tap input
	/// </summary>
	public interface IInputCollector
	{
		/// <summary>
		/// This method should only be called by objects that need to collect input for the framework - if you're just
		/// trying to get input as part of your game code then all you need to do is add special subclasses of these
		/// collectors into the Tracked input manager {Touch, Mouse, Keyboard}
		/// </summary>
		void CollectInput(ref TrackedInput[] inputs);

	}
}
