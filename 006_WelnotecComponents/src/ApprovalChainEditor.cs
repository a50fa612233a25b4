/*
 * Wraps an approval-chain editing control as a form component whose value is an ApprovalChain. The
 * hidden-edit-link setting is kept in a field and copied onto the inner editor at four points:
 * construction, each change notification for that name, reading saved settings from a stream, and
 * every value assignment. The value itself lives only in the inner editor. GetValue reads it from
 * there and SetValue writes it there. The CSS class properties only store a string and raise a
 * change notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Themes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Approvals;
using Welnotec.Editors.Approval;

namespace Welnotec.Components
{
	/// <summary>
	/// The base class creates the inner ApprovalEditor through its constructor, so TypedContent is
	/// set before any member here runs.
	/// </summary>
	public sealed class ApprovalChainEditor : DataContentBase<ApprovalEditor, ApprovalChain>
	{
		/// <summary>
		/// Mirrors the inner editor's flag; it is pushed to the editor rather than read back from
		/// it.
		/// </summary>
		private bool hideEditLink;

	
		/// <summary>
		/// Overridden only to attach designer attributes; storage stays in the base class. The
		/// attribute hides the property by comparing StaticInput with false.
		/// </summary>
		[PropertyHiddenByValueComparable("StaticInput", false, ComparisonType.Equal)]
		[WritableValue]
		[PropertyClassification(2, "Default Value", new string[]{ "Approval Data" })]
		public override ApprovalChain DefaultValue
		{
			get { return base.DefaultValue; }
			set { base.DefaultValue = value; }
		}

		[WritableValue]
		[PropertyClassification(-30, "Hide Edit Link", new string[]{ "Behavior" })]
		public bool HideEditLink
		{
			get { return this.hideEditLink; }
			set
			{
				// The field is assigned before the notification so that the handler below reads
				// the new value through HideEditLink.
				this.hideEditLink = value;
				OnPropertyChanged("HideEditLink");
			}
		}

		private string dropDowntextBoxCssClass;
		/// <summary>
		/// The CSS class properties here and below follow one pattern: store the chosen name and
		/// raise a notification under the property's own name. Nothing else in this class reads
		/// them.
		/// </summary>
		[WritableValue]
		[PropertyClassification(-5, "TextBox Css Class", new string[] { "View", "Css Classes", "DropDown" })]
		[SelectStringEditor("CssClassList")]

		public string DropDownTextBoxCssClass
		{
			get
			{
				return dropDowntextBoxCssClass;
			}
			set
			{
				dropDowntextBoxCssClass = value;
				OnPropertyChanged("DropDownTextBoxCssClass");
			}
		}

		private string dropDownbuttonCssClass;
		[WritableValue]
		[PropertyClassification(-5, "Button Css Class", new string[] { "View", "Css Classes", "DropDown" })]
		[SelectStringEditor("CssClassList")]

		public string DropDownButtonCssClass
		{
			get
			{
				return dropDownbuttonCssClass;
			}
			set
			{
				dropDownbuttonCssClass = value;
				OnPropertyChanged("DropDownButtonCssClass");
			}
		}

		private string dropDownListCssClass;
		[WritableValue]
		[PropertyClassification(-5, "DropDownList Css Class", new string[] { "View", "Css Classes", "DropDown" })]
		[SelectStringEditor("CssClassList")]

		public string DropDownListCssClass
		{
			get
			{
				return dropDownListCssClass;
			}
			set
			{
				dropDownListCssClass = value;
				OnPropertyChanged("DropDownListCssClass");
			}
		}

		private string approvalListCssClass;

		[WritableValue]
		[PropertyClassification(-5, "ApprovalList Css Class", new string[] { "View", "Css Classes", "ApprovalList" })]
		[SelectStringEditor("CssClassList")]

		public string ApprovalListCssClass
		{
			get
			{
				return approvalListCssClass;
			}
			set
			{
				approvalListCssClass = value;
				OnPropertyChanged("ApprovalListCssClass");
			}
		}

		private string addButtonCssClass;

		[WritableValue]
		[PropertyClassification(-5, "Add Button Css Class", new string[] { "View", "Css Classes", "AddButton" })]
		[SelectStringEditor("CssClassList")]

		public string AddButtonCssClass
		{
			get
			{
				return addButtonCssClass;
			}
			set
			{
				addButtonCssClass = value;
				OnPropertyChanged("AddButtonCssClass");
			}
		}

		private string advancedLinkCssClass;

		[WritableValue]
		[PropertyClassification(-5, "AdvancedLink Css Class", new string[] { "View", "Css Classes", "AdvancedLinkC" })]
		[SelectStringEditor("CssClassList")]

		public string AdvancedLinkCssClass
		{
			get
			{
				return advancedLinkCssClass;
			}
			set
			{
				advancedLinkCssClass = value;
				OnPropertyChanged("AdvancedLinkCssClass");
			}
		}

		public ApprovalChainEditor()
			: base(new Size(300, 200))
		{

			// At this point the field still holds its default of false, so this copies false
			// unless a derived path sets it first.
			var typedContent = TypedContent;
			if (typedContent != null)
				typedContent.HideEditLink = this.HideEditLink;

		}



		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HideEditLink")
			{
				// TypedContent is used without a null check. This relies on the base constructor
				// having installed the editor.
				TypedContent.HideEditLink = this.HideEditLink;
			}
			base.OnPropertyChanged(sender, e);
		}

		public override void Read(ReadStream stream)
		{
			// The base reads the stored properties first. The saved flag is then applied straight
			// to the editor, and only when the stream contains it.
			base.Read(stream);
			if (stream.ContainsValue("HideEditLink"))
			{
				TypedContent.HideEditLink = stream.GetValue<bool>("HideEditLink");
			}
		}

		protected override ApprovalChain GetValue()
		{
			// Whatever the user edited in the control is the component's value. No copy is kept
			// here.
			return TypedContent.ApprovalChain;
		}

		protected override void SetValue(ApprovalChain value)
		{
			// The flag is synchronised before the chain is assigned, so the editor already has the
			// current setting when it receives the new data.
			TypedContent.HideEditLink = this.HideEditLink;
			TypedContent.ApprovalChain = value;
			// Raises a notification under the name "ApprovalData", which is not the name of any
			// property declared in this class.
			this.OnPropertyChanged("ApprovalData");
		}
	}
}
