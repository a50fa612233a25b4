/*
 * A text block on a form designer surface that names which form component its validation messages
 * belong to. The chosen component is kept twice: SourceControl holds its display name for the
 * dropdown and SourceComponentId holds its id for saving. Setting SourceControl raises a change
 * that refreshes the text and looks the id up by name. OnApplyTemplate goes the other way and
 * resolves the stored id back to a name, so after loading the saved id decides the selection.
 */
using System.Linq;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
	public class SilverControlValidationIssues : SilverTextBlock
	{
		private string _sourceControl = null;

		[PropertyClassification(0, "Validation Source", new[] { "Validations" })]
		[SelectStringEditor("ValidationSources", SelectStringEditorType.DropdownList, true)]
		public string SourceControl
		{
			get { return _sourceControl; }
			set
			{
				_sourceControl = value;
				// This change reaches OnPropertyChanged below, which refreshes the text and
				// rewrites SourceComponentId from the new name.
				OnPropertyChanged("SourceControl");
			}
		}

		[WritableValue]
		[PropertyHidden()]
		public string SourceComponentId { get; set; }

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
			SetText();

			// Ids are compared as strings because SourceComponentId is stored as text; with no
			// match SourceControl is cleared, and through the change handler the id is cleared
			// too.
			var controlSource = GetValidationControls().FirstOrDefault(d => d.ComponentId.ToString() == SourceComponentId);

			if (controlSource != null)
				SourceControl = controlSource.ComponentName;
			else
				SourceControl = null;
		}

		protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);
			if (e.PropertyName == "SourceControl")
			{
				SetText();
				var controlSource = GetValidationControls().FirstOrDefault(d => d.ComponentName == SourceControl);

				if (controlSource != null)
					SourceComponentId = controlSource.ComponentId.ToString();
				else
					SourceComponentId = null;
			}
		}

		private void SetText()
		{
			// A null or empty selection shows the generic placeholder; otherwise the component
			// name is appended after the colon.
			Text = string.IsNullOrEmpty(SourceControl) ? "Validation control" : string.Format("Validation Control for :{0}", SourceControl);
		}

		[PropertyHidden()]
		public string[] ValidationSources
		{
			get
			{
				return GetValidationControls().Select(r => r.ComponentName).ToArray();
			}
		}

		private System.Collections.Generic.IEnumerable<ISilverFormComponent> GetValidationControls()
		{
			var root = Surface;
			if (root != null && root.RootContainer != null)
			{
				// Only components that produce form data qualify, blank names are dropped, and the
				// list is empty when there is no surface, no root container or no Container.
				var result = root.FilterChildren<ISilverFormDataProducer>().OfType<ISilverFormComponent>();
				return Container != null ? result.Where(s => !string.IsNullOrWhiteSpace(s.ComponentName)) : new ISilverFormComponent[0];
			}
			else
				return new ISilverFormComponent[0];
		}

	}

}
