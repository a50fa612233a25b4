/*
 * Plain data for one tile menu entry: an identifier, a label, an optional action, an optional
 * sub-item loader and a free-form tag. A null ItemAction changes how TileMenuItemView shows a
 * selected tile.
 */
using System;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    public class TileMenuItem
    {
        #region Public properties
        public string Id { get; set; }
        public string Label { get; set; }
        public Action ItemAction { get; set; }
        public IContextMenuItemsLoader ItemsLoader { get; set; }
        public object Tag { get; set; }
        #endregion
    }
}
