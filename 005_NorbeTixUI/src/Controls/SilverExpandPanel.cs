using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// A templated control that lays out its Children (such as a folder's action menus) in the
	/// panel part "ChildrenHost" of its template; it grows with what is added. Children can be
	/// changed before and after the template is applied: they are moved into the panel when
	/// the template is applied and kept in step with it afterwards.
	/// </summary>
	[TemplatePart(Name = "ChildrenHost", Type = typeof(Panel))]
	public class SilverExpandPanel : Control
	{
		private readonly ObservableCollection<UIElement> children = new ObservableCollection<UIElement>();
		private Panel childrenHost;

		public SilverExpandPanel()
		{
			children.CollectionChanged += OnChildrenChanged;
			Template = CreateDefaultTemplate();
		}

		public ObservableCollection<UIElement> Children
		{
			get { return children; }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (childrenHost != null)
				childrenHost.Children.Clear();
			childrenHost = GetTemplateChild("ChildrenHost") as Panel;
			SyncChildren();
		}

		private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SyncChildren();
		}

		private void SyncChildren()
		{
			if (childrenHost == null)
				return;
			childrenHost.Children.Clear();
			foreach (UIElement child in children)
				childrenHost.Children.Add(child);
		}

		private static ControlTemplate CreateDefaultTemplate()
		{
			FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel), "ChildrenHost");
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
			border.AppendChild(panel);
			return new ControlTemplate(typeof(SilverExpandPanel)) { VisualTree = border };
		}
	}
}
