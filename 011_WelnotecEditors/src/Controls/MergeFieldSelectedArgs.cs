/*
 * Event data carrying a merge field's name and title, both settable strings with no checks
 * applied.
 */
using System;

namespace Welnotec.Editors.Controls {
	public class MergeFieldSelectedArgs : EventArgs {
		private string fieldName;
		private string fieldTitle;

		public string FieldName {
			get { return fieldName; }
            set { fieldName = value; }
		}

		public string FieldTitle {
			get { return fieldTitle; }
            set { fieldTitle = value; }
		}
	}
}
