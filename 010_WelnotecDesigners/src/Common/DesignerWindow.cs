using System;
using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace Welnotec.Designers.Common
{
    /// <summary>
    /// The window a designer is shown in. The designer's view is built when the window is shown,
    /// after the designer's Initialize has run; closing the window disposes the designer.
    /// </summary>
    public sealed class DesignerWindow : SilverWindow
    {
        private readonly DesignerContext context;

        public DesignerWindow(DesignerContext context)
            : base(null)
        {
            if (context == null) throw new ArgumentNullException("context");
            this.context = context;
            this.CanResize = true;
            this.CanMaximize = true;
            // No frame close button: the designer's own Close asks about unsaved changes first.
            this.CanClose = false;
            this.LayoutStrategy = new DesignerWindowLayoutStrategy();
            context.WindowTitleChanged += (s, e) => UpdateTitle();
            context.IsDirtyChanged += (s, e) => UpdateTitle();
            context.CloseRequested += (s, e) => Close();
            this.AfterClose += (s, e) => context.WindowClosed();
            UpdateTitle();
        }

        public DesignerContext Context
        {
            get { return context; }
        }

        public override void Show()
        {
            if (Content == null)
                Content = context.GetView();
            base.Show();
        }

        /// <summary>Unsaved edits are marked with a star after the title.</summary>
        private void UpdateTitle()
        {
            Title = context.IsDirty ? context.WindowTitle + " *" : context.WindowTitle;
        }
    }

    /// <summary>Lets a designer window fill the whole layer area.</summary>
    public sealed class DesignerWindowLayoutStrategy : ISilverLayerLayoutStrategy
    {
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            Rect r = new Rect(new Point(0, 0), finalSize);
            content.Arrange(r);
            return r;
        }
    }
}
