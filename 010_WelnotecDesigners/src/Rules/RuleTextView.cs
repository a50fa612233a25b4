/*
 * A content control that stretches to fill its space in both directions and serves as a text-form
 * rule view. It picks popup or inline editing by whether a RuleDesigner is provided to it.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules
{
    public class RuleTextView : ContentControl, IRuleView
    {
        public RuleTextView()
        {
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public bool UsePopupEditing
        {
            // Popup editing is used exactly when GetProvidedStuff finds no RuleDesigner for this
            // control.
            get { return Extenders.GetProvidedStuff<RuleDesigner>(this) == null; }
        }
    }
}
