using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Relations;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Lists the entities related to the entity a ViewRelationsAction runs on: name and type of
    /// each, as the action carries them.
    /// </summary>
    public class ViewRelationsDialog : SilverChildWindow
    {
        public ViewRelationsDialog(ViewRelationsAction action)
        {
            this.WindowTitle = action.Name;
            this.CanResize = true;
            this.DefaultWindowSize = new Size(450, 300);
            ListBox list = new ListBox
            {
                ItemsSource = (action.Relations ?? new EntityHeaderData[0])
                    .Select(r => string.Format("{0} ({1})", r.EntityName, r.ShortTypeName ?? r.TypeName))
                    .ToArray()
            };
            this.Content = list;
        }
    }
}
