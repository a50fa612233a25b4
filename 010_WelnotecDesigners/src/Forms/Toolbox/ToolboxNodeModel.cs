/*
 * Lazily loads one level of the toolbox tree on a dedicated thread. It fetches subcategories,
 * wraps each one as a ToolboxCategoryNode with the path extended by that category, and then adds
 * the toolbox entries, each group sorted by its label. The combined list goes through
 * SetParentNode and Filter. Initialize starts at most one loading thread at a time, and success is
 * recorded on the UI thread, where Initialized is also raised. Subclasses override InitializeAsync
 * and can append to nodes after calling the base method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Tree;
using System.Threading;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Logging;

namespace Welnotec.Designers.Forms.Toolbox
{
    public class ToolboxNodeModel : ISilverTreeAsyncModel
    {
        protected string[] path;
        protected string currentFolderId;
        /// <summary>
        /// Only written inside a dispatcher callback, so it changes on the UI thread.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// This is non-null while a load is running, which stops a second Initialize call from
        /// starting another thread.
        /// </summary>
        Thread initThread;
        private string elementType;
        protected Func<ISilverNodeModel, bool> filter;
        protected ISilverNodeModel[] nodes;
        public ISilverNodeModel ParentNode {get; set;}
        public ToolboxNodeModel(string[] path, string currentFolderId, string elementType, Func<ISilverNodeModel, bool> filter = null)
        {
            this.path = path;
            this.elementType = elementType;
            this.currentFolderId = currentFolderId;
            this.initialized = false;
            this.initThread = null;
            this.nodes = null;
            this.filter = filter;
        }

        #region ISilverTreeAsyncModel Members

        public void Initialize()
        {
            if (initialized)
                return;
            // A repeat call during loading is ignored, so Initialized fires only once for the
            // running load.
            if (initThread != null)
                return;
            initThread = new Thread(InitializeAsyncWrapper);
            initThread.Start();
        }

        private ElementType ElementType
        { 
            get
            { 

                // The stored string is parsed case-insensitively on every read. An unknown name
                // throws, and inside InitializeAsync that ends up as InitializeError.
                return (ElementType)Enum.Parse(typeof(ElementType), elementType, true); 
            }
        }
        private void InitializeAsyncWrapper()
        {
            try
            {
                InitializeAsync();
                // Both flags are set only after InitializeAsync has fully built nodes, so Nodes
                // never exposes a half-built list.
                SilverDispatcher.Send(()=>
                    {
                        initialized = true;
                        initThread = null;
                        if (Initialized != null)
                            Initialized(this, EventArgs.Empty);
                    });
            }
            catch (Exception ex)
            {
                // On failure initThread is cleared, so a later Initialize call can retry; the error
                // event runs on the worker thread.
                SilverDispatcher.Send(() => initThread = null);
                if (InitializeError != null)
                    InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));

                ex.LogWarning();
            }
        }

        protected virtual void InitializeAsync()
        {
            ConfigurationStorageServiceClient c = new ConfigurationStorageServiceClient();
            List<ISilverNodeModel> list = new List<ISilverNodeModel>();
            FormEditServiceClient client = new FormEditServiceClient();
            string[] categories = client.GetToolboxCategories(SilverServices.Context, path, currentFolderId, ElementType);
            if (categories != null && categories.Length > 0)
            {
                // A null category sorts like an empty string when it is on the left of the
                // comparison.
                Array.Sort(categories, (a, b) => (a??string.Empty).CompareTo(b));

                foreach (string category in categories)
                {
                    // For path ["Basic"] and category "Inputs", the child loads path ["Basic",
                    // "Inputs"]. A null path is treated as empty.
                    list.Add(new ToolboxCategoryNode(category, (path ?? new string[0]).Concat(new string[] { category }).ToArray(), currentFolderId, elementType, filter));
                }
            }
            

           

            // Entries are added after categories, so subfolders are listed before items.
            FormToolboxInformation[] infos = client.GetToolboxInformation(SilverServices.Context, path, currentFolderId, ElementType);
            if (infos != null && infos.Length > 0)
            {
                // Every entry's Label must be non-null here, since CompareTo is called on it.
                Array.Sort<FormToolboxInformation>(infos, (a, b) => a.Label.CompareTo(b.Label));

                foreach (FormToolboxInformation info in infos)
                {
                    list.Add(new ToolboxNode(info));
                }
            }
            nodes = list.SetParentNode(this.ParentNode).Filter(filter);
            
        }

        public event EventHandler Initialized;

        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;


        public bool IsInitialized
        {
            get { return initialized; }
        }

        public ISilverNodeModel[] Nodes
        {
            // Until loading succeeds, callers get an empty array even if nodes was partly
            // assigned.
            get { return initialized ? nodes : new ISilverNodeModel[0]; }
        }

        #endregion
    }
}
