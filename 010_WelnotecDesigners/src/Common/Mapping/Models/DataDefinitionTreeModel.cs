using System;
using NorbeTix.UI.Tree;
using NorbeTix.UI;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using System.Linq;
using NorbeTix.UI.Logging;
using System.Threading;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// A tree model for DataDescriptions.
	/// </summary>
	public sealed class DataDefinitionTreeModel : ISilverTreeAsyncModel, IDisposable
	{
		#region Events

		/// <summary>
		/// Fired when this model's nodes have been initialized.
		/// </summary>
		public event EventHandler Initialized;

		/// <summary>
		/// Fired when this model has encountered an error while initializing its nodes.
		/// </summary>
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		#endregion

		private IMappingContext context;
		private string dataPath;
		private ISilverNodeModel[] nodes;
		private Thread initThread;
		private DataDescriptionType descriptionType;

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="context">The data to retrieve from.</param>
		/// <param name="dataPath">The data path to use to specific where to retrieve data source information from in the context.</param>
		/// <param name="descriptionType">The data description type to use.</param>
		public DataDefinitionTreeModel(IMappingContext context, string dataPath, DataDescriptionType descriptionType)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			this.context = context;
			this.dataPath = dataPath;
			this.descriptionType = descriptionType;
		}

		/// <summary>
		/// Gets the actual nodes within this model..
		/// </summary>
		public ISilverNodeModel[] Nodes { get { return this.nodes; } }

		/// <summary>
		/// Initialize the child nodes for this model.
		/// </summary>
		public void Initialize()
		{
			// Nodes stay null until the background load completes, so IsInitialized is false until
			// then.
			if (this.IsInitialized)
				return;

			// A load already running is not started again.
			if (this.initThread != null)
				// We are currently initializing - stop spaming attempts
				return;

			this.initThread = new Thread(this.InitializeAsync);
			this.initThread.Start();
		}

		/// <summary>
		/// Asynchronously retrieves data from the context.
		/// </summary>
		private void InitializeAsync()
		{
            try
            {
				// Runs on a background thread, so events are sent through SilverDispatcher rather
				// than raised directly.
				var descriptions = this.context.GetDataDescriptions(this.context.InitialStepId, this.dataPath, this.descriptionType);

				if (descriptions == null || descriptions.Length == 0)
				{
					this.nodes = new ISilverNodeModel[0];
				}
				else
				{
					// Children are ordered by SortIndex; the path of each is the parent path plus
					// its name, e.g. "Order" and "Id" give "Order.Id".
					this.nodes = descriptions
					.OrderBy(a => a.SortIndex)
					.Select(d =>
					{
						var path = string.IsNullOrEmpty(this.dataPath) ? d.Name : string.Format("{0}.{1}", this.dataPath, d.Name);

						// A node gets children only if it has sub-elements readable for output
						// mapping or writable for input mapping; anything else is a leaf.
						if ((this.descriptionType == DataDescriptionType.MappingOutputToSource && d.HasReadableSubElements)
												|| (this.descriptionType == DataDescriptionType.MappingInputBackToSource && d.HasWritableSubElements))
								return (ISilverNodeModel)new DataDefinitionNodeModel(d, this.context, path, this.descriptionType);
						else
								return new DataDefinitionLeafNodeModel(d, path);
					}).ToArray();
				}

				// Cleared once the load finishes; after an error it is cleared too, so Initialize can
				// start another load.
				this.initThread = null;
				if (this.Initialized != null)
				{
					SilverDispatcher.Send(() => this.Initialized(this, EventArgs.Empty));	
				}
            }
            catch (Exception ex)
            {
                ex.LogWarning();
                this.initThread = null;
                if (this.InitializeError != null)
                    SilverDispatcher.Send(() => this.InitializeError.Invoke(this, new SilverTreeAsyncModelErrorArgs(ex)));
            }
		}

		/// <summary>
		/// Gets a value indicating if this model is initialized.
		/// </summary>
		public bool IsInitialized { get { return this.nodes != null; } }

		/// <summary>
		/// Gets the data path to a node.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>A string representation of the path.</returns>
		internal static string GetDataPath(IMappingToNode node)
		{
			// Builds the path from the leaf up to the root, e.g. Id under Order under Customer
			// gives "Customer.Order.Id".
			if (node == null) return string.Empty;

			var path = string.Empty;
			while (node != null)
			{
				if (path.Length == 0)
					path = node.Data.Name;
				else
					path = node.Data.Name + "." + path;

				node = node.ParentNode;
			}
			return path;
		}

		#region Disposable

		/// <summary>
		/// Dispose of this context.
		/// </summary>
		public void Dispose()
		{
			this.context = null;
		}

		#endregion
	}
}
