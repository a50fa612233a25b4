using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.ServiceLayer.Services.Comment;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using Welnotec.Designers.Common.Sidebar;

namespace Welnotec.Designers.Common
{
    /// <summary>
    /// The designer as the element the window shows (GetView returns it): the context its
    /// components look up (ISilverContext), its adorner layers, the toolbox drag that ends on the
    /// designer surface, and the toolbox, inspector and save helpers the designers share.
    /// </summary>
    public abstract partial class DesignerContext : Grid, ISilverContext
    {
        private Canvas dragLayer;
        private Border dragBorder;
        private FrameworkElement dragView;
        private ISilverNodeModel dragNode;
        private StackPanel rightViews;

        #region ISilverContext

        public Panel RootPanel
        {
            get { return this; }
        }

        public bool IsDesigner
        {
            get { return true; }
        }

        /// <summary>
        /// Layers are named children laid over the whole designer; asking twice for an id returns
        /// the same layer.
        /// </summary>
        public IAdornerLayer GetAdornerLayer(string id)
        {
            IAdornerLayer layer = Children.OfType<FrameworkElement>().FirstOrDefault(e => e is IAdornerLayer && e.Name == id) as IAdornerLayer;
            return layer ?? CreateAdornerLayer<AdornerLayer>(id);
        }

        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
        {
            T layer = new T { Name = id };
            AddOverlay(layer);
            return layer;
        }

        private void AddOverlay(FrameworkElement overlay)
        {
            Grid.SetRowSpan(overlay, Math.Max(1, RowDefinitions.Count));
            Grid.SetColumnSpan(overlay, Math.Max(1, ColumnDefinitions.Count));
            Panel.SetZIndex(overlay, 100);
            Children.Add(overlay);
        }

        #endregion

        #region Toolbox

        /// <summary>Whether the toolbox shows a search box (see GetSearchModel).</summary>
        protected virtual bool CanSearchToolbox
        {
            get { return false; }
        }

        /// <summary>The toolbox tree shown for a search text.</summary>
        protected virtual ISilverNodeModel GetSearchModel(string searchString)
        {
            return null;
        }

        /// <summary>Whether the designer is outlined while a toolbox node is dragged over it.</summary>
        protected virtual bool ShowAddBorderOnDrag
        {
            get { return false; }
        }

        /// <summary>The element that follows the pointer while a toolbox node is dragged; null: the node can't be dragged.</summary>
        protected virtual FrameworkElement CreateToolboxNodeDragView(ISilverNodeModel nodeModel)
        {
            return null;
        }

        /// <summary>The dragged node moved; location is in the designer's coordinates.</summary>
        protected virtual void OnToolboxNodeDragMove(FrameworkElement dragElement, Point dragLocation)
        {
        }

        /// <summary>The dragged node was dropped; location is in the designer's coordinates.</summary>
        protected virtual void OnToolboxNodeDragEnd(FrameworkElement dragElement, ISilverNodeModel nodeModel, Point dragLocation)
        {
        }

        internal bool ToolboxSearchEnabled
        {
            get { return CanSearchToolbox; }
        }

        internal ISilverNodeModel SearchToolbox(string searchString)
        {
            return string.IsNullOrWhiteSpace(searchString) ? ToolboxModel : GetSearchModel(searchString);
        }

        internal void ToolboxNodeDragStart(ISilverNodeModel nodeModel, Point location)
        {
            ToolboxNodeDragCancel();
            FrameworkElement view = CreateToolboxNodeDragView(nodeModel);
            if (view == null)
                return;

            if (dragLayer == null)
            {
                dragLayer = new Canvas { IsHitTestVisible = false };
                AddOverlay(dragLayer);
            }
            if (ShowAddBorderOnDrag)
            {
                dragBorder = new Border { BorderBrush = new SolidColorBrush(Colors.DodgerBlue), BorderThickness = new Thickness(2), IsHitTestVisible = false };
                AddOverlay(dragBorder);
            }
            dragView = view;
            dragNode = nodeModel;
            view.IsHitTestVisible = false;
            dragLayer.Children.Add(view);
            ToolboxNodeDragMove(location);
        }

        internal void ToolboxNodeDragMove(Point location)
        {
            if (dragView == null)
                return;
            Canvas.SetLeft(dragView, location.X);
            Canvas.SetTop(dragView, location.Y);
            OnToolboxNodeDragMove(dragView, location);
        }

