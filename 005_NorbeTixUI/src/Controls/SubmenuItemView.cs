/*
 * Presents a pinned MenuItem; MenuView creates it for every item whose IsPinned is true. It
 * behaves like MenuItemView except for where its children popup is placed. The popup attaches to
 * the whole highlighter element instead of the children indicator and uses a different set of
 * corners.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    public class SubmenuItemView : MenuItemView
    {
        #region Ctors

        public SubmenuItemView()
        {

        }

        public SubmenuItemView(MenuView menu, MenuItem item) : base(menu, item) { }
        #endregion

        #region Context menu

        /// <summary>
        /// Anchors the popup to the highlighter with the offsets passed to
        /// GlobalRelativePoint.Create and uses only the bottom corners. If the template has no
        /// highlighter, no placement is set.
        /// </summary>
        protected override void SetMenuViewProperties(ContextMenuView contextMenuView)
        {
            if (this.nodeHightlighter != null)
            {
                contextMenuView.StickTo = GlobalRelativePoint.Create(this.nodeHightlighter, 0.0, Double.NaN, Double.NaN, 7);
                contextMenuView.HorizontalAlignment = HorizontalAlignment.Left;
                contextMenuView.VerticalAlignment = VerticalAlignment.Top;
                contextMenuView.AutoCloseMenu = true;
                contextMenuView.AutoHideMenu = true;
                contextMenuView.MenuCorners = Corners.UseBottomLeft | Corners.UseBottomRight;
            }
        }

        #endregion
    }
}
