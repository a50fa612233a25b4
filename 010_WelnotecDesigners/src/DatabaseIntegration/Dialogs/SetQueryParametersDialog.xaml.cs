/*
 * A child window that edits query parameter definitions. The constructor turns each definition
 * into an editable parameter, with its default's output value as a string, and hands the array to
 * the parameters control. Once the window closes, ParameterValues and Parameters rebuild pairs or
 * definitions from each control item's Name, TypeName and DefaultValue. OK runs the control's
 * validation and closes with true only when it returns no messages. Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using DecisionsFramework.Utilities;

using System.Linq;

using Welnotec.Designers.DatabaseIntegration.Controls;
using Welnotec.Designers.DatabaseIntegration.Component;
namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
	public partial class SetQueryParametersDialog : SilverChildWindow
	{
        public SetQueryParametersDialog(QueryParameterDefinition[] parameters)
		{
			this.InitializeComponent();            
            // parameters must not be null, or Select throws. A missing default gives a null Value,
            // which validation accepts, while a default whose OutputValue is null gives an empty
            // string through Convert.ToString.
            parametersControl.Parameters = parameters.Select(p => new SilverQueryParameter(p.Name) 
            {
                TypeName = p.TypeName,
                Value = p.DefaultValue == null ? null : Convert.ToString(p.DefaultValue.OutputValue)
            }).ToArray();
		}

        /// <summary>
        /// One name/value pair per control item, in the control's order, using the item's
        /// DefaultValue.
        /// </summary>
        public DataPair[] ParameterValues
        {
            get
            {
                return this.parametersControl.Parameters.Select(p => new DataPair
                {
                    Name = p.Name,
                    OutputValue = p.DefaultValue
                }).ToArray();
            }
        }

        /// <summary>
        /// Builds new definitions rather than returning the ones passed in; each default is wrapped
        /// in a pair named after its parameter.
        /// </summary>
        public QueryParameterDefinition[] Parameters
        {
            get
            {
                return this.parametersControl.Parameters.Select(p => new QueryParameterDefinition
                {
                    Name = p.Name,
                    DefaultValue = new DataPair
                    {
                        Name = p.Name,
                        OutputValue = p.DefaultValue
                    },                    
                    TypeName = p.TypeName,
                }).ToArray();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // If the control does not implement IValidableEditor, the cast yields null and the
            // fallback empty array counts as valid. Passing true forces the checks to run.
            string[] validationResult = (this.parametersControl as IValidableEditor)?.Validate(true) ?? new string[0];
            if(validationResult.IsEmpty())
            {
                this.DialogResult = true;
            }
            else
            {
                // The window stays open after the warning, so the user can correct the value and
                // press OK again.
                NorbeTix.UI.Dialogs.MessageDialog.Warn(string.Join("/n", validationResult));
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Validation is skipped when the user cancels.
            this.DialogResult = false;
        }
	}
}
