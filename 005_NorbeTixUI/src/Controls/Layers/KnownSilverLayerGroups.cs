namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Group ids are passed as layerGroupId to ISilverLayerManager.AddLayer. They are matched as
	/// strings, so their values must not change.
	/// </summary>
	public static class KnownSilverLayerGroups
	{
		/// <summary>
		/// The id for window layers
		/// </summary>
		public const string WindowLayers = "Window";

		/// <summary>
		/// The notification layers
		/// </summary>
		public const string NotificationLayers = "Notifications";

        /// <summary>
        /// The dialog layers
        /// </summary>
        public const string DialogLayers = "Dialog";

		/// <summary>
		/// Top most layers
		/// </summary>
		public const string TopMostLayers = "TopMost";

        /// <summary>
        /// The layer that disconnection messages get displayed in (always the top)
        /// </summary>
        public const string DisconnectLayers = "Disconnected";
	}
}
