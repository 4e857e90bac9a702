namespace LanleVan.Framework.Graph.Config
{
	public class GraphInputConfig
	{
		/// <summary>
		/// Single shared instance whose public fields can be changed at runtime.
		/// </summary>
		public static GraphInputConfig Instance = new GraphInputConfig () {
			ZoomSensitivity = 0.01f
			// added to each config element as it is needed
		};

		public float ZoomSensitivity;
	}
}
