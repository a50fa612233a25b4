/*
 * Declares how an object's property editor is obtained, either as a child window or as a panel to
 * embed in a caller's layout. Both forms are looked up by a context id. The dialog form also takes
 * the editor type, the window title and a default size.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Action;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Data.DataSource;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI.LocalServices
{
    public interface IEditObjectService
    {
        /// <summary>
        /// The Size gives the dialog's starting width and height.
        /// </summary>
        SilverChildWindow GetEditObjectDialog(string contextId, DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType editorType, string title, Size defaultSize);
        /// <summary>
        /// Only the panel is returned; where it is placed is left to the caller.
        /// </summary>
        EditEntityPanel GetEditObjectPanel(string contextId);
    }
}
