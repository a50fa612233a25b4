/*
 * A chromeless tile that shows rich HTML text. In preview and runtime it subscribes to
 * notification bus events, runs a flow for the page's folder and renders a TileSimpleHTMLText
 * result into tbText. In every other environment it loads fixed placeholder markup and ignores
 * clicks.
 */
using System.Windows;
using System.Windows.Controls;
using Welnotec.Components.Page.Tiles;
using Smo = NorbeTix.UI.Core.FormDesignerModel;

using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Forms;


namespace Welnotec.Components.Page.Tiles
{
    public partial class TileSimpleHtmlSilverPart : AbstractMetroTileSilverPart
    {
        /// <summary>
        /// The title and chromeless style are set here, before InitializePart runs, and are the
        /// same for every instance.
        /// </summary>
        public TileSimpleHtmlSilverPart()
        {
            InitializeComponent();
            this.Title = "Tile Simple HTML Text";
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
            // Only preview and runtime subscribe to the bus and run the flow; every other
            // environment gets static placeholder content.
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

        /// <summary>
        /// Hit testing is switched off on the whole layout, so clicks in the designer do not reach
        /// the placeholder text.
        /// </summary>
        private void InitializeDesignTimeState()
        {
            RichAreaUtils.LoadBlockCollectionFromXml(tbText, "<html><body>Tile Simple HTML Text</body></html>");
            LayoutRoot.IsHitTestVisible = false;
        }
        #endregion

        #region Initialize Runtime State
        /// <summary>
        /// The flow runs against the folder id held in Context, so each tile's content follows the
        /// folder of the page it is on.
        /// </summary>
        protected override void InitializeRuntimeState()
        {
            ExecuteFlow(Context.FolderId);
        }

        #endregion

        public override void DisplayFlowExecutionResult(DecisionsFramework.Design.Flow.CoreSteps.Metro.TileReturn result)
        {
            // A result carrying any other kind of tile detail is ignored, and the current text
            // stays as it was.
            if (result.TileDetails is DecisionsFramework.Design.Flow.CoreSteps.Metro.TileSimpleHTMLText)
            {
                var simpleText = result.TileDetails as DecisionsFramework.Design.Flow.CoreSteps.Metro.TileSimpleHTMLText;
                RichAreaUtils.LoadBlockCollectionFromXml(tbText, simpleText.Text);

                // tbText is passed for both element arguments, so the element that shows the HTML
                // is also the one given for entity actions.
                AttachEntityActions(tbText, result, tbText);
            }
        }
    }
}
