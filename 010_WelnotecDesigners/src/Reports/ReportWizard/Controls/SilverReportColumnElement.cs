/*
 * A report column element built from one of three sources: a data-column toolbox node, a
 * calculated-column toolbox node, or an existing column's info. Every constructor sets the display
 * name and the registration ID, then builds the content.
 */
using System.Windows;
using System.Windows.Controls;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.Components;
using Welnotec.Designers.Reports.ToolBox;

namespace Welnotec.Designers.Reports.ReportWizard.Controls
{
    public class SilverReportColumnElement : SilverReportBase
    {
        private string _elementRegistrationId = null;
        public string ElementRegistrationID
        {
            get
            {
                return _elementRegistrationId;
            }
            set
            {
                _elementRegistrationId = value;
            }
        }

        public SilverReportColumnElement(ReportColumnToolboxNode node)
            : base(node.Label)
        {
            ComponentName = node.Label;
            ElementRegistrationID = node.NodeData;
            BuildContent();
        }

        /// <summary>
        /// Only this constructor keeps the column's ObjectContextID, as RemoteContextID. Its
        /// registration ID is the field name, not node data.
        /// </summary>
        public SilverReportColumnElement(ReportColumnInfo info)
            : base(info.Title)
        {
            ComponentName = info.Title;
            RemoteContextID = info.ObjectContextID;
            ElementRegistrationID = info.FieldName;
            BuildContent();
        }

        public SilverReportColumnElement(CalcColumnToolboxNode node)
            : base(node.Label)
        {
            ComponentName = node.Label;
            ElementRegistrationID = node.NodeData;
            BuildContent();
        }

        /// <summary>
        /// All three sources share this one data-column image.
        /// </summary>
        public override string ImagePath
        {
            get
            {
                return ("welnotec.designer;component/Reports/ToolBox/datacolumn.png");
            }
        }
    }
}
