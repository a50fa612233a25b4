/*
 * Toolbox tree node for one report field, whose icon shows whether the field is used. Setting
 * IsUsed picks the icon key again, moving to the UI thread when called from elsewhere, unless the
 * node was built with ignoreUsedStateIcon.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Reports.ToolBox
{
	public class ReportColumnToolboxNode : ReportElementNodeBase<string>
	{
		public ReportColumnToolboxNode(string fieldName, string fieldDisplayName, string description)
			: base(fieldName, fieldDisplayName, description)
		{
            this.FieldName = fieldName;
            UpdateNodeIconStyle();
		}

        /// <summary>
        /// This constructor passes a null description to the base.
        /// </summary>
        public ReportColumnToolboxNode(string fieldName, string fieldDisplayName, bool ignoreUsedStateIcon, bool showCheckBox)
            : base(fieldName, fieldDisplayName, (string)null)
        {
            // Must be set before UpdateNodeIconStyle below, or the first call would still apply
            // the inactive icon.
            this.ignoreUsedStateIcon = ignoreUsedStateIcon;
            this.FieldName = fieldName;
            this.ShowCheckBox = showCheckBox;
            UpdateNodeIconStyle();
        }


        private bool isUsed = false;
        private bool ignoreUsedStateIcon = false;

        public bool IsUsed
        {
            get
            {
                return isUsed;
            }
            set
            {
                isUsed = value;
                UpdateNodeIconStyle();
            }
        }

        public string ElementRegistrationId { get; set; }
        public string FieldName { get; set; }
        public string DataSourceName { get; set; }

        /// <summary>
        /// When called off the UI thread, it runs itself again through SilverDispatcher.Send, so
        /// NodeIconStyleKey is only written on the UI thread; ignored nodes return before that
        /// move.
        /// </summary>
        private void UpdateNodeIconStyle()
        {
            if (ignoreUsedStateIcon)
                return;
            if (!DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.Send(UpdateNodeIconStyle);
            }
            else if (this.isUsed)
                this.NodeIconStyleKey = "Icons.ActiveField";
            else
                this.NodeIconStyleKey = "Icons.InactiveField";
        }
	}
}
