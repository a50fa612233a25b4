/*
 * Treats two rule inputs as equal when both are null, or when they have the same input type and
 * the same name for that type: the data name for form data, the input name otherwise.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Runtime {
    internal sealed class FormCustomRuleInputDataComparer : IEqualityComparer<FormCustomRuleInput> {
        public Boolean Equals(FormCustomRuleInput x, FormCustomRuleInput y) {
            // For example, two FormData inputs with the same FormDataName but different
            // FormInputName are equal, because only the data name is compared.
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
            // Hashes the name that Equals compares for the input's type.
            if (obj == null)
                return 0;
            String name = obj.InputType == FormCustomRuleInputType.FormData ? obj.FormDataName : obj.FormInputName;
            // A null name hashes like an empty string, so the two collide, but Equals still tells
            // them apart.
            return (name ?? String.Empty).GetHashCode();
        }
    }
}
