/*
 * Contract for a control that offers choices, exposes the chosen value and reports changes to it.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI
{
	public interface ISelectionControl
	{
		void SetupDialog(ActionSelectionItem[] choices, string currentSelection);
		string SelectedValue { get; }		
		Action SelectedValueChangedHandler { get; set; }
	}
}
