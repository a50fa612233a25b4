/*
 * Tree node for a report toolbox category that holds a ToolboxCategoryModel and passes every call
 * on to it. The two refresh methods run the model's work through the reporting thread pool and
 * show any error in a popup. The other methods call the model directly on the caller's thread.
 */
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.ToolBox
{
	public class ReportCategoryRootNode : SilverNodeModelBase<ToolboxCategoryModel>
	{
		#region Constructors

		/// <summary>
		/// Passes a null category type to the other constructor; expandDataSources defaults to
		/// false and reaches the model unchanged.
		/// </summary>
		public ReportCategoryRootNode(IToolboxLoader toolboxLoader, bool expandDataSources = false)
			: this(null, toolboxLoader, expandDataSources)
		{

		}

		public ReportCategoryRootNode(ReportingCategoryType? type, IToolboxLoader toolboxLoader, bool expandDataSources = false)
			: base(new ToolboxCategoryModel(type, null, toolboxLoader, expandDataSources))
		{

		}

		#endregion



		#region Public Methods


		public void RefreshNodesAsync()
		{
			NorbeTix.UI.LocalServices.LocalServicesHelper.ReportingThreadPool.RunAsync(base.Model.RefreshRootNodes, args =>
				{
					// The callback only acts when the run set an Error, so a successful refresh
					// gives the caller no signal.
					if (args.Error != null)
						NorbeTix.UI.Controls.SilverErrorPopup.ShowErrorPopup(args.Error);
				});
		}


		/// <summary>
		/// Asynchronously refreshes the node and it's children.
		/// </summary>
		public void RefreshAsync()
		{
			NorbeTix.UI.LocalServices.LocalServicesHelper.ReportingThreadPool.RunAsync(base.Model.Refresh, args =>
				{
					if (args.Error != null)
						NorbeTix.UI.Controls.SilverErrorPopup.ShowErrorPopup(args.Error);
				});
		}

		/// <summary>
		/// Expands the top level nodes in the model for this category node.
		/// </summary>
		public void ExpandTopLevels()
		{
			this.Model.ExpandTopLevels();
		}

        /// <summary>
        /// Unlike the refresh methods, these field and source-name methods call the model
        /// synchronously.
        /// </summary>
        internal void ResetDataSources()
        {
            this.Model.ResetDataSources();
        }

        internal void FieldAdded(string dataSource, string fieldName)
        {
            this.Model.FieldAdded(dataSource, fieldName);
        }

        internal void FieldRemoved(string dataSource, string fieldName)
        {
            this.Model.FieldRemoved(dataSource, fieldName);
        }

        internal void SourceNameChanged(string oldName, string newName)
        {
            this.Model.SourceNameChanged(oldName, newName);
        }


		#endregion
	}
}
