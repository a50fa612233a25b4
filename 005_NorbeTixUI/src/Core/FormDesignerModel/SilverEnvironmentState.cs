namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Represents the current state of the environment that an ISilverFormComponent is in
	/// </summary>
	public enum SilverEnvironmentState
	{
        /// <summary>
        /// Preview is set to 4 explicitly, so states are compared by value rather than by position.
        /// </summary>
        Unknown,
		Design,
		Runtime,
		Preview = 4,
		/// <summary>
		/// Shown in a portal page view: pages show in the preview surface, so this is Preview.
		/// </summary>
		PageView = Preview,
		RunTime = Runtime
	}
}
