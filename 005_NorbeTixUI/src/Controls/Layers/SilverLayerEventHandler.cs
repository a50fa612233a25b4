namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Handles a layer event
	/// </summary>
	public delegate void SilverLayerEventHandler(object sender, SilverLayerEventArgs args);
}
