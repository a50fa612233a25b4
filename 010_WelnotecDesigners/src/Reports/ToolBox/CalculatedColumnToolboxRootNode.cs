/*
 * Root toolbox node for calculated columns, wrapping a CalculatedColumnCategoryModel built from
 * either a report context id or a toolbox loader. Its icon shows as active while any child column
 * node is in use, and ToggleFieldIsActive keeps the child flags and this root flag in step.
 */
#region

using System;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Report;
using DecisionsFramework.SL;
using Welnotec.Designers.Reports.Controls;

#endregion

namespace Welnotec.Designers.Reports.ToolBox {
    public class CalculatedColumnToolboxRootNode : SilverNodeModelBase<CalculatedColumnCategoryModel>, ISilverUINodeModel, IExpandable {
        #region Constructor

        public CalculatedColumnToolboxRootNode( string reportContextId )
            : base( new CalculatedColumnCategoryModel( reportContextId ) ) {
            this.UpdateNodeIconStyle();
        }

        public CalculatedColumnToolboxRootNode( IToolboxLoader toolbarLoader )
            : base( new CalculatedColumnCategoryModel( toolbarLoader ) ) {
            this.UpdateNodeIconStyle();
        }

        #endregion

        public override String Label {
            get {
                return "Calculated Columns";
            }
            protected set {
            }
        }

        public void SetView( UIElement element ) { }

        public void Expand() { }

        private bool isUsed = false;
        public bool IsUsed {
            get { return isUsed; }
            set {
                isUsed = value;
                this.UpdateNodeIconStyle();
            }
        }

        private void UpdateNodeIconStyle() {
            if ( !SilverDispatcher.IsOnUIThread ) {
                SilverDispatcher.Send( UpdateNodeIconStyle );
            } else if ( this.isUsed ) {
                this.NodeIconStyleKey = "Icons.ActiveCalculatedColumn";
            } else {
                this.NodeIconStyleKey = "Icons.InactiveCalculatedColumn";
            }
        }

        internal void ToggleFieldIsActive( String fieldName, bool isActive ) {
            // Matches by NodeData, which for service-built nodes is the element name; only the
            // first match is changed, and an unknown name changes no child.
            var foundItem = Model.Nodes.OfType<CalcColumnToolboxNode>().FirstOrDefault( item => item.NodeData == fieldName );
            if ( foundItem != null ) {
                foundItem.IsUsed = isActive;
            }

            // The root flag is recomputed from all children even when no child matched, so it is
            // true when at least one child is in use.
            IsUsed = Model.Nodes.OfType<CalcColumnToolboxNode>().Count( item => item.IsUsed ) > 0;
        }
    }
}
