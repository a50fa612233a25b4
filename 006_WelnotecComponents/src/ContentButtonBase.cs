/*
 * Adds to the wrapped-content base a button action type that raises a change notification, plus an
 * outcome path name that derived buttons can override. The constructor only forwards the default
 * size to the base.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components
{
	public abstract class ContentButtonBase<T> : ContentBase<T>, IContentButton where T : FrameworkElement, new()
	{
		/// <summary>
		/// An auto-property with no designer attributes or notification, unlike ButtonActionType.
		/// </summary>
		public virtual string OutcomePathName { get; set; }

		private ButtonActionType buttonActionType;

		[PropertyClassification(0, "ButtonActionType", new string[] { "Behavior" })]
		public ButtonActionType ButtonActionType
		{
			get { return this.buttonActionType; }
			set
			{
				this.buttonActionType = value;
				this.OnPropertyChanged("ButtonActionType");
			}
		}

		public ContentButtonBase(Size defaultSize)
			: base(defaultSize)
		{


		}
	}
}
