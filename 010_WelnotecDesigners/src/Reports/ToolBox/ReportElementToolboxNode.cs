/*
 * Toolbox tree node for a report element, which can pick its icon from the element's type.
 */
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.ToolBox
{
    public class ReportElementToolboxNode : ReportElementNodeBase<string>
    {
        /// <summary>
        /// A plain flag; nothing in this class sets it or ties it to the element type passed to the
        /// constructor.
        /// </summary>
        private bool isDataSource = false;
        public bool IsDataSource
        {
            get
            {
                return isDataSource;
            }
            set
            {
                isDataSource = value;
            }
        }
        public ReportElementToolboxNode(string nodeData, string label, string description, ReportElementType elementType) :
            this(nodeData, label, description)
        {
            // The icon key is set on the UI thread, directly when already there, otherwise by
            // sending the call there with the element type.
            if (SilverDispatcher.IsOnUIThread)
            {
                this.SetImageUriByReportElementType(elementType);
            }
            else
            {
                SilverDispatcher.Send(this.SetImageUriByReportElementType, elementType);
            }
        }

        public ReportElementToolboxNode(string nodeData, string label, string description) :
            base(nodeData, label, description)
        {

        }

        /// <summary>
        /// Only DataSource and Filter get an icon key, each its inactive variant; any other type
        /// leaves NodeIconStyleKey as the base class left it.
        /// </summary>
        private void SetImageUriByReportElementType(ReportElementType elementType)
        {
            if (elementType == ReportElementType.DataSource)
            {
                this.NodeIconStyleKey = "Icons.InactiveDataSource";
            }
            else if (elementType == ReportElementType.Filter)
            {
                this.NodeIconStyleKey = "Icons.InactiveFilter";
            }
        }
    }
}
