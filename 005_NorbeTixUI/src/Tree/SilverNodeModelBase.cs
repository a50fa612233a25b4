using System;
using System.ComponentModel;
using System.Windows;

namespace NorbeTix.UI.Tree
{
	/// <summary>
	/// Base of the tree node models: a label, an image and styling, with the children given by a
	/// tree model of type T. Changes are reported through PropertyChanged, so the node views
	/// restyle themselves.
	/// </summary>
	public class SilverNodeModelBase<T> : ISilverNodeModel, INotifyPropertyChanged where T : ISilverTreeModel
	{
		private string label;
		private string imageUri;
		private Style style;
		private Style leafStyle;
		private string styleThemeKey;
		private string leafStyleThemeKey;
		private string nodeIconStyleKey;
		private bool isSelectable = true;
		private Style nodeIconStyle;
		private bool showCheckBox;

		public SilverNodeModelBase(T model)
		{
			this.Model = model;
		}

		/// <summary>
		/// The tree model that holds the children.
		/// </summary>
		public T Model { get; protected set; }

		public virtual ISilverTreeModel Children
		{
			get { return this.Model; }
		}

		public virtual ISilverNodeModel ParentNode { get; set; }

		public virtual string Label
		{
			get { return this.label; }
			protected set { this.Set(ref this.label, value, "Label"); }
		}

		public virtual string ImageURI
		{
			get { return this.imageUri; }
			set { this.Set(ref this.imageUri, value, "ImageURI"); }
		}

		public virtual bool IsSelectable
		{
			get { return this.isSelectable; }
			set { this.Set(ref this.isSelectable, value, "IsSelectable"); }
		}

		public virtual Style Style
		{
			get { return this.style; }
			set { this.Set(ref this.style, value, "Style"); }
		}

		public virtual Style LeafStyle
		{
			get { return this.leafStyle; }
			set { this.Set(ref this.leafStyle, value, "LeafStyle"); }
		}

		public virtual string StyleThemeKey
		{
			get { return this.styleThemeKey; }
			set { this.Set(ref this.styleThemeKey, value, "StyleThemeKey"); }
		}

		public virtual string LeafStyleThemeKey
		{
			get { return this.leafStyleThemeKey; }
			set { this.Set(ref this.leafStyleThemeKey, value, "LeafStyleThemeKey"); }
		}

		public virtual string NodeIconStyleKey
		{
			get { return this.nodeIconStyleKey; }
			protected set { this.Set(ref this.nodeIconStyleKey, value, "NodeIconStyleKey"); }
		}

		/// <summary>
		/// The icon's style itself, for a node whose icon is not a theme key.
		/// </summary>
		public virtual Style NodeIconStyle
		{
			get { return this.nodeIconStyle; }
			set { this.Set(ref this.nodeIconStyle, value, "NodeIconStyle"); }
		}

		/// <summary>
		/// Whether the node's view shows a check box in front of the label.
		/// </summary>
		public virtual bool ShowCheckBox
		{
			get { return this.showCheckBox; }
			set { this.Set(ref this.showCheckBox, value, "ShowCheckBox"); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private void Set<TValue>(ref TValue field, TValue value, string propertyName)
		{
			if (object.Equals(field, value))
				return;
			field = value;
			this.OnPropertyChanged(propertyName);
		}

		public override string ToString()
		{
			return this.Label;
		}
	}
}
