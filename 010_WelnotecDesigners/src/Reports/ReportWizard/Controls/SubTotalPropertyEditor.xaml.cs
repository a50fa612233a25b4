/*
 * Lists a report's sub-totals and lets the user add, edit, delete and reorder them through the
 * context provider service. Initialize stores the context id and builds a
 * PropertyEditorContextWrapper off the UI thread, then binds the list's labels back on the UI
 * thread. Each change is sent to the provider by the list's selected index, and afterwards the
 * wrapper is rebuilt so the list follows the provider's new order. Add, edit and delete also raise
 * CRUD_SubTotalField; moves do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;

namespace Welnotec.Designers.Reports.ReportWizard.Controls {
    public partial class SubTotalPropertyEditor : UserControl {

        /// <summary>
        /// Null until the background build succeeds; the Add button and every edit action read the
        /// provider and property path from it.
        /// </summary>
        protected PropertyEditorContextWrapper context;
        /// <summary>
        /// Raised after a delete and whenever an add or edit window completes, but not after a
        /// move.
        /// </summary>
        public event EventHandler CRUD_SubTotalField;

        /// <summary>
        /// Shared by all instances; registers each editor's context id and returns the handle
        /// passed to RemoteContextProvider.
        /// </summary>
        static readonly ContextProviderServiceClient providerService = new ContextProviderServiceClient();

        public String ContextId { get; set; }
        /// <summary>
        /// Path of the sub-total list property; it matches the "Results" child lookup and the
        /// "SubTotals" name used when building the wrapper.
        /// </summary>
        string[] path = { "Results", "SubTotals" };

        public SubTotalPropertyEditor() {
            InitializeComponent();
            List.SelectionChanged += list_SelectionChanged;
            // context is still null here, so this call returns without binding; the list fills
            // once Initialize completes.
            RefreshList();
        }

        private void InvokeOnCRUD_SubTotalField( object sender, EventArgs e ) {
            if (CRUD_SubTotalField != null)
                CRUD_SubTotalField( sender, e );
        }

        private void list_SelectionChanged( object sender, SelectionChangedEventArgs e ) {
            if (List == null)
                return;
            // Everything starts disabled so that clearing the selection (index -1) leaves no
            // action enabled. With 3 items and index 2: Move Up on, Move Down off, Edit and Delete
            // on.
            this.MoveUpButton.IsEnabled = this.MoveDownButton.IsEnabled = this.EditButton.IsEnabled = this.DeleteButton.IsEnabled = false;
            if (List.SelectedIndex >= 0) {
                this.MoveUpButton.IsEnabled = List.SelectedIndex != 0;
                this.MoveDownButton.IsEnabled = List.SelectedIndex != List.Items.Count - 1;
                this.EditButton.IsEnabled = this.DeleteButton.IsEnabled = true;
            }
        }

        public void Initialize( string contextId ) {
            this.ContextId = contextId;
            // Must be called before the buttons do anything; until the build finishes the wrapper
            // is null.
            BuildingPropertyEditorContextWrapper();
        }

        private void BuildingPropertyEditorContextWrapper() {

            // The remote calls below must not block the UI thread, so a call made on the UI thread
            // restarts this method on a worker thread and returns at once.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread) {
                DecisionsFramework.SL.SilverDispatcher.StartThread( BuildingPropertyEditorContextWrapper );
                return;
            }
            try {
                IContextProvider contextProvider = new RemoteContextProvider( providerService.RegisterEditor( SilverServices.Context, ContextId ), false );
                ContextNode[] nodes = contextProvider.GetRootNodes();
                // The root nodes are fetched but only the children of "Results" are kept, and the
                // sub-total property is looked up among them by name.
                nodes = contextProvider.GetChildrenNodes( new string[] { @"Results" } );

                ContextPropertyNode contextPropertyNode = nodes.OfType<ContextPropertyNode>().FirstOrDefault( item => item.Name == "SubTotals" );
                // When no "SubTotals" node exists, the previous wrapper and list stay as they
                // were.
                if (contextPropertyNode != null) {
                    // The wrapper and the list are touched only on the UI thread, through Send.
                    DecisionsFramework.SL.SilverDispatcher.Send( () => {
                        PropertyNodeInformation propertyNodeInformation = new PropertyNodeInformation( path, contextPropertyNode );
                        this.context = new PropertyEditorContextWrapper( contextProvider, propertyNodeInformation );
                        RefreshList();
                    } );
                }

            } catch (Exception e) {
                // Failures from registration or node lookup surface as an error popup rather than
                // propagating.
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption( e );
            }
        }

        private void UpdateContextWrapper() {
            // Skips rebuilding when Initialize was never called with an id.
            if (String.IsNullOrEmpty( ContextId ))
                return;
            BuildingPropertyEditorContextWrapper();
        }


        private void AddButton_Click( object sender, RoutedEventArgs e ) {
            if (context == null) return;

            PopupAddContext();
        }
        private void PopupAddContext() {

            try {
                ContextEditor ctxEditor = new ContextEditor();
                // The null third argument marks a builder for a new item at the property path, as
                // opposed to the indexed SubContextBuilder used for editing.
                ctxEditor.SetContextBuilder( new ItemContextBuilder( context.ContextProvider, context.PropertyPath, null ) );
                ctxEditor.EditComplete += new EventHandler( contextEditorComplete );
                ctxEditor.ShowInWindow();
            } catch (Exception e) {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption( e );
            }
        }

        private void OnEditClick( object sender, RoutedEventArgs e ) {
            if (List == null || List.SelectedIndex == -1)
                return;
            try {
                ContextEditor ctxEditor = new ContextEditor();
                // The list's selected index picks which provider value the editor opens, so list
                // order must match provider order.
                ctxEditor.SetContextBuilder( new SubContextBuilder( this.context.ContextProvider, this.context.PropertyPath, this.List.SelectedIndex ) );
                ctxEditor.EditComplete += new EventHandler( contextEditorComplete );
                ctxEditor.ShowInWindow();
            } catch (Exception exe) {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption( exe );
            }
        }

        private void OnDeleteClick( object sender, RoutedEventArgs e ) {
            if (List == null || List.SelectedIndex == -1)
                return;

            try {
                // After removing, the wrapper is rebuilt from the provider so labels and indices
                // line up again before listeners are notified.
                this.context.ContextProvider.RemoveValue( this.context.PropertyPath, this.List.SelectedIndex );
                BuildingPropertyEditorContextWrapper();
                InvokeOnCRUD_SubTotalField( sender, e );
            } catch (Exception exe) {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption( exe );
            }
        }

        private void OnMoveUpClick( object sender, RoutedEventArgs e ) {
            // The first item can't move up; the button state set in list_SelectionChanged mirrors
            // this.
            if (List == null || List.SelectedIndex == 0)
                return;
            try {
                this.context.ContextProvider.MoveValueUp( this.context.PropertyPath, this.List.SelectedIndex );
                BuildingPropertyEditorContextWrapper();
            } catch (Exception exe) {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption( exe );
            }
        }

        private void OnMoveDownClick( object sender, RoutedEventArgs e ) {
            // The last item can't move down.
            if (List == null || List.SelectedIndex == List.Items.Count - 1)
                return;
            try {
                this.context.ContextProvider.MoveValueDown( this.context.PropertyPath, this.List.SelectedIndex );
                BuildingPropertyEditorContextWrapper();
            } catch (Exception exe) {
                NorbeTix.UI.Controls.SilverErrorPopup.ShowExeption( exe );
            }
        }

        /// <summary>
        /// Raises the event first, then reloads the wrapper and list from the provider.
        /// </summary>
        private void contextEditorComplete( object sender, EventArgs e ) {
            InvokeOnCRUD_SubTotalField( sender, e );
            UpdateContextWrapper();
        }


        private void RefreshList() {
            if (context == null) return;
            if (List == null) return;
            // Only list-typed property nodes carry labels; any other node leaves the current
            // ItemsSource unchanged.
            if (context.EditorContext.PropertyNode is ContextListPropertyNode) {
                ContextListPropertyNode cpn = context.EditorContext.PropertyNode as ContextListPropertyNode;
                this.List.ItemsSource = cpn.ItemLabels;
            }
        }
    }
}
