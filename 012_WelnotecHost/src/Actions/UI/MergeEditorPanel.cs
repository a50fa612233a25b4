/*
 * Lays out a two-column grid: the kept object's ContextEditor goes on the left, and a scrolling
 * list of comparison rows goes on the right. IntializeContent starts creating two remote contexts,
 * and each creation event is sent through SilverDispatcher to FillRows. FillRows returns until
 * both contexts exist, so the rows are built by whichever event arrives last. The rows follow the
 * node tree of the object to delete. A shared matchingVisibility setting decides whether rows with
 * equal values are shown, and ClearPanel removes the editor and all rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Body of the merge editor. The object to keep is edited in MergeEditorPanelEditor; beside it
    /// each property of the object to delete is listed with its value and a button that copies
    /// that value into the kept object. Rows whose two values match can be hidden.
    /// </summary>
    public class MergeEditorPanel : UserControl
    {
        /// <summary>
        /// Two equal star columns. The editor added later has no column set, so it lands in column
        /// 0.
        /// </summary>
        private readonly Grid layoutRoot = new Grid();
        private readonly StackPanel comparisonRows = new StackPanel();
        /// <summary>
        /// Kept alongside comparisonRows.Children so that visibility can be reapplied without
        /// walking the visual tree.
        /// </summary>
        private readonly List<ComparisonRow> rows = new List<ComparisonRow>();
        /// <summary>
        /// Null until the delete builder's creation callback runs, and FillRows waits for it.
        /// </summary>
        private IContextProvider deleteContext;
        /// <summary>
        /// Applied only to rows whose two values are equal; rows that differ stay Visible.
        /// </summary>
        private Visibility matchingVisibility = Visibility.Visible;

        public MergeEditorPanel()
        {
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ScrollViewer scroller = new ScrollViewer { Content = comparisonRows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Grid.SetColumn(scroller, 1);
            layoutRoot.Children.Add(scroller);
            this.Content = layoutRoot;
        }

        /// <summary>The editor of the object to keep; its context receives the merged values.</summary>
        public ContextEditor MergeEditorPanelEditor { get; private set; }

        /// <summary>Id of the edited (kept) context, the merge result.</summary>
        public string ContextId
        {
            get
            {
                // Null before IntializeContent, after ClearPanel, or while the kept context is not
                // yet created.
                if (MergeEditorPanelEditor != null && MergeEditorPanelEditor.Context != null)
                    return MergeEditorPanelEditor.Context.ContextID;
                return null;
            }
        }

        public void IntializeContent(MergeEditorModel model)
        {
            if (model == null) throw new ArgumentNullException("model");

            MergeEditorPanelEditor = new ContextEditor { EditorType = PropertyEditorType.Standard };
            // Each context's creation event triggers FillRows, and whichever arrives second
            // actually builds the rows.
            MergeEditorPanelEditor.ContextCreated += (s, e) => SilverDispatcher.Send(FillRows);
            layoutRoot.Children.Add(MergeEditorPanelEditor);
            MergeEditorPanelEditor.SetContextBuilder(new RemoteContextBuilder(model.ContextIdObjectToKeep, true));

            RemoteContextBuilder deleteBuilder = new RemoteContextBuilder(model.ContextIdObjectToDelete);
            deleteBuilder.ContextCreated += (s, e) => SilverDispatcher.Send(() =>
            {
                // Assigned inside the dispatched callback, right before FillRows reads it.
                deleteContext = deleteBuilder.Context;
                FillRows();
            });
            // This builder is started explicitly, while the keep builder is handed to the editor
            // through SetContextBuilder.
            deleteBuilder.CreateContext();
        }

        public void ClearPanel()
        {
            if (MergeEditorPanelEditor != null)
            {
                layoutRoot.Children.Remove(MergeEditorPanelEditor);
                MergeEditorPanelEditor = null;
            }
            deleteContext = null;
            rows.Clear();
            comparisonRows.Children.Clear();
        }

        public void SetMatchingProprtyVisibility(Visibility visibility)
        {
            // Stored so that rows built later by AddRow also receive it.
            matchingVisibility = visibility;
            foreach (ComparisonRow row in rows)
                row.UpdateVisibility(matchingVisibility);
        }

        /// <summary>Builds the rows once both contexts exist; a second call rebuilds them.</summary>
        private void FillRows()
        {
            IContextProvider keepContext = MergeEditorPanelEditor == null ? null : MergeEditorPanelEditor.Context;
            // If the kept context arrives first, deleteContext is still null here. The delete
            // callback then calls FillRows again and succeeds.
            if (keepContext == null || deleteContext == null) return;

            // Clearing first prevents duplicate rows when FillRows runs more than once.
            rows.Clear();
            comparisonRows.Children.Clear();
            // The tree walked is the delete context's, so a property found only in the kept object
            // gets no row.
            AddRows(keepContext, deleteContext.GetRootNodes(), new string[0]);
        }

        /// <summary>A row per property, under categories at any depth (a category's path leads to its children).</summary>
        private void AddRows(IContextProvider keepContext, ContextNode[] nodes, string[] parentPath)
        {
            foreach (ContextNode node in nodes ?? new ContextNode[0])
            {
                // A category "General" holding "Name" yields the path ["General","Name"]. The
                // category itself gets no row.
                string[] path = parentPath.Concat(new[] { node.Name }).ToArray();
                if (node is ContextCategoryNode)
                    AddRows(keepContext, deleteContext.GetChildrenNodes(path), path);
                else
                    AddRow(keepContext, node, path);
            }
        }

        /// <summary>The path is the property's full path in both contexts, its category first.</summary>
        private void AddRow(IContextProvider keepContext, ContextNode node, string[] path)
        {
            ComparisonRow row = new ComparisonRow(keepContext, deleteContext, node, path);
            rows.Add(row);
            comparisonRows.Children.Add(row.View);
            // Applied at once so that a new row follows the current hide setting.
            row.UpdateVisibility(matchingVisibility);
        }

        private sealed class ComparisonRow
        {
            private readonly IContextProvider keepContext;
            private readonly IContextProvider deleteContext;
            private readonly string[] path;

            public ComparisonRow(IContextProvider keepContext, IContextProvider deleteContext, ContextNode node, string[] path)
            {
                this.keepContext = keepContext;
                this.deleteContext = deleteContext;
                this.path = path;

                Grid view = new Grid { Margin = new Thickness(2) };
                // The button takes its natural width, and the name and the value share the rest
                // equally.
                view.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                view.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                view.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // The button copies this side's value into the kept object.
                Button take = new Button { Content = "<<", Margin = new Thickness(0, 0, 4, 0) };
                take.Click += (s, e) =>
                {
                    // After copying, the row reapplies the setting saved in View.Tag. With hiding
                    // on, the now-matching row usually collapses; without a saved Tag it falls
                    // back to Visible.
                    keepContext.SetValue(path, deleteContext.GetValue(path));
                    UpdateVisibility(View.Tag is Visibility ? (Visibility)View.Tag : Visibility.Visible);
                };
                view.Children.Add(take);

                TextBlock name = new TextBlock { Text = string.IsNullOrEmpty(node.DisplayName) ? node.Name : node.DisplayName, Margin = new Thickness(2) };
                Grid.SetColumn(name, 1);
                view.Children.Add(name);

                object value = deleteContext.GetValue(path);
                // The value is displayed through ToString, with null shown as empty text.
                TextBlock text = new TextBlock { Text = value == null ? string.Empty : value.ToString(), Margin = new Thickness(2), TextWrapping = TextWrapping.Wrap };
                Grid.SetColumn(text, 2);
                view.Children.Add(text);

                View = view;
            }

            public Grid View { get; private set; }

            public bool IsMatching
            {
                // Uses object.Equals, so two null values count as matching.
                get { return object.Equals(keepContext.GetValue(path), deleteContext.GetValue(path)); }
            }

            public void UpdateVisibility(Visibility matchingVisibility)
            {
                // Saves the setting so that the take button can reapply it after a copy.
                View.Tag = matchingVisibility;
                // With Collapsed, a row whose values are equal is hidden, while a row whose values
                // differ stays visible.
                View.Visibility = IsMatching ? matchingVisibility : Visibility.Visible;
            }
        }
    }
}
