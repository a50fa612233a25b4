namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Handles a layer event
	/// </summary>
	public delegate void SilverLayerCancelableEventHandler(object sender, SilverLayerCancelableEventArgs args);
}
