/*
 * A user control that shows an entity browse result in a report grid.
 */
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Windows.Controls;
using Welnotec.Controls.ReportDesigner;



namespace Welnotec.Host.Actions.UI
{
    public partial class EntityBrowseControl : UserControl
    {
        public EntityBrowseControl()
        {
            InitializeComponent();

        }

        public void Setup(AbstractUserContext userContext,  EntityBrowseAction action,  ReportRow[] rows)
        {


            // The grid is built from the action's result columns and the given rows; the remaining
            // grid options are left null.
            this.grid.InitializeGrid( action.ResultData.Columns, rows, null, null, null, null);
        }
    }
}
