/*
 * A resizable property-grid dialog for editing an entity context, built from a context id, a
 * context builder or neither. Each constructor creates the ContextEditor with OK and Cancel
 * buttons, makes it the window content and subscribes two handlers to its ContextCreated event:
 * one counts the context's property nodes to decide whether the search field is shown, the other
 * focuses the grid once. Closing without a true dialog result reports a cancel to the editor's
 * context, and Escape closes the window. WindowId combines the caller's key with a fixed suffix so
 * different uses keep separate persisted sizes.
 */
namespace Welnotec.Host.Actions.UI
{
	using NorbeTix.UI.Controls;
	using NorbeTix.UI.Core;
	using DecisionsFramework.Design.Properties;
	using DecisionsFramework.ServiceLayer.Actions.Common;
    using System.ComponentModel;
    using System.Windows;
    using System.Linq;
    using NorbeTix.UI.Controls.PropertyGrid;
    using PropertyGrid = NorbeTix.UI.Controls.PropertyGrid;
    using System.Windows.Input;
    using System;
    using System.Collections.Generic;



	public class EditEntityDialog : SilverChildWindow , IPersistPopupSize
	{
		private readonly PropertyGrid.ContextEditor editor;

        private PropertyEditorType editorType = PropertyEditorType.Basic;
        private readonly string persistWindowSizeKey;

        public EditEntityDialog(string persistWindowSizeKey)
		{
		    this.persistWindowSizeKey = persistWindowSizeKey;

			this.editor = new PropertyGrid.ContextEditor();
		    this.editor.ShowOkCancelButtons = true;
		    this.editor.EditorType = PropertyEditorType.Basic;

		    this.Content = this.editor;
			this.CanResize = true;
		    this.EditorType = PropertyEditorType.Basic;

            this.DefaultWindowSize = new Size(200, 300);
            this.Closing += this.OnDialogClosing;

		    // The counting handler is added before the focus handler, so it runs first on each
		    // created context.
		    this.editor.ContextCreated += editor_ContextCreated;
            this.editor.ContextCreated += HandleContextCreateOneTime;
		}

        public EditEntityDialog(string persistWindowSizeKey, string contextId, PropertyEditorType editorType,
            string title, Size? defaultSize) 
        {
            this.persistWindowSizeKey = persistWindowSizeKey;

            this.editor = new PropertyGrid.ContextEditor();
            this.editor.ShowOkCancelButtons = true;
            this.editor.EditorType = PropertyEditorType.Basic;
            
            this.Content = this.editor;
            this.CanResize = true;

            // An empty id leaves the editor without a context builder until ContextID is set.
            if (!string.IsNullOrEmpty(contextId))
                this.ContextID = contextId;
            this.WindowTitle = title;
            this.EditorType = editorType;
            // Unlike the first constructor, a null defaultSize is passed on (as an empty size, which
            // leaves the window at its own size).
            this.DefaultWindowSize = defaultSize.GetValueOrDefault();

            this.Closing += this.OnDialogClosing;

            this.editor.ContextCreated += editor_ContextCreated;
            this.editor.ContextCreated += HandleContextCreateOneTime;
        }

        public EditEntityDialog(string persistWindowSizeKey, ContextBuilder contextBuilder, PropertyEditorType editorType,
string title, Size? defaultSize)
        {
            this.persistWindowSizeKey = persistWindowSizeKey;

            this.editor = new PropertyGrid.ContextEditor();
            this.editor.ShowOkCancelButtons = true;
            this.editor.EditorType = PropertyEditorType.Basic;

            this.Content = this.editor;
            this.CanResize = true;

            // A null builder likewise leaves the editor without a context source.
            if (contextBuilder != null)
                this.editor.SetContextBuilder(contextBuilder);
            this.WindowTitle = title;
            this.EditorType = editorType;
            this.DefaultWindowSize = defaultSize.GetValueOrDefault();

            this.Closing += this.OnDialogClosing;

            this.editor.ContextCreated += editor_ContextCreated;
            this.editor.ContextCreated += HandleContextCreateOneTime;
        }

