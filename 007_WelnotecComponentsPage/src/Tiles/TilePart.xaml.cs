/*
 * Displays whichever of five tile kinds a TileReturn carries: HTML text, a label, a counter, a
 * single list or a double list. HTML and label results get a newly built control, which is added
 * to LayoutRoot and remembered in addedElement so the next result can take it out again. Counter
 * and list results instead make a named grid visible and fill its text blocks and items controls.
 * BindListBoxWithData turns string arrays into plain, bulleted or numbered items, and two helpers
 * map tile alignments to framework alignments with Center as the fallback. Startup uses the same
 * environment-state split as the HTML and label tile parts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core;
using FormDesignerModel = NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Flow.CoreSteps.Metro;

namespace Welnotec.Components.Page.Tiles
{
    public partial class TilePart : AbstractMetroTileSilverPart
    {
        /// <summary>
        /// Holds the control created by the most recent HTML or label result. It is null before any
        /// result and after a result of another kind, because it is cleared at the start of every
        /// display call.
        /// </summary>
        private FrameworkElement addedElement;
        #region Constructor & initialization

        public TilePart()
        {
            this.InitializeComponent();
            this.Title = "Tile Part";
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
            // Placeholder shown outside the Design and PageView states; hit testing is turned off
            // so it ignores mouse input.
            TextBlock txt = new TextBlock();
            txt.Text = "Tile Part";
            LayoutRoot.Children.Add(txt);
            LayoutRoot.IsHitTestVisible = false;
        }

        protected override void InitializeRuntimeState()
        {
            ExecuteFlow(Context.FolderId);
        }

        public override void DisplayFlowExecutionResult(TileReturn result)
        {
            // Stays null when TileDetails matches none of the five kinds, and in that case null is
            // passed as both element arguments of AttachEntityActions.
            FrameworkElement preparedEl = null;
            // The removal runs before the type checks, so a counter or list result also clears a
            // control left by an earlier HTML or label result.
            if (addedElement != null)
            {
                LayoutRoot.Children.Remove(addedElement);
                addedElement = null;
            }
            // Rich text and label elements are added to LayoutRoot on every call; the one from
            // the previous call is removed first.
            if (result.TileDetails is TileHTMLText)
            {
                TileHTMLText tile = result.TileDetails as TileHTMLText;
                // A new RichTextBlock is made for each result and added to LayoutRoot before its
                // properties and content are set.
                NorbeTix.UI.Controls.RichText.RichTextBlock rtb = new NorbeTix.UI.Controls.RichText.RichTextBlock();
                preparedEl = rtb;
                addedElement = rtb;
                LayoutRoot.Children.Add(rtb);

                // The block has no border, is read-only, wraps and stretches to fill the tile; its
                // transparent background lets LayoutRoot's background show through.
                rtb.BorderThickness = new Thickness(0);
                rtb.IsReadOnly = true;
                rtb.TextWrapping = TextWrapping.Wrap;
                rtb.VerticalAlignment = VerticalAlignment.Stretch;
                rtb.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                rtb.Background = new SolidColorBrush(Colors.Transparent);
                RichAreaUtils.LoadBlockCollectionFromXml(rtb, tile.HtmlText);
            }
            else if (result.TileDetails is TileLabel)
            {
                TileLabel tile = result.TileDetails as TileLabel;
                TextBlock tb = new TextBlock();
                preparedEl = tb;
                addedElement = tb;
                LayoutRoot.Children.Add(tb);
                tb.Text = tile.Text;
                tb.FontFamily = new FontFamily(tile.FontFamily);
                tb.FontSize = tile.FontSize;
                tb.TextWrapping = TextWrapping.Wrap;
                tb.VerticalAlignment = GetVerticalAllignment(tile.VerticalAlign);
                tb.HorizontalAlignment = GetHorizontalAllignment(tile.HorizontalAlign);
                // Foreground is set only for a non-null FontColor; otherwise the TextBlock keeps
                // its default foreground.
                if (tile.FontColor != null)
                {
                    tb.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.FontColor);
                }
            }
            else if (result.TileDetails is TileCounter)
            {
                // Counter tiles reuse tileCounterGrid from the markup instead of creating
                // controls. Its title, counter and content blocks each get text, font family,
                // size, horizontal alignment and color from the matching TileCounter fields.
                tileCounterGrid.Visibility = Visibility.Visible;
                TileCounter tile = result.TileDetails as TileCounter;
                preparedEl = tileCounterGrid;
                txtTitle.Text = tile.TitleText;
                txtTitle.FontFamily = new FontFamily(tile.TitleFontFamily);
                txtTitle.FontSize = tile.TitleFontSize;
                txtTitle.HorizontalAlignment = GetHorizontalAllignment(tile.TitleHorizontalAlign);
                txtTitle.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.TitleFontColor);

                txtCounter.Text = tile.CounterText;
                txtCounter.FontFamily = new FontFamily(tile.CounterFontFamily);
                txtCounter.FontSize = tile.CounterFontSize;
                txtCounter.HorizontalAlignment = GetHorizontalAllignment(tile.CounterHorizontalAlign);
                txtCounter.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.CounterFontColor);

                txtContent.Text = tile.ContentText;
                txtContent.FontFamily = new FontFamily(tile.ContentFontFamily);
                txtContent.FontSize = tile.ContentFontSize;
                txtContent.HorizontalAlignment = GetHorizontalAllignment(tile.ContentHorizontalAlign);
                txtContent.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.ContentFontColor);

            }
            else if (result.TileDetails is TileList)
            {
                TileList tile = result.TileDetails as TileList;
                // The list tile reuses tileListGrid. Its title and content blocks are styled like
                // the counter's, and the items go through BindListBoxWithData.
                tileListGrid.Visibility = Visibility.Visible;
                preparedEl = tileListGrid;
                txtTileListTitle.Text = tile.TitleText;
                txtTileListTitle.FontFamily = new FontFamily(tile.TitleFontFamily);
                txtTileListTitle.FontSize = tile.TitleFontSize;
                txtTileListTitle.HorizontalAlignment = GetHorizontalAllignment(tile.TitleHorizontalAlign);
                txtTileListTitle.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.TitleFontColor);

                txtTileListContent.Text = tile.ContentText;
                txtTileListContent.FontFamily = new FontFamily(tile.ContentFontFamily);
                txtTileListContent.FontSize = tile.ContentFontSize;
                txtTileListContent.HorizontalAlignment = GetHorizontalAllignment(tile.ContentHorizontalAlign);
                txtTileListContent.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.ContentFontColor);

                BindListBoxWithData(lstSingleList, tile.List, result.TileDetails);
            }
            else if (result.TileDetails is TileDoubleList)
            {
                TileDoubleList tile = result.TileDetails as TileDoubleList;
                // Only a title block is styled here. The left and right lists are bound
                // separately, both with the same TileDetails, so they share list font and bullet
                // style.
                tileDoubledListGrid.Visibility = Visibility.Visible;
                preparedEl = tileDoubledListGrid;

                txtTileDoubledListTitle.Text = tile.TitleText;
                txtTileDoubledListTitle.FontFamily = new FontFamily(tile.TitleFontFamily);
                txtTileDoubledListTitle.FontSize = tile.TitleFontSize;
                txtTileDoubledListTitle.HorizontalAlignment = GetHorizontalAllignment(tile.TitleHorizontalAlign);
                txtTileDoubledListTitle.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.TitleFontColor);

                BindListBoxWithData(lstDoubledListFirst, tile.LeftList, result.TileDetails);
                BindListBoxWithData(lstDoubledListSecond, tile.RightList, result.TileDetails);
            }

            // This runs after whichever branch ran, so the background is set even when no kind
            // matched, provided BackgroundColor is non-null.
            if (result.BackgroundColor != null)
            {
                LayoutRoot.Background = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(result.BackgroundColor);
            }
            // The click opens entity actions only when both the id and the type name are present.
            // The handler captures this result; the handler from the previous call is removed
            // first.
            AttachEntityActions(preparedEl, result, preparedEl);
        }

        /// <summary>
        /// Fills an items control from a string array and styles it from the list font settings of
        /// a TileList or TileDoubleList. Each item is prefixed according to the bullet style, and a
        /// new list is assigned to ItemsSource on each call.
        /// </summary>
        private void BindListBoxWithData(ItemsControl lst,string[] dataSource,AbstractTileReturn tileReturnData)
        {
            // Stays None for any other tile type, so items are then added unchanged and no font
            // settings are applied.
            TileBulletStyle bulletStyle = TileBulletStyle.None;
            if (tileReturnData is TileList)
            {
                TileList tile = tileReturnData as TileList;
                // In both tile branches the font family is set only for a non-empty name and the
                // color only for a non-null value, but the size is always copied.
                if (!String.IsNullOrEmpty(tile.ListFontFamily))
                    lst.FontFamily = new FontFamily(tile.ListFontFamily);
                if (tile.ListFontColor != null)
                    lst.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.ListFontColor);
                lst.FontSize = tile.ListFontSize;
                bulletStyle = (tileReturnData as TileList).BulletStyle;
            }
            if (tileReturnData is TileDoubleList)
            {
                TileDoubleList tile = tileReturnData as TileDoubleList;
                if (!String.IsNullOrEmpty(tile.ListFontFamily))
                    lst.FontFamily = new FontFamily(tile.ListFontFamily);
                if (tile.ListFontColor != null)
                    lst.Foreground = NorbeTix.UI.Utilities.DesignerColorUtilities.ConvertToBrush(tile.ListFontColor);
                lst.FontSize = tile.ListFontSize;
                bulletStyle = (tileReturnData as TileDoubleList).BulletStyle;
            }

            List<string> items = new List<string>();
            // A null array yields an empty list, which is still assigned below and so clears items
            // shown by an earlier result.
            if (dataSource != null)
            {
                // Numbering starts at 1 and advances only for Numbered items. With Numbered, ["A",
                // "B"] becomes "1 A", "2 B"; with Dotted it becomes "• A", "• B"; with Minus it
                // becomes "- A", "- B".
                int itemCounter = 1;
                foreach (string st in dataSource)
                {
                    if (bulletStyle != TileBulletStyle.None)
                    {
                        // A style other than None that matches none of the three checks leaves
                        // this empty string, which is still added.
                        string bulletedItem = string.Empty;
                        if (bulletStyle == TileBulletStyle.Numbered)
                        {
                            bulletedItem = string.Format("{0} {1}", itemCounter, st);
                            itemCounter++;
                        }
                        if (bulletStyle == TileBulletStyle.Dotted)
                        {
                            bulletedItem = string.Format("• {0}", st);
                        }
                        if (bulletStyle == TileBulletStyle.Minus)
                        {
                            bulletedItem = string.Format("- {0}", st);
                        }
                        items.Add(bulletedItem);
                    }
                    else
                    {
                        items.Add(st);
                    }
                }
            }
            lst.ItemsSource = items;
        }

        /// <summary>
        /// Maps the tile enum to a framework alignment. A value outside the three cases returns
        /// Center, so such an item is centered vertically.
        /// </summary>
        private VerticalAlignment GetVerticalAllignment(TileVerticalAlign valign)
        {
            switch (valign)
            {
                case TileVerticalAlign.Bottom:
                    return VerticalAlignment.Bottom;
                case TileVerticalAlign.Center:
                    return VerticalAlignment.Center;
                case TileVerticalAlign.Top:
                    return VerticalAlignment.Top;
            }
            return VerticalAlignment.Center;
        }

        /// <summary>
        /// Uses the same mapping horizontally, with Center as the fallback for unlisted values.
        /// </summary>
        private System.Windows.HorizontalAlignment GetHorizontalAllignment(TileHorizontalAlign halign)
        {
            switch (halign)
            {
                case TileHorizontalAlign.Left:
                    return System.Windows.HorizontalAlignment.Left;
                case TileHorizontalAlign.Right:
                    return System.Windows.HorizontalAlignment.Right;
                case TileHorizontalAlign.Center:
                    return System.Windows.HorizontalAlignment.Center;
            }
            return System.Windows.HorizontalAlignment.Center;
        }
        #endregion
    }
}
