/*
 * Runs one toolbox search on the server and exposes the matches as a flat list of tree nodes.
 * Initialize does nothing once the nullable flag has a value; otherwise InitializeAsync moves
 * itself to a worker thread if needed and calls the form edit service. It then wraps each match in
 * a ToolboxNode that carries the match's path. The Initialized or InitializeError event is raised
 * back on the UI thread through SilverDispatcher.Send.
 */
using Welnotec.Designers.Flows.Executioner;
using System;
using System.Linq;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class FormToolboxSearchModel : ISilverTreeAsyncModel
    {
        string searchString;
        NorbeTix.UI.Tree.ISilverNodeModel[] nodes = null;
        /// <summary>
        /// Null means no search has succeeded yet. It is only ever set to true, so IsInitialized
        /// reads false until a search completes.
        /// </summary>
        bool? initialized = null;
        ElementType elementType;

        public FormToolboxSearchModel(string searchString, ElementType elementType)
        {
            this.searchString = searchString;
            this.elementType = elementType;
        }

        #region ISilverTreeAsyncModel Members

        public void Initialize()
        {
            if (initialized.HasValue)
                return;

            InitializeAsync();
        }

        private void InitializeAsync()
        {
            // When called on the UI thread, it restarts itself on a worker thread, so the service
            // call and node building below never run on the UI thread.
            if (SilverDispatcher.IsOnUIThread){
                SilverDispatcher.StartThread(new Action(InitializeAsync));
            } else {
                try
                {
                    FormEditServiceClient client = new FormEditServiceClient();
                    FormToolboxInformation[] infos = client.SearchToolboxInformation(SilverServices.Context, this.searchString, 50, "", elementType);
                    // A null result array counts as empty and null entries are dropped. NodePath
                    // is set so that each node's Label shows the entry's path in brackets.
                    nodes = (from info in infos ?? new FormToolboxInformation[0]
                             where info != null
                             select new ToolboxNode(info) { NodePath = info.Path }).ToArray();
                    // This is set before Initialized is raised, so handlers that read Nodes or
                    // IsInitialized see the finished results.
                    initialized = true;
                    if (this.Initialized != null)
                    {
                        SilverDispatcher.Send(() =>
                        {
                            this.Initialized(this, EventArgs.Empty);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // On failure, initialized stays null and nodes keeps its old value, so a later
                    // Initialize call runs the search again.
                    if (this.InitializeError != null)
                    {
                        SilverDispatcher.Send<Exception>((x) =>
                        {
                            this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(x));
                        },
                            ex);
                    }
                }
            }
            
        }

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized
        {
            get 
            {
                return initialized ?? false;
            }
        }

        public ISilverNodeModel[] Nodes
        {
            get 
            {
                // Before any successful search this returns an empty array instead of null.
                return nodes ?? new ISilverNodeModel[0];
            }
        }

        #endregion
    }
}
