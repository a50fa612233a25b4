using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime {
    /// <summary>
    /// Two inputs match when their types match and, by type, their form data names or form input
    /// names match; two nulls are equal.
    /// </summary>
    internal sealed class FormCustomRuleInputDataComparer : IEqualityComparer<FormCustomRuleInput> {
        public Boolean Equals(FormCustomRuleInput x, FormCustomRuleInput y) {
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;
            else if (x.InputType != y.InputType)
                return false;
            else if (x.InputType == FormCustomRuleInputType.FormData)
                return x.FormDataName == y.FormDataName;
            else
                return x.FormInputName == y.FormInputName;
        }
        public Int32 GetHashCode(FormCustomRuleInput obj) {
            // Hashes only the form data name, so inputs that match by input name may share a
            // bucket.
            return obj == null ? 0 : (obj.FormDataName ?? String.Empty).GetHashCode();
        }
    }
}
