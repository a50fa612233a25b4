/*
 * A text block standing for one kind of form-level validation issue, picked by IssueType. Its
 * displayed text is rebuilt from IssueType both when the template is applied and whenever
 * IssueType changes, so the label keeps naming the current type.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
	public class SilverFormValidationIssues : SilverTextBlock
	{
		private ValidationIssueType _issueType;

		[WritableValue]
		public ValidationIssueType IssueType
		{
			get { return _issueType; }
			set
			{
				_issueType = value;
				// The raised change reaches OnPropertyChanged below, which rewrites Text.
				OnPropertyChanged("IssueType");
			}
		}

		[PropertyHidden()]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		/// <summary>
		/// CssClass is kept in this field instead of the base value, and each set raises a change.
		/// </summary>
		private string cssClass;

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public override string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			Text = string.Format("Form Validation Contorl [{0}]", IssueType);
		}

		protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);
			if (e.PropertyName == "IssueType")
			{
				Text = string.Format("Form Validation Contorl [{0}]", IssueType);
			}
		}
	}

}
