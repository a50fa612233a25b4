/*
 * A list box item that shows a group label and, when it has been given sort options, opens an
 * "Order By" context menu listing them. SetOptions stores the items and updates HasOptions.
 * OnApplyTemplate hooks a left-button release on the template part "SelectedLabel", which opens
 * the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using NorbeTix.UI.Controls;
using System.Linq;
using NorbeTix.UI.Themes;


namespace Welnotec.Components.Page.ReportViewer {
    public  class GroupItemView : ListBoxItem  {
        /// <summary>
        /// Held between SetOptions and a click, then passed unchanged to the context menu.
        /// </summary>
        IEnumerable<ContextMenuItem> options;
        FrameworkElement selectedElement;

        public static readonly DependencyProperty LabelDependencyProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(GroupItemView), new PropertyMetadata(null));
        public string Label {
            get { return (string)GetValue(LabelDependencyProperty); }
            set { SetValue(LabelDependencyProperty, value); }
        }

        public static readonly DependencyProperty HasOptionsProperty =
            DependencyProperty.Register("HasOptions", typeof(bool), typeof(GroupItemView), new PropertyMetadata(false));
        public bool HasOptions {
            get { return (bool)GetValue(HasOptionsProperty); }
            set { SetValue(HasOptionsProperty, value); }
        }

        public GroupItemView() {
            ThemeManager.SetStyleKey(this, "GroupItemStyle");
        }

        public void SetOptions(IEnumerable<ContextMenuItem> options) {
            this.options = options;
            // Null or an empty sequence gives false; one or more items gives true.
            HasOptions = this.options != null && this.options.Count() > 0;
        }

        #region events

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            
            // The template can be applied again, so the old part is unhooked before the new one is
            // looked up; otherwise a stale element would keep opening menus.
            if (selectedElement != null) selectedElement.MouseLeftButtonUp -= selectedElement_MouseLeftButtonUp;
            selectedElement = (FrameworkElement)GetTemplateChild("SelectedLabel");
            if (selectedElement != null) selectedElement.MouseLeftButtonUp += selectedElement_MouseLeftButtonUp;
        }
        void selectedElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            ShowOptionsContextMenu();
        }

        void ShowOptionsContextMenu() {
            var context = new ContextMenuView(options) {
                Title = "Order By",
                HasTitle = true,
                Highlighted = true,
                AutoCloseMenu = true,
                AutoHideMenu = true
            };
            // The menu is anchored below this item rather than below the clicked label.
            context.ShowAtBottom(this);
        }


        #endregion
    }
}
