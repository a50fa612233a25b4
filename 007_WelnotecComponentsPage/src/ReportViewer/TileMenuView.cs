using System;
using System.Windows.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Lays out the tile menu items of the tiles view; a selected item that is clicked again asks
    /// its owner, through these handlers, to show or hide its options.
    /// </summary>
    public class TileMenuView : WrapPanel
    {
        public Action<TileMenuItemView> ShowOptionsHandler { get; set; }

        public Action<TileMenuItemView> HideOptionsHandler { get; set; }
    }
}