        internal void ToolboxNodeDragEnd(Point location)
        {
            if (dragView == null)
                return;
            FrameworkElement view = dragView;
            ISilverNodeModel node = dragNode;
            ToolboxNodeDragCancel();
            OnToolboxNodeDragEnd(view, node, location);
        }

        private void ToolboxNodeDragCancel()
        {
            if (dragView != null && dragLayer != null)
                dragLayer.Children.Remove(dragView);
            if (dragBorder != null)
                Children.Remove(dragBorder);
            dragView = null;
            dragNode = null;
            dragBorder = null;
        }

        /// <summary>Loads the toolbox tree again from ToolboxModel.</summary>
        internal virtual void RefreshToolboxModel()
        {
            foreach (IToolboxTreeProvider toolbox in sidebarItems.OfType<IToolboxTreeProvider>())
                toolbox.Initialize(() => ToolboxModel);
        }

        /// <summary>Builds the toolbox once the designer's model that supplies it is ready.</summary>
        protected void InitializeToolbox(IBackgroundWorker worker)
        {
            worker.ShowMessage("Loading toolbox");
            SilverDispatcher.Send(RefreshToolboxModel);
        }

        /// <summary>Opens the toolbox panel of the sidebar.</summary>
        protected internal void BringToolboxIntoView()
        {
            SidebarItem toolbox = sidebarItems.FirstOrDefault(i => i is IToolboxTreeProvider);
            SidebarGroupView sidebar = Children.OfType<SidebarGroupView>().FirstOrDefault();
            if (toolbox != null && sidebar != null)
                sidebar.SelectItem(toolbox);
        }

        /// <summary>The tree of the component explorer panel; null when the designer has none.</summary>
        protected SilverTree ComponentInspector
        {
            get { return sidebarItems.OfType<IComponentInspectorTreeProvider>().Select(p => p.ComponentInspector).FirstOrDefault(); }
        }

        #endregion

        /// <summary>
        /// Shows a tool (e.g. the zoom window) with its label at the right of the designer.
        /// </summary>
        protected void AddRightViewControl(string label, UIElement control)
        {
            if (rightViews == null)
            {
                rightViews = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(4) };
                Grid.SetRow(rightViews, 2);
                Grid.SetColumn(rightViews, 2);
                Panel.SetZIndex(rightViews, 50);
                Children.Add(rightViews);
            }
            rightViews.Children.Add(new TextBlock { Text = label });
            // A tool that sizes itself to nothing (the zoom window's empty image) gets a small box.
            FrameworkElement element = control as FrameworkElement;
            if (element != null && double.IsNaN(element.Width) && double.IsNaN(element.Height))
            {
                element.Width = 200;
                element.Height = 150;
            }
            rightViews.Children.Add(control);
        }

        /// <summary>Validation was asked for again from the messages panel.</summary>
        protected virtual void OnRefreshValidationButtonClick()
        {
        }

        /// <summary>
        /// "Create Checkpoint": asks for the checkpoint's name and description, saves the element
        /// and, once saved, adds the checkpoint to the element's history folder.
        /// </summary>
        protected void DefaultSaveBackupButtonClickHandler(object sender, RoutedEventArgs e)
        {
            if (!CanSave()) return;
            SaveBackupDialog dialog = new SaveBackupDialog { WindowTitle = "Create Checkpoint" };
            dialog.Closed += (s, a) =>
            {
                if (dialog.DialogResult != true) return;
                Comment checkpoint = new Comment { CommentName = dialog.SpecifiedName, CommentDescription = dialog.SpecifiedDescription, Type = CommentType.Normal };
                Save(true, null, () => SilverDispatcher.StartSafeThread(() => SilverServices.CommentService.AddComment(SilverServices.Context, historyFolderId, checkpoint)));
            };
            dialog.Show();
        }

        /// <summary>
        /// Shows a hint that belongs to no single part of the designer, over the whole designer.
        /// </summary>
        public bool ShowSharedHint(DecisionsFramework.Design.Hints.AbstractHintData hint)
        {
            if (hint == null || NorbeTix.UI.LocalServices.LocalServicesHelper.HintService == null)
                return false;
            NorbeTix.UI.LocalServices.LocalServicesHelper.HintService.ShowHint(this, hint);
            return true;
        }

        /// <summary>A save did not reach the server: the designer is free again and stays dirty.</summary>
        protected void SaveFailed()
        {
            SetIsBusy(false);
            IsDirty = true;
        }
    }
}
