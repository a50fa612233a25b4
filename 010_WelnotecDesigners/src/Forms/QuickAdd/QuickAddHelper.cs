/*
 * Opens the quick-add mini wizard at a UI element or a screen point, starting with a radio-button
 * list step for the given handler. Both overloads do nothing while the form designer is in tab
 * edit mode. For report-page handlers, the context is wrapped so that each added component is
 * first preprocessed by the report page handler, then passed on to the original context's add
 * action.
 */
using System;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using System.Windows;
using DecisionsFramework.ServiceLayer;
using Welnotec.Designers.Forms.Handlers.Page;

using RichTextEditor = NorbeTix.UI.Controls.RichText.RichTextEditor;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public static class QuickAddHelper
	{
		public static void DisplayMenu(UIElement stickTo, IFormQuickAddHandler handler, FormQuickAddContext context)
		{
			// The designer is found from the UI element here, while the point overload reads it
			// from the context.
			var designer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FormDesigner>(stickTo);
			if (designer != null && designer.IsInTabEditMode)
				return;

			if (handler is ReportPageQuickAddHandler)
			{
				context = new ReportPageContext(context);
			}

			// NaN is passed as the wizard's size value, so no fixed size is given.
			MiniWizardHelper.DisplayWizard(stickTo, new RadioButtonListStep(context, handler), Double.NaN);
		}

		public static void DisplayMenu(GlobalPoint stickTo, IFormQuickAddHandler handler, FormQuickAddContext context)
		{
			var formDesigner = context.SilverContext as FormDesigner;

			if(formDesigner != null && formDesigner.IsInTabEditMode)
				return;

			if (handler is ReportPageQuickAddHandler)
			{
				context = new ReportPageContext(context);
			}

			MiniWizardHelper.DisplayWizard(stickTo, new RadioButtonListStep(context, handler), Double.NaN);
		}

		/// <summary>
		/// Wraps a context and keeps its designer context, but routes component additions through
		/// ProcessComponent.
		/// </summary>
		private sealed class ReportPageContext : FormQuickAddContext
		{
			private FormQuickAddContext context;

			public ReportPageContext(FormQuickAddContext context)
				: base(context.SilverContext, null)
			{
				if (context == null)
					throw new ArgumentNullException("context");

				this.context = context;

				// Replacing the add action means any step that adds through this context gets
				// report-page preprocessing.
				AddComponentAction = this.ProcessComponent;
			} 
			private void ProcessComponent(ISilverFormComponent component)
			{
				// The preprocessed component, which may be a different object, is what reaches the
				// wrapped context.
				component = ReportPageHandler.PreprocessComponent(component);
				if (this.context != null && this.context.AddComponentAction != null)
					this.context.AddComponentAction(component);
			}
		}
	}
}
