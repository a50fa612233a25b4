namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Handles a layer event
	/// </summary>
	public delegate void SilverLayerExceptionEventHandler(object sender, SilverLayerExceptionEventArgs args);
}
