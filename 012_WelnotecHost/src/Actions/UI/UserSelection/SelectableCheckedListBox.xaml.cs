using System.Linq;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI.UserSelection
{
    /// <summary>
    /// A check list of ActionSelectionItem choices: a checked box is a selected item.
    /// </summary>
    public partial class SelectableCheckedListBox : ListBox, ISelectableItemsList
    {
        public SelectableCheckedListBox()
        {
            InitializeComponent();
        }

        public string[] GetSelectedValues()
        {
            return this.SelectedItems.OfType<ActionSelectionItem>().Select(item => item.Id).ToArray();
        }
    }
}
