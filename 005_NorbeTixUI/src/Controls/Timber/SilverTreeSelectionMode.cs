using System;

namespace NorbeTix.UI.Controls.Timber
{
	/// <summary>
	/// The selection mode for the tree items
	/// </summary>
	public enum SilverTreeSelectionMode
	{
		/// <summary>
		/// No selection allowed
		/// </summary>
		None,
		/// <summary>
		/// Single selection (imperative - click to select)
		/// </summary>
		Single,
		/// <summary>
		/// Multiple selection where the selections are triggered by clicking
		/// </summary>
		MultipleImperative,
		/// <summary>
		/// Multiple selection where selection is tracked via events
		/// </summary>
		MultipleDeclarative,
	}
}
