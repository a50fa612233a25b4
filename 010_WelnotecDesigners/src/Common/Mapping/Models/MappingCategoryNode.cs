using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Common.Mapping.Editors;
using Welnotec.Designers.Common.Mappings.Editors;

namespace Welnotec.Designers.Common.Mapping.Models
{
	/// <summary>
	/// A mapping field of the mapping tree: a category of the mapping context that holds a mapping
	/// type property (edited by MappingTypeSelector) and, for types that select a value, a data path
	/// property (edited by DataDescriptionPathEditor). The field is linked while its data path is
	/// set; the mapping view draws the arrow from the data node of that path to this node.
	/// </summary>
	public sealed class MappingCategoryNode : SilverNodeModelBase<CategoryTree>, IServerNode, ISilverLevelAwareNode, ISilverLinkableNode,
		ISilverUINodeModel, ISilverNodeModelWithProcessOfTemplate, IDisposable
	{
		private const string SelectValueMappingType = "Select Value";

		private IContextProvider provider;
		private readonly string[] path;
		private UIElement view;
		private UIElement linkTarget;
		private IMappingView mappingView;

		public MappingCategoryNode(ISilverNodeModel parent, IContextProvider provider, string[] path, string name, int index, bool isOutputTree)
			: base(new CategoryTree(isOutputTree))
		{
			this.ParentNode = parent;
			this.provider = provider;
			this.path = path;
			this.Model.Initialize(this, provider, path);

			this.ServerName = name;
			this.ServerIndex = index;
			this.Label = name;
		}

		/// <summary>
		/// A category is a mapping field when one of its properties is edited by the mapping type selector.
		/// </summary>
		public static bool IsMappingCategory(IContextProvider provider, string[] path)
		{
			return provider != null && FindProperty(provider, path, typeof(MappingTypeSelector)) != null;
		}

		private static ContextPropertyNode FindProperty(IContextProvider provider, string[] path, Type editorType)
		{
			ContextNode[] children = provider.GetChildrenNodes(path);
			if (children == null)
				return null;
			return children.OfType<ContextPropertyNode>().FirstOrDefault(n => n.EditorClassName != null && n.EditorClassName.StartsWith(editorType.FullName, StringComparison.Ordinal));
		}

		private string[] GetPropertyPath(Type editorType)
		{
			ContextPropertyNode node = (this.provider == null) ? null : FindProperty(this.provider, this.path, editorType);
			return (node == null) ? null : this.path.Concat(new[] { node.Name }).ToArray();
		}

		public override string StyleThemeKey
		{
			get { return "Mapping_MappingCategoryNode"; }
		}

		public string ServerName { get; private set; }

		public int ServerIndex { get; private set; }

		#region Mapping values

		/// <summary>
		/// The mapping types the context offers for this field (the selector's "values").
		/// </summary>
		public string[] MappingTypes
		{
			get
			{
				string[] typePath = this.GetPropertyPath(typeof(MappingTypeSelector));
				return (typePath == null) ? null : this.provider.GetEditorConfigurationValue<string[]>(typePath, "values");
			}
		}

		public string MappingType
		{
			get
			{
				string[] typePath = this.GetPropertyPath(typeof(MappingTypeSelector));
				return (typePath == null) ? null : this.provider.GetValue(typePath) as string;
			}
		}

		/// <summary>
		/// The path of the data this field takes its value from; null when the mapping type selects no value.
		/// </summary>
		public string DataPath
		{
			get
			{
				string[] dataPath = this.GetPropertyPath(typeof(DataDescriptionPathEditor));
				return (dataPath == null) ? null : this.provider.GetValue(dataPath) as string;
			}
		}

		public bool IsValid
		{
			get
			{
				if (this.provider == null)
					return true;
				ValidationIssue[] issues = this.provider.GetInvalidReasons(this.path);
				return issues == null || issues.Length == 0;
			}
		}

		/// <summary>
		/// Links this field to the given data: a field whose type selects no value is switched to
		/// "Select Value" first, so the data path property exists.
		/// </summary>
		public void SetDataPath(string dataPath, DataDescription data)
		{
			if (this.GetPropertyPath(typeof(DataDescriptionPathEditor)) == null)
			{
				string[] types = this.MappingTypes ?? new string[0];
				string selectType = types.FirstOrDefault(t => t == SelectValueMappingType) ?? types.FirstOrDefault(t => t != null && t.StartsWith(SelectValueMappingType));
				if (selectType != null)
					this.provider.SetValue(this.GetPropertyPath(typeof(MappingTypeSelector)), selectType);
			}

			string[] pathProperty = this.GetPropertyPath(typeof(DataDescriptionPathEditor));
			if (pathProperty == null)
				return;

			this.provider.SetValue(pathProperty, dataPath);
			this.NotifyChanged(false);
		}

		public void SetMappingType(string mappingType)
		{
			string[] typePath = this.GetPropertyPath(typeof(MappingTypeSelector));
			if (typePath == null)
				return;

			this.provider.SetValue(typePath, mappingType);
			this.NotifyChanged(false);
		}

		/// <summary>
		/// Removes the link: the data path is cleared.
		/// </summary>
		public void ResetMapping()
		{
			string[] pathProperty = this.GetPropertyPath(typeof(DataDescriptionPathEditor));
			if (pathProperty != null)
				this.provider.SetValue(pathProperty, null);
			this.NotifyChanged(false);
		}

		/// <summary>
		/// Tells the mapping view the field's current link and raises the bound flags.
		/// </summary>
		private void NotifyChanged(bool initialLoad)
		{
			this.OnPropertyChanged("IsLinked");
			this.OnPropertyChanged("Information");
			if (this.mappingView != null)
				this.mappingView.CategoryNodeChanged(this, this.GetPropertyPath(typeof(DataDescriptionPathEditor)) != null, this.DataPath, initialLoad);
		}

		#endregion

		public void ProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			this.Model.OnProviderNodeChanged(sender, args);

			// A change of one of this field's own properties (type or path) changes its link.
			if (args.Path != null && args.Path.Length == this.path.Length + 1 && this.path.SequenceEqual(args.Path.Take(this.path.Length)))
				this.NotifyChanged(false);
		}