        /// <summary>
        /// Setting the id replaces the editor's context builder with a remote one for that id,
        /// every time it is set.
        /// </summary>
        public string ContextID
        {
            get { return this.contexId; }
            set
            {
                this.contexId = value;
                this.editor.SetContextBuilder(new RemoteContextBuilder(this.contexId, false));
            }
        }


        internal PropertyEditorType EditorType
        {
            get { return this.editorType; }
            // The editor's type is kept in step with this field whenever the editor exists.
            set
            {
                this.editorType = value;
                if (this.editor != null)
                    this.editor.EditorType = this.editorType;
            }
        }


		/// <summary>
		/// Write-only; hides the base member and passes the value to the grid.
		/// </summary>
		public new bool IsReadOnly
		{
			set
			{
                if(this.editor!=null)
				    this.editor.IsReadOnly = value;
			}
		}

        public string WindowId
        {
            // A null key gives just "_EditEntityDialog".
            get { return (this.persistWindowSizeKey ?? string.Empty) + "_EditEntityDialog"; }
        }

        /// <summary>
        /// Keys already handled by the base are left alone; Escape closes the window, and every
        /// other unhandled key-up is also marked handled so it goes no further.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Handled)
                return;

            if (e.Key == Key.Escape)
            {
                this.Close();
            }

            e.Handled = true;
        }


        /// <summary>
        /// Sets/gets if the search field should be shown.
        /// </summary>
        public UseSearchMode UseSearch
        {
            get { return this.useSearch; }
            set
            {
                this.useSearch = value;
                RefreshEditor();
            }
        }

        UseSearchMode useSearch = UseSearchMode.Auto;
        int countProperties;
        string contexId;

        void RefreshEditor()
        {
            if(this.editor == null )
                return;
            // Yes always shows search, No never does, and Auto shows it only above 12 properties:
            // a context with 13 property nodes gets a search field, one with 12 does not.
            this.editor.UseSearch = this.UseSearch == UseSearchMode.Yes || (this.UseSearch != UseSearchMode.No && this.countProperties > 12);
        }

        // Sets the focus, one time, to the property grid
        private void HandleContextCreateOneTime(object sender, ContextCreatedEventArgs args)
        {
            // Removing itself first means only the first created context moves focus to the grid.
            this.editor.ContextCreated -= HandleContextCreateOneTime;
            this.editor.Focus();
        }

        /// <summary>
        /// listens for context providers getting set
        /// </summary>
        private void editor_ContextCreated(object sender, ContextCreatedEventArgs args)
        {
            // A filtered context is skipped, so the count and search setting from the last
            // unfiltered context stay in place.
            if (args.Context is FilteredContextProvider)
                return;

            IContextProvider context = args.Context;

            // Update the counts
            this.countProperties = 0;

            // Breadth-first walk over the node tree, where each entry holds the path of category
            // names leading to a node. Property nodes are counted, and category nodes have their
            // children fetched by the path ending with their own name; for example root category
            // "General" queues its children with path ["General"].
            Queue<Tuple<string[], ContextNode>> nodes = new Queue<Tuple<string[], ContextNode>>();
            foreach( ContextNode n in context.GetRootNodes() ?? new ContextNode[0])
            {
                nodes.Enqueue(new Tuple<string[],ContextNode>(new string[] { }, n));
            }

            while (nodes.Count() > 0)
            {
                Tuple<string[], ContextNode> next = nodes.Dequeue();
                string[] context_path = (next.Item1 ?? new string[0]).Concat(new string[] { next.Item2.Name }).ToArray();
                if (next.Item2 is ContextPropertyNode)
                {
                    this.countProperties++;
                }
                else if (next.Item2 is ContextCategoryNode)
                {
                    foreach (ContextNode n in context.GetChildrenNodes(context_path) ?? new ContextNode[0])
                        nodes.Enqueue(new Tuple<string[], ContextNode>(context_path, n));
                }
            }

            RefreshEditor();
        }

        private void OnDialogClosing(object sender, CancelEventArgs e)
        {
            // Both false and null results count as cancel, so closing with Escape, which calls
            // Close without a result, also sends EditCompleteType.Cancel to the context.
            if (this.DialogResult != true)
            {
                // User clicked cancel
                if (this.editor.Context != null)
                    this.editor.Context.EditComplete(EditCompleteType.Cancel);
            }
        }
	}
}
