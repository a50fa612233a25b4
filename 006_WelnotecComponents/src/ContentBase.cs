using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
	/// <summary>
	/// Base class for all welnotec components. This class wraps a given data-enabled component, sets some properties "correctly", and tries to ensure easier development experience
	/// Example: CurrentUserComponent class contains a CurrentUserSelect control, which is a data input/output component.
	/// 	It will basically show the user select component within a content area and enable:
	/// 		- Design-time asset to specify a name for the user data (that flow diagram can reference) 
	/// 		- Design-time validation (ex. if nothing was supplied for name, provides an error)
	/// </summary>
	/// <typeparam name="T">Element component to wrap</typeparam>
	public abstract class ContentBase<T> : SilverFormComponentBase, ISilverFormDataName, ISilverFormDataValidationLink where T : FrameworkElement, new()
	{
		/// <summary>
		/// Single data name that the flow diagram uses to reference this component's value.
		/// </summary>
		[PropertyHidden]
		public virtual string DataName { get; set; }

		/// <summary>
		/// Always returns a one-element array, even when DataName is null.
		/// </summary>
		public virtual string[] GetDataNames()
		{
			return new string[] { DataName };
		}

		/// <summary>
		/// Sets theming and default size, then creates the wrapped element; T must have a
		/// parameterless constructor.
		/// </summary>
		public ContentBase(Size defaultSize)
		{
			ThemeManager.SetTemplateKey(this, "SilverBaseTemplate");
			this.Background = new SolidColorBrush(Colors.White);
			this.Padding = new Thickness(1);
			ThemeManager.SetTemplateKey(this, "SilverBaseTemplate");

			// The wrapped element must exist before any subclass constructor body runs, since
			// subclasses read TypedContent there.
			SetTypedContent(new T());

			this.RequestedWidth = defaultSize.Width;
			this.RequestedHeight = defaultSize.Height;
			this.IsTabStop = false;
			this.IsHitTestVisible = true;
		}

		protected void SetTypedContent(T content)
		{
			this.Content = content;
			// NaN width and height mean auto-size, so together with Stretch the element fills
			// whatever size the designer gives the wrapper.
			content.Width = double.NaN;
			content.Height = double.NaN;
			content.HorizontalAlignment = HorizontalAlignment.Stretch;
			content.VerticalAlignment = VerticalAlignment.Stretch;
			// In design mode the inner element ignores the mouse, so clicks select and drag the
			// component instead of operating the control.
			content.IsHitTestVisible = !this.IsInDesignMode;
		}

		protected T TypedContent
		{
			// Null if Content was replaced with something that is not a T.
			get { return this.Content as T; }
		}

		public override void Initialize()
		{
			base.Initialize();
			// Repeated here because design mode may only be known once the component is
			// initialized, after the constructor has run.
			TypedContent.IsHitTestVisible = !this.IsInDesignMode;
		}
	}
}
