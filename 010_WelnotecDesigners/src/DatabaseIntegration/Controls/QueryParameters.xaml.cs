/*
 * A list-box editor for an array of query parameters, with a check that runs before its dialog
 * closes. Setting Parameters stores the array and binds it as the list's ItemsSource, so the list
 * shows those same parameter objects. Validate walks the list items and stops at the first
 * parameter that has a blank type name, or a non-empty value that cannot be converted to the named
 * type. On a failure it focuses the list and returns one message. An empty array means every item
 * passed or the dialog was cancelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Types;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class QueryParameters : UserControl, IValidableEditor
    {
        /// <summary>
        /// Backing array for Parameters; the getter returns this field, not the list's items.
        /// </summary>
        private Welnotec.Designers.DatabaseIntegration.Component.SilverQueryParameter[] parameters;
        public QueryParameters()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public Welnotec.Designers.DatabaseIntegration.Component.SilverQueryParameter[] Parameters
        {
            get
            {
                return this.parameters;
            }
            set
            {
                this.parameters = value;
                this.lbParameters.ItemsSource = this.parameters;
            }
        }

        public string[] Validate(bool? dialogResult)
        {
            // Only an explicit false skips the checks; null and true both validate.
            if(dialogResult == false)
            {
                return new string[] { };
            }
            foreach(Welnotec.Designers.DatabaseIntegration.Component.SilverQueryParameter param in this.lbParameters.Items)
            {
                if(string.IsNullOrWhiteSpace(param.TypeName))
                {
                    lbParameters.Focus();
                    return new string[] { string.Format("The Type Name of the Parameter {0} is empty", param.Name) };
                }

                // A null or empty value is accepted without any type check, but a whitespace-only
                // value still goes through conversion.
                if(!string.IsNullOrEmpty(param.Value))
                {
                    // If this lookup returns null, reading FullName below throws inside the try
                    // and is reported as a conversion failure.
                    Type tp = TypeUtilities.FindTypeByFullName(param.TypeName);
                    try
                   { 
                        object obj;
                        // Guid gets its own branch because Convert.ChangeType needs IConvertible,
                        // which Guid lacks, so a Guid string would always fail there.
                        if (tp.FullName == typeof(Guid).FullName)
                        {
                            obj = new Guid(param.Value);
                        }
                        else
                        {
                            // The converted object is discarded; only whether conversion throws
                            // matters. With a null provider the current culture applies, so "12"
                            // to System.Int32 passes and "abc" throws FormatException.
                            obj = Convert.ChangeType(param.Value, tp, null);
                        }
                    }
                    catch(Exception)
                    {
                        // Any conversion exception stops validation at this parameter, leaving the
                        // remaining ones unchecked.
                        lbParameters.Focus();
                        return new string[] { string.Format("Can't convert Value = {0} to Type {1}", param.Value, param.TypeName) };
                    }
                }
            }
            // Reached only when every item passed.
            return new string[] { };
        }
    }
}
