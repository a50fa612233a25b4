using System.Windows;
using System.Windows.Controls;
using Welnotec.Components.Page.Tiles;
using Smo = NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Components.Page.Tiles
{
    public partial class TileSimpleTextSilverPart : AbstractMetroTileSilverPart
    {
        /// <summary>
        /// Tile that runs a configured flow for the current folder and shows its TileSimpleText
        /// result as plain text.
        /// </summary>
        public TileSimpleTextSilverPart()
        {
            InitializeComponent();
            this.Title = "Tile Simple Text";
            this.SilverPartType = NorbeTix.UI.Controls.SilverPartType.Chromeless;
        }

        #region SilverPart Members
        /// <summary>
        /// Called by the displayer of this page. This allows setting of the context.
        /// Which gives details about the environment this part will live in.
        /// </summary>
        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            // Only preview and runtime subscribe to the bus and run the flow; the designer
            // shows placeholder text.
            if (this.EnvironmentState == Smo.SilverEnvironmentState.Preview ||
                this.EnvironmentState == Smo.SilverEnvironmentState.Runtime)
            {
                SubscribeToNotificationBusEvents();
                InitializeRuntimeState();
            }
            else
            {
                this.InitializeDesignTimeState();
            }
        }
        #endregion

        #region Initialize Design Time State

        private void InitializeDesignTimeState()
        {
            tbText.Text = "Simple Text";
        }
        #endregion

        #region Initialize Runtime State
        protected override void InitializeRuntimeState()
        {
            ExecuteFlow(Context.FolderId);
        }

        #endregion

        public override void DisplayFlowExecutionResult(DecisionsFramework.Design.Flow.CoreSteps.Metro.TileReturn result)
        {
            // Results of any other detail type are ignored and the text stays as it was.
            if (result.TileDetails is DecisionsFramework.Design.Flow.CoreSteps.Metro.TileSimpleText)
            {
                var simpleText = result.TileDetails as DecisionsFramework.Design.Flow.CoreSteps.Metro.TileSimpleText;
                tbText.Text = simpleText.Text;

                // Clicking opens entity actions only when the result names both an entity id and a
                // type. Attached to LayoutRoot so the whole tile takes the click, not just the text.
                AttachEntityActions(LayoutRoot, result, tbText);
            }
        }
    }
}
