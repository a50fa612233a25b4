using System.ComponentModel;
using System.Windows;

namespace Welnotec.Designers.Rules.Models
{
    /// <summary>
    /// 	Rule step with an editable rule item that target appears in the rule step itself.
    /// </summary>
    public interface IEditableRuleStep : INotifyPropertyChanged
    {
        /// <summary>
        /// Each header view created here should be handed back to DisposeHeaderView.
        /// </summary>
        UIElement CreateHeaderView();

        void DisposeHeaderView(UIElement view);

        IEditableRuleItem EditableItem { get; }

        EditableRuleItemCommand[] Commands { get; }
    }
}
