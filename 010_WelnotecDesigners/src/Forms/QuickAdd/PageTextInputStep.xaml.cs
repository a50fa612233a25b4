/*
 * Lets the user type rich text and adds it to the form as a single component when the wizard is
 * finished. On a report page the text becomes a page rich-text part; on any other element type it
 * becomes a rich text box. Both keep the editor's XML text.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public sealed class PageTextInputStep : QuickAddContentStepBase
	{
		private FormQuickAddContext context;
		private RichTextEditor text;

		public PageTextInputStep(FormQuickAddContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			this.context = context;
			this.Content = (text = new RichTextEditor());

			// Display
			text.ToolbarDisplayMode = ToolbarDisplayMode.Permanent;
			text.TextChanged += OnTextChanged;

			// Control Wizard
			HasNextStep = false;
			// Starts invalid, so the wizard cannot finish until some non-blank text has been
			// typed.
			IsValid = false;
			HasAdvancedButton = true;
		}

		private void OnTextChanged(Object sender, EventArgs e)
		{
			// Validity checks the plain text, so whitespace alone or formatting without characters
			// is rejected.
			IsValid = !String.IsNullOrWhiteSpace(text.PlainText);
		}

		public override void Submit(String button)
		{
			var realCtx = new FormQuickAddContextWrapper(this.context, button, this);
			ISilverFormComponent comp = null;
			
			if (context.SilverContext.DesignerInformation.ElementType == ElementType.ReportPage)
				comp = new Welnotec.Components.Page.RichTextPart{  RichText = text.XmlText };
			else
				comp = new Welnotec.Components.SilverRichTextBox { XmlText = text.XmlText };

			realCtx.AddComponentAction(comp);
			// Completion is reported right after the add action, because this is the last step.
			InvokeCompleted(button);
		}
	}
}