		public int Level
		{
			get
			{
				for (ISilverNodeModel parent = this.ParentNode; parent != null; parent = parent.ParentNode)
				{
					if (parent is ISilverLevelAwareNode)
						return ((ISilverLevelAwareNode)parent).Level + 1;
				}
				return 0;
			}
		}

		public bool IsLevelOdd
		{
			get { return this.Level % 2 == 1; }
		}

		public bool IsLevelEven
		{
			get { return this.Level % 2 == 0; }
		}

		#region ISilverLinkableNode Members

		private bool isTemporaryLinked;

		public bool IsLinked
		{
			get { return this.isTemporaryLinked || !string.IsNullOrEmpty(this.DataPath); }
			set { }
		}

		private bool isTarget;
		public bool IsTarget
		{
			get { return this.isTarget; }
			set { if (this.isTarget != (this.isTarget = value)) this.OnPropertyChanged("IsTarget"); }
		}

		private bool hasLinkedChildren;
		public bool HasLinkedChildren
		{
			get { return this.hasLinkedChildren; }
			set { if (this.hasLinkedChildren != (this.hasLinkedChildren = value)) this.OnPropertyChanged("HasLinkedChildren"); }
		}

		public bool IsTemporaryLinked
		{
			set { if (this.isTemporaryLinked != (this.isTemporaryLinked = value)) this.OnPropertyChanged("IsLinked"); }
		}

		public string Information
		{
			get { return this.MappingType; }
		}

		public UIElement LinkTarget
		{
			get { return this.linkTarget ?? this.view; }
		}

		#endregion

		#region View

		/// <summary>
		/// The node registers with the mapping view found on its element and reports its first link.
		/// </summary>
		public void SetView(UIElement element)
		{
			this.view = element;
			this.mappingView = (element == null) ? null : NorbeTix.UI.Extenders.GetProvidedStuff<IMappingView>(element);
			if (this.mappingView == null)
				return;

			this.mappingView.RegisterCategoryNode(this);
			this.NotifyChanged(true);
		}

		public string[] TemplateChildren { get { return new[] { "LinkTarget" }; } }

		public void ProcessTemplate(IDictionary<string, DependencyObject> templateChildren)
		{
			this.linkTarget = templateChildren.ContainsKey("LinkTarget") ? templateChildren["LinkTarget"] as UIElement : null;
		}

		#endregion

		public void Dispose()
		{
			this.Model.Dispose();
			this.provider = null;
			this.mappingView = null;
			this.view = null;
			this.linkTarget = null;
		}
	}
}
