/*
 * Renders a single-label tile in the text control tbText of a chromeless page part. InitializePart
 * chooses between two setups. In Design or PageView state it subscribes to notification-bus events
 * and runs a flow for the context's folder id. In any other state it only puts fixed placeholder
 * text into tbText. DisplayFlowExecutionResult applies a TileLabel's text, font, color and
 * alignment to tbText, then the optional background to LayoutRoot, and then attaches entity
 * actions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using FormDesignerModel = NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Flow.CoreSteps.Metro;

namespace Welnotec.Components.Page.Tiles
{
    public partial class TileLabelSilverPart : AbstractMetroTileSilverPart
    {
        #region Constructor & initialization

        public TileLabelSilverPart()
        {
            this.InitializeComponent();
            this.Title = "Tile Label";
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
            // Only the text is set here; font, color and alignment keep their current values until
            // a result arrives.
            tbText.Text = "Tile Label";
        }

        protected override void InitializeRuntimeState()
        {
            ExecuteFlow(Context.FolderId);
        }

        public override void DisplayFlowExecutionResult(TileReturn result)
        {
            // A result of any other tile type returns without touching tbText or the background.
            if (result.TileDetails is TileLabel)
            {
                TileLabel label = result.TileDetails as TileLabel;
                tbText.Text = label.Text;
                tbText.FontSize = label.FontSize;
                tbText.FontFamily = new FontFamily(label.FontFamily);
                tbText.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(label.FontColor);
                // Only the three listed values change the alignment. Any other value leaves
                // tbText's earlier vertical alignment in place, unlike TilePart, which falls back
                // to Center.
                switch (label.VerticalAlign)
                {
                    case TileVerticalAlign.Top:
                        tbText.VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case TileVerticalAlign.Center:
                        tbText.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    case TileVerticalAlign.Bottom:
                        tbText.VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                }
                // The same rule holds horizontally: an unlisted value keeps the previous
                // horizontal alignment.
                switch (label.HorizontalAlign)
                {
                    case TileHorizontalAlign.Left:
                        tbText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case TileHorizontalAlign.Center:
                        tbText.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case TileHorizontalAlign.Right:
                        tbText.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                }
                // The background changes only for a non-null color, so a result without one keeps
                // the current LayoutRoot brush.
                if (result.BackgroundColor != null)
                {
                    LayoutRoot.Background = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(result.BackgroundColor);
                }
                // LayoutRoot is the first element argument and tbText the second, so the two roles
                // get different elements here.
                AttachEntityActions(LayoutRoot, result, tbText);
            }
        }

        #endregion
    }
}
