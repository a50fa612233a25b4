/*
 * Shows the fields of one table in a selector control so the caller can choose among them.
 * SelectMode, SeletedFields and SetSelected pass straight through to the selector. OK and Cancel
 * only set DialogResult. Validate reports a missing selection only when IsChoiceObligatory is set
 * and the result is not false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using Welnotec.Designers.DatabaseIntegration.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Designers.DatabaseIntegration.Component;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;


namespace Welnotec.Designers.DatabaseIntegration
{
    public partial class TableFieldSelectorDialog : SilverChildWindow, NorbeTix.UI.Dialogs.IValidableEditor
    {
        /// <summary>
        /// Off by default, so an empty selection passes Validate unless the caller turns this on.
        /// </summary>
        private bool isChoiceObligatory = false;

        public TableFieldSelectorDialog(string tableName, ParameterDefinition[] fields)
        {
            InitializeComponent();

            WindowTitle = String.Format("Fields list of {0} table", tableName);
            DefaultWindowSize = new System.Windows.Size(300, 350);

            selector.LoadFieldList(fields);
        }


        public bool IsChoiceObligatory
        {
            get { return isChoiceObligatory; }
            set { isChoiceObligatory = value; }
        }

        public SelectionMode SelectMode
        {
            get 
            {
                return selector.SelectMode;
            }
            set
            {
                selector.SelectMode = value;
            }
        }

        public ParameterDefinition[] SeletedFields
        {
            get
            {
                return selector.SelectedFields;
            }
            set
            {
                selector.SelectedFields = value;
            }
        }

        /// <summary>
        /// Marks fields in the selector by name, leaving the choice of matching to the selector.
        /// </summary>
        public void SetSelected(string[] filedNames)
        {
            selector.SetSelected(filedNames);
        }

        #region Dialog

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// A false result, as on cancel, always passes. With IsChoiceObligatory set, a null or
        /// empty selection moves focus to the selector and returns one message.
        /// </summary>
        public string[] Validate(bool? dialogResult)
        {
            if (dialogResult == false)
                return new string[] { };

            if (isChoiceObligatory && (selector.SelectedFields == null || selector.SelectedFields.Length == 0))
            {
                selector.Focus();
                return new string[] { "No fields are selected" };
            }

            return new string[] { };
        }

        #endregion
    }
}
