/*
 * A toolbox node for one calculated column type, whose icon switches between an active and an
 * inactive style as its IsUsed flag changes.
 */
#region

using System;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;

#endregion

namespace Welnotec.Designers.Reports.ToolBox {
    public class CalcColumnToolboxNode : ReportElementNodeBase<String> {
        private bool isUsed;

        public CalcColumnToolboxNode( string colType, string label, string description ) : base( colType, label, description ) {
            this.UpdateNodeIconStyle();
        }

		public bool IsUsed {
            get { return this.isUsed; }
            set {
                this.isUsed = value ;
                this.UpdateNodeIconStyle();
            } 
        }

        /// <summary>
        /// When called off the UI thread it re-sends itself through the dispatcher, so the icon
        /// style key is only set on the UI thread.
        /// </summary>
        private void UpdateNodeIconStyle() {
            if ( !SilverDispatcher.IsOnUIThread ) {
                SilverDispatcher.Send( UpdateNodeIconStyle );
            } else if ( this.isUsed ) {
                this.NodeIconStyleKey = "Icons.ActiveCalculatedColumn";
            } else {
                this.NodeIconStyleKey = "Icons.InactiveCalculatedColumn";
            }
        }
    }
}
