using System;
using System.Windows;
using DecisionsFramework.Design.Hints;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.LocalServices
{
	/// <summary>
	/// Supplies a designer's hints and shows the one that is picked.
	/// </summary>
	public interface IHintsHandler
	{
		/// <summary>
		/// The hints for the handler's context (null when there are none to show).
		/// </summary>
		HintsSearchResult GetHints();

		/// <summary>
		/// Shows the hint if it applies; false when it is not shown.
		/// </summary>
		bool ShowHint(AbstractHintData hint);
	}

	/// <summary>
	/// Shows the hints of the running application over its controls.
	/// </summary>
	public interface ILocalHintsService
	{
		/// <summary>
		/// Hides all the open hints; openedLayer is the layer that covers them (may be null).
		/// </summary>
		void HideHints(SilverLayer openedLayer = null);

		/// <summary>
		/// Asks the handler for its hints and lets it show them in their order.
		/// </summary>
		void ShowHints(IHintsHandler handler);

		/// <summary>
		/// Shows one hint over target; cleanup runs once the hint closes.
		/// </summary>
		void ShowHint(UIElement target, AbstractHintData hint, Action cleanup = null);
	}
}
