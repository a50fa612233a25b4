/*
 * Reports one error for null or empty Text only when dialogResult is true; a false or null result
 * always passes with an empty array.
 */
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.UI
{
    public class RequiredTextBox : TextBox, IValidableEditor
    {
        #region IValidateableEditor Members

        public string[] Validate(bool? dialogResult)
        {
            if(dialogResult == true)
                if (string.IsNullOrEmpty(this.Text))
                    return new string[] { "Text cannot be empty" };
            return new string[0];
        }
        #endregion
    }
}
