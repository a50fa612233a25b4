/*
 * Wraps a DataDescription as a tree node model for the mapping designer: the constructor derives a
 * display label and a braced type name, and bindable flags track link state for the view. SetView
 * stores the element the node is shown in and reports the node to an IMappingView looked up from
 * that element. ProcessTemplate may then supply a "LinkTarget" template part, which LinkTarget
 * prefers over the stored view. The type parameter is the child tree model passed to the base
 * class, so leaf and branch nodes share this code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Common.Mapping.Models
{
	public abstract class DataDefinitionNodeModelBase<TModel>
		: SilverNodeModelBase<TModel>, ISilverUINodeModel, ISilverNodeModelWithProcessOfTemplate, IDataDefinitionNode, ISilverLinkableNode
		where TModel : ISilverTreeModel
	{
	    private UIElement view;
		private UIElement linkTarget;

		/// <summary>
		/// The data this model is for.
		/// </summary>
        public DataDescription Data { get; private set; }

		/// <summary>
		/// The name representation for this data.
		/// </summary>
		public string DataName { get; private set; }

		/// <summary>
		/// The data path.
		/// </summary>
		public string DataPath { get; private set; }

		#region Properties

		/// <summary>
		/// Ctor.
		/// </summary>
		/// <param name="model">The model for this object.</param>
		/// <param name="data">The data represented.</param>
		/// <param name="dataPath">The data path for this data.</param>
		public DataDefinitionNodeModelBase(TModel model, DataDescription data, string dataPath)
			: base(model)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			this.Data = data;
			this.DataPath = dataPath;
			// GetDataName trims a type name at its first comma and keeps what follows the last
			// dot, so "Sys.String, Lib" becomes "String", then "{String}" here, or "{String[]}"
			// for a list; a blank name stays unbraced.
			this.DataName = DataDefinitionNodeModel.GetDataName(this.Data);
			if (!string.IsNullOrWhiteSpace(this.DataName))
				this.DataName = string.Format("{{{0}}}", this.DataName);
			
			// A null, empty or whitespace DisplayName falls back to Name.
			this.Label = string.IsNullOrWhiteSpace(this.Data.DisplayName) ? this.Data.Name : this.Data.DisplayName;
		}

		/// <summary>
		/// Sets the UIElement view that this node is displayed as.
		/// </summary>
		/// <param name="element">The UIElement used to display this node.</param>
		public void SetView(UIElement element)
		{
			this.view = element;

			// The lookup reads the field set just above; when it finds nothing, no notification is
			// sent.
			var provider = NorbeTix.UI.Extenders.GetProvidedStuff<IMappingView>(view);
			if (provider != null)
			{
				provider.DataNodeAdded(this);
			}
		}

		#endregion

        #region Bindable

        public string Information
        {
            get
            {
                return string.Format("({0})", DataDefinitionNodeModel.GetDataName(this.Data));
            }
        }

        private bool isLinked = false;
        public bool IsLinked
        {
            // The temporary flag forces true without touching the stored isLinked, so clearing it
            // restores the earlier value.
            get { return isTemporaryLinked ? true : isLinked; }
            // The assignment inside the comparison stores the new value and compares it with the
            // old one, so the change event fires only on an actual change.
            set { if (isLinked != (isLinked = value)) OnPropertyChanged("IsLinked"); }
        }

        private bool isTarget = false;
        public bool IsTarget
        {
            get { return isTarget; }
            set { if (isTarget != (isTarget = value)) OnPropertyChanged("IsTarget"); }
        }

        private bool isTemporaryLinked = false;
        public bool IsTemporaryLinked
        {
            // This property is write-only and raises "IsLinked", because its effect is seen only
            // through IsLinked's getter.
            set { if (isTemporaryLinked != (isTemporaryLinked = value)) OnPropertyChanged("IsLinked"); }
        }

        private bool hasLinkedChildren = false;
        public bool HasLinkedChildren
        {
            get { return hasLinkedChildren; }
            set { if (hasLinkedChildren != (hasLinkedChildren = value)) OnPropertyChanged("HasLinkedChildren"); }
        }

        #endregion
        
		#region ISilverNodeModelWithProcessOfTemplate

		/// <summary>
		/// This returns the view until a template supplies the part, and null if neither is set.
		/// </summary>
		public UIElement LinkTarget { get { return this.linkTarget ?? this.view; } }

		public string[] TemplateChildren { get { return new[] { "LinkTarget" }; } }

		public void ProcessTemplate(IDictionary<string, DependencyObject> templateChildren)
		{
			// A missing key or a value that is not a UIElement resets linkTarget to null, so
			// LinkTarget falls back to the view.
			this.linkTarget = templateChildren.ContainsKey("LinkTarget") ? templateChildren["LinkTarget"] as UIElement : null;
		}

		#endregion
	}
}
