/*
 * Renders an HTML-text tile in a chromeless page part. In Design or PageView state, InitializePart
 * subscribes to notification-bus events and runs a flow for the page context's folder id. In every
 * other state it loads fixed placeholder markup into tbText instead. DisplayFlowExecutionResult
 * takes a TileReturn, loads the markup of its TileHTMLText into tbText, may recolor LayoutRoot and
 * attaches entity actions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core;
using FormDesignerModel = NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Flow.CoreSteps.Metro;

namespace Welnotec.Components.Page.Tiles
{
    public partial class TileHtmlSilverPart : AbstractMetroTileSilverPart
    {
        #region Constructor & initialization

        public TileHtmlSilverPart()
        {
            this.InitializeComponent();
            this.Title = "Tile HTML Text";
            this.SilverPartType = SilverPartType.Chromeless;
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            if (EnvironmentState == FormDesignerModel.SilverEnvironmentState.Design || EnvironmentState == FormDesignerModel.SilverEnvironmentState.PageView)
            {
                SubscribeToNotificationBusEvents();
                InitializeRuntimeState();
            }
            else
            {
                InitializeDesignTimeState();
            }
        }

        private void InitializeDesignTimeState()
        {
            RichAreaUtils.LoadBlockCollectionFromXml(tbText, "<html><body>Tile HTML Text</body></html>");
            // Turning off hit testing on LayoutRoot stops it and everything inside it from
            // receiving mouse input, so the placeholder cannot be clicked.
            LayoutRoot.IsHitTestVisible = false;
        }

        protected override void InitializeRuntimeState()
        {
            ExecuteFlow(Context.FolderId);
        }

        /// <summary>
        /// Results of any other type are ignored, and the background is applied only inside this
        /// branch. Each call replaces the previous click handler on tbText.
        /// </summary>
        public override void DisplayFlowExecutionResult(TileReturn result)
        {
            if (result.TileDetails is TileHTMLText)
            {
                TileHTMLText tile = result.TileDetails as TileHTMLText;
                RichAreaUtils.LoadBlockCollectionFromXml(tbText, tile.HtmlText);

                // A null BackgroundColor leaves LayoutRoot with whatever background it already
                // has, for example one set by an earlier result.
                if (result.BackgroundColor != null)
                {
                    LayoutRoot.Background = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(result.BackgroundColor);
                }
                // tbText is passed in both element positions, whereas the label part passes
                // LayoutRoot first and tbText second.
                AttachEntityActions(tbText, result, tbText);
            }
        }
        #endregion
    }
}
