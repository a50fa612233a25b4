/*
 * A custom object editor that lets the user pick a flow data item for an end step. Initialize
 * stores the context, the property provider and the editor information. Execute takes the mapping
 * context from the given context and opens a list-type data picker. It then writes the chosen path
 * into the provider's FlowDataName property under General Information, and raises Completed
 * whether or not a path was chosen.
 */
namespace Welnotec.Designers.Flows.Editors
{
	using System;

	using NorbeTix.UI.Contexts;
	using NorbeTix.UI.Core;
	using NorbeTix.UI.Dialogs;
	using NorbeTix.UI.LocalServices;
	using NorbeTix.UI.Providers;

	using DecisionsFramework.Design.Properties;
	using DecisionsFramework.Utilities.Data;

	using Welnotec.Designers.Common.Mapping;
	using Welnotec.Designers.Common.Mapping.Editors;

	public sealed class EndStepDataPickerEditor : System.Windows.Controls.ContentControl, IObjectEditorCustomUI
	{
		private ISilverContext silverContext;

		public ISilverContext SilverContext
		{
			get { return silverContext; }
		}

		private IContextProvider provider;

		public IContextProvider ContextProvider
		{
			get { return provider; }
		}

		private EditorInformation editorInformation;

		public EditorInformation EditorInformation
		{
			get { return editorInformation; }
		}
		public void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
		{
			this.silverContext = context;
			this.provider = provider;
			this.editorInformation = information;
		}

		public void Execute(ISilverContext context)
		{
			// A context that does not provide an IMappingContext ends the edit with an information
			// message.
			IMappingContext mappingContext = context is IProvider<IMappingContext> ? ((IProvider<IMappingContext>) context).GetProvidedStuff() : null;
			if (mappingContext == null)
			{
				MessageDialog.Show("Mapping context not found.", MessageDialogIcon.Information);
				this.OnCompleted();
				return;
			}

			DataDefinitionPicker picker = new DataDefinitionPicker(mappingContext, string.Empty, DataDescriptionType.List);
			picker.Closed += (s, a) =>
			                 {
			                 	// Only a DialogResult of true writes a value; false or null leaves
			                 	// the property unchanged.
			                 	if (picker.DialogResult.HasValue && picker.DialogResult.Value)
			                 	{
			                 		this.provider.SetValue(new string[] { "General Information", "FlowDataName" }, picker.SelectedPath);
			                 	}
			                 	
			                 	this.OnCompleted();
			                 };
			picker.Show();
		}

		#region Events

		public event Action<IObjectEditor> Completed
		{
			add
			{
				Action<IObjectEditor> oldValue;
				Action<IObjectEditor> newValue;

				do
				{
					// The add is lock-free: if another thread replaces the delegate between the
					// read and the swap, CompareExchange returns a different value and the loop
					// retries with the new one.
					oldValue = this.completed;
					newValue = (Action<IObjectEditor>)Delegate.Combine(oldValue, value);
				} while (oldValue != System.Threading.Interlocked.CompareExchange(ref this.completed, newValue,
				                                                                   oldValue));
			}
			remove
			{
				Action<IObjectEditor> oldValue;
				Action<IObjectEditor> newValue;

				do
				{
					oldValue = this.completed;
					newValue = (Action<IObjectEditor>)Delegate.Remove(oldValue, value);
				} while (oldValue != System.Threading.Interlocked.CompareExchange(ref this.completed, newValue,
				                                                                   oldValue));
			}
		}
		private Action<IObjectEditor> completed;

		private void OnCompleted()
		{
			if (this.completed != null)
			{
				// Handlers are invoked through the dispatcher, with this editor as the argument.
				DecisionsFramework.SL.SilverDispatcher.Send(this.completed, this);
			}
		}

		#endregion

	}
}
