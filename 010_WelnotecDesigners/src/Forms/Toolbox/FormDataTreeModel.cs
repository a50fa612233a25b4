/*
 * Loads one level of a form data element's children on a background thread. The level starts with
 * nodes for the element itself, from DataElementNodeHelper. It then adds the element's
 * sub-descriptions, read locally through DataUtilities, each wrapped in a FormDataNodeModel with
 * an extended dot path and the same surface and filter. Unlike FlowDataTreeModel it makes no
 * service call and does no sorting. Initialize must run before Nodes returns anything; it raises
 * Initialized, or logs and raises InitializeError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;

using NorbeTix.UI;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Logging;

using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class FormDataTreeModel : ISilverTreeAsyncModel
    {
        #region Member Vars
        private DataDescription data;
        private string dataPath;
        private SilverFormSurfaceBase surface;
        private Func<ISilverNodeModel, bool> filter;
        #endregion

        #region Constructor
        public FormDataTreeModel(SilverFormSurfaceBase surface, string dataPath, DataDescription data, Func<ISilverNodeModel, bool> filter)
        {
            // Surface and data are required; dataPath and filter may be null.
            if (surface == null) throw new ArgumentNullException("surface");
            this.surface = surface;

            if (data == null) throw new ArgumentNullException("data");
            this.data = data;

            this.dataPath = dataPath;
            this.filter = filter;
        }
        #endregion


        #region ISilverTreeAsyncModel
        private ISilverNodeModel[] nodes = null;
        private bool isInitialized = false;

        public void Initialize()
        {
            // A call on the UI thread restarts itself on a new thread, so the events are raised
            // off the UI thread.
            if (SilverDispatcher.IsOnUIThread) { SilverDispatcher.StartThread(this.Initialize); return; }

            try
            {
                List<ISilverNodeModel> root = new List<ISilverNodeModel>();

                // This retrieves the root node for nodes contained in the tree
                root.AddRange(DataElementNodeHelper.CreateNodes(this.surface, this.dataPath, this.data) ?? new ISilverNodeModel[0]);
                                
                // The sub data is retried recursively as the tree nodes are expanded
                DataDescription[] subData = DataUtilities.GetDataDescriptions(this.data, DataDescriptionType.Output | DataDescriptionType.Immediate);              
                subData = (subData ?? new DataDescription[0]).ToArray();


                foreach (DataDescription d in (subData ?? new DataDescription[0]))
                {
                    // Child path example: "Customer" and "Address" give "Customer.Address"; a null
                    // or blank path gives "Address".
                    string subDataPath = (dataPath ?? string.Empty).Trim();
                    if (subDataPath.Length > 0) subDataPath += ".";
                    subDataPath += d.Name;                    

                    root.Add(new FormDataNodeModel(this.surface, subDataPath, d, this.filter));                   
                }

                // FormDataNodeModel sets ParentNode in its constructor, so children get the right
                // parent before any Initialize call.
                this.nodes = root.SetParentNode(this.ParentNode).Filter(this.filter);
                this.isInitialized = true;

                if (Initialized != null) Initialized(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // On failure nodes stays null and IsInitialized stays false, so Nodes returns an
                // empty array.
                ex.LogFatal();
                if (this.InitializeError != null) this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
            }
        }


        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;


        public bool IsInitialized { get { return this.isInitialized; } }

        public ISilverNodeModel[] Nodes
        {
            get
            {
                return this.nodes ?? new ISilverNodeModel[0];
            }
        }

        public ISilverNodeModel ParentNode { get; set; }
        #endregion
    }
}
