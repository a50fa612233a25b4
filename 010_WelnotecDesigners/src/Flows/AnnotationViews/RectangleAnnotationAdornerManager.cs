/*
 * Provides the selection adorner for resizable annotations. Initialize wraps the selected
 * component in a Resizer and opens its context menu straight away. RefreshAdorners attaches that
 * resizer to the component's view on the adorner layer at fixed offsets, and a click on the
 * resizer hides any visible menu. CleanUp removes the resizer and hides the menu. The manager
 * never requests another manager and ignores context providers.
 */
using System;
using Welnotec.Designers.Flows.Adorners;
using NorbeTix.UI.Adorners;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Properties;
using Welnotec.Designers.Common;
using System.Windows;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    public class RectangleAnnotationAdornerManager : IAdornerManager
    {
        private ISelectableObject selectable;
        private Resizer resizer;
        private IAdornerLayer adornerLayer;

        /// <summary>
        /// Throws unless the selection implements IResizableComponent. RefreshAdorners and CleanUp
        /// rely on the fields set here, so Initialize must run first.
        /// </summary>
        public void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer, GlobalPoint selectionPoint)
        {
            if (!(selectable is IResizableComponent))
                throw new InvalidOperationException("Selected component is not resizable");

            this.selectable = selectable;
            resizer = new Resizer((IResizableComponent)this.selectable);
            resizer.Click += OnResizerClick;
            adornerLayer = layer;
            this.selectable.ShowContextMenu();
        }

        /// <summary>
        /// Hides an open context menu when the resizer is clicked, and only when the selected
        /// object is also a UIElement.
        /// </summary>
        private void OnResizerClick(object sender, EventArgs e)
        {
            UIElement element = selectable as UIElement;
            if (element == null)
                return;

            if (ContextMenuView.IsMenuVisible)
                ContextMenuView.HideMenu();
        }

        /// <summary>
        /// Clearing the resizer makes a second call do nothing; the menu is hidden only on the
        /// first call.
        /// </summary>
        public void CleanUp()
        {
            if (resizer != null)
            {
                adornerLayer.RemoveAdorner(resizer);
                resizer.Click -= OnResizerClick;
                resizer = null;
                ContextMenuView.HideMenu();
            }
        }

        /// <summary>
        /// Does nothing before Initialize or after CleanUp, or while the selection has no view;
        /// otherwise it makes sure the resizer sits on the view with the given offsets.
        /// </summary>
        public void RefreshAdorners()
        {
            if (adornerLayer == null || selectable == null || resizer == null || selectable.View == null)
                return;

            adornerLayer.EnsureAdorner(selectable.View, resizer, 0d, 0d);
            adornerLayer.SetAdornerOffsets(resizer, -9d, -9d, 17d, 17d);
        }

        /// <summary>
        /// The accessors store no handlers, so subscribers are never called.
        /// </summary>
        public event EventHandler<AdornerManagerEventArgs> NextManagerRequired
        {
            add { }
            remove { }
        }

        public void SetContextProvider(IContextProvider context)
        {
        }
    }
}
