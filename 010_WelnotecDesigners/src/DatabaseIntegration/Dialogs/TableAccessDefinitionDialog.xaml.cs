/*
 * Edits an access definition, which is a name typed into tbName plus a subset of a given field
 * list picked in the selector control. The two-argument constructor chains to the one-argument
 * one, which loads the full list and clears the selection. It then fills in the name and reselects
 * the fields named by the existing access. OK runs Validate with true and closes with a true
 * result only when no messages come back; otherwise the messages are shown as a warning and the
 * dialog stays open. Callers read AccessName and SelectedFields afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using Welnotec.Designers.DatabaseIntegration.Component;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Dialogs;
using Welnotec.Designers.DatabaseIntegration.Controls;


namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public partial class TableAccessDefinitionDialog : SilverChildWindow, NorbeTix.UI.Dialogs.IValidableEditor
    {
        public TableAccessDefinitionDialog(ParameterDefinition[] fieldList)
        {
            InitializeComponent();
            WindowTitle = "Table Access Dialog";
            DefaultWindowSize = new Size(300, 500);

            selector.LoadFieldList(fieldList);
            // Starts with an empty selection for a new definition; the editing constructor
            // overwrites it after this body runs.
            selector.SelectedFields = new ParameterDefinition[0];
        }

        public TableAccessDefinitionDialog(SilverAccessDefinition access, ParameterDefinition[] fieldList)
            : this(fieldList)
        {
            tbName.Text = access.Name;
            // The inner join keeps only fieldList entries whose Name matches one of
            // access.FieldNames, in fieldList order. Names with no matching field are dropped, and
            // a name listed twice yields that field twice. For example, fields A, B, C with names
            // C, A give A, C.
            var selectedFields = fieldList.Join(access.FieldNames, fl => fl.Name, f => f, (fl, f) => fl);
            selector.SelectedFields = selectedFields.ToArray();
        }

        public string AccessName
        {
            get
            {
                return tbName.Text;
            }
            set
            {
                tbName.Text = value;
            }
        }

        public string[] SelectedFields
        {
            get
            {
                // Returns an empty array rather than null when nothing is selected, so callers can
                // iterate the result directly.
                return selector.SelectedFields == null ||
                    selector.SelectedFields.Length == 0 ? new string[0] :
                    selector.SelectedFields.Select(f => f.Name).ToArray();
            }
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            AcceptDialog();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void AcceptDialog()
        {
            var errors = Validate(true);
            if (ArrayUtilities.IsEmpty(errors))
                DialogResult = true;
            else
                MessageDialog.Warn(String.Join("/n", errors));
        }


        #region IValidableEditor Members

        /// <summary>
        /// Checks stop at the first failure and move focus to the control at fault, so at most one
        /// message is returned. A false result, as on cancel, skips every check.
        /// </summary>
        public string[] Validate(bool? dialogResult)
        {
            if (dialogResult == false)
                return new string[] { };

            if (String.IsNullOrWhiteSpace(tbName.Text))
            {
                tbName.Focus();
                return new string[] { "Name of Access Definition is empty" };
            }
            else if (selector.SelectedFields == null || selector.SelectedFields.Length == 0)
            {
                selector.Focus();
                return new string[] { "No fields are selected" };
            }

            return new string[] { };
        }
        #endregion

    }
}
