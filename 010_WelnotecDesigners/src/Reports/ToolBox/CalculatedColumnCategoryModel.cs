/*
 * Supplies the child nodes of the calculated column category as an asynchronous tree model.
 * Initialize runs InitAsync on a worker thread, which calls Refresh and then, on the UI thread,
 * sets the initialized flag and raises Initialized; an exception raises InitializeError instead.
 * Refresh clears the current nodes, raising NodeRemoved for each, then refills the list from an
 * IToolboxLoader if one was given, or else from the reporting service for a report context id,
 * raising NodeAdded per node.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using Welnotec.Designers.Reports.Controls;

#endregion

namespace Welnotec.Designers.Reports.ToolBox
{
	public class CalculatedColumnCategoryModel : ISilverTreeAsyncModel, IRefreshable
	{

		#region Constructor

        /// <summary>
        /// With this constructor nodes come from the reporting service for the given context id,
        /// since no loader is set.
        /// </summary>
        public CalculatedColumnCategoryModel( String reportContextId ) {
			this.reportContextId = reportContextId;
		}

		/// <summary>
		/// With this constructor the loader branch is taken; if the loader passed is null, the
		/// context id is also null and Refresh adds no nodes.
		/// </summary>
		public CalculatedColumnCategoryModel( IToolboxLoader toolbarLoader ) {
		    this.toolbarLoader = toolbarLoader;
		}

		#endregion

		readonly object initLock = new object();
		private bool initialized;


		#region Init

		public ISilverNodeModel[] Nodes {
			get { return this.nodes.ToArray(); }
		}

		readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
	    private IToolboxLoader toolbarLoader;
	    private String reportContextId;

	    public void Initialize()
		{
            SilverDispatcher.StartThread( InitAsync );
		}

		void InitAsync() {
			// Returns at once if an earlier run has already finished and set the flag on the UI
			// thread.
			if (this.initialized) {
				return;
			}

			try {
				this.Refresh();
			    // The flag and the Initialized event are set on the UI thread, only after every
			    // node has been added.
			    SilverDispatcher.Send(() =>
			                              {
			                                  this.initialized = true;
			                                  this.InvokeInitialized(EventArgs.Empty);
			                              });
			}
			catch (Exception ex) {
				this.InvokeInitializeError(new SilverTreeAsyncModelErrorArgs(ex));
			}
		}

		#endregion

		#region Refresh

		readonly Object refreshLock = new Object();

		public void Refresh() {
		    RefreshCalcColumnsTypes();
		}

        private void RefreshCalcColumnsTypes() {
            // The nodes are copied first because removing items from a List while enumerating it
            // throws an exception.
            List<ISilverNodeModel> removalList = new List<ISilverNodeModel>();
            foreach (var node in nodes) {
                ISilverNodeModel model = node;
                removalList.Add(model);
            }

            foreach (var model in removalList) {
                // The index is read before removal; since the first remaining node is removed each
                // time, every NodeRemoved event reports index 0.
                this.InvokeNodeRemoved(new SilverTreeModelEventArgs(model, this.nodes.IndexOf(model)));
                this.nodes.Remove(model);
            }

            if (toolbarLoader != null) {
                // The typed foreach casts each item, so every item from the loader must be a
                // CalcColumnToolboxNode; NodeAdded reports the index just appended.
                foreach (CalcColumnToolboxNode node in toolbarLoader.GetCalculatedColumns()) {
                    this.nodes.Add(node);
                    this.InvokeNodeAdded(new SilverTreeModelEventArgs(node, this.nodes.Count - 1));
                }
            }
            else
               if (reportContextId != null)
            {
                // A synchronous service call: it runs on the worker thread when reached through
                // Initialize, but on the caller's thread when Refresh is called directly.
                ReportElementInfo[] calcColumnTypesTypes = SilverServices.ReportingService.GetCalculatedColumnTypes( SilverServices.Context, reportContextId );
                foreach (ReportElementInfo calcColumo in calcColumnTypesTypes)
                {
                    // Each element's Name is used as both node data and label, with no
                    // description.
                    var node = new CalcColumnToolboxNode(calcColumo.Name, calcColumo.Name, null);
                    this.nodes.Add(node);
                    this.InvokeNodeAdded(new SilverTreeModelEventArgs(node, this.nodes.Count - 1));
                }
            }
        }

		#endregion

		#region ISilverTreeAsyncModel Members

		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized
		{
			get { return this.initialized; }
		}

		public event SilverTreeModelEventHandler NodeAdded;
		public event SilverTreeModelEventHandler NodeRemoved;

		void InvokeNodeAdded(SilverTreeModelEventArgs args)
		{
			SilverTreeModelEventHandler handler = this.NodeAdded;
			if (handler != null) handler(this, args);
		}

		void InvokeNodeRemoved(SilverTreeModelEventArgs args)
		{
			SilverTreeModelEventHandler handler = this.NodeRemoved;
			if (handler != null) handler(this, args);
		}

		void InvokeInitialized(EventArgs e)
		{
			EventHandler handler = this.Initialized;
			if (handler != null) handler(this, e);
		}

		void InvokeInitializeError(SilverTreeAsyncModelErrorArgs e)
		{
			EventHandler<SilverTreeAsyncModelErrorArgs> handler = this.InitializeError;
			if (handler != null) handler(this, e);
		}

		#endregion
	}
}
