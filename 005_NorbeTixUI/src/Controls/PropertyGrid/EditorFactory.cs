/*
 * Maps editor names to types. A static table, filled once before the class is first used, links
 * short keys to assembly-qualified type names. GetEditorType looks a name up in this table when it
 * has the default: prefix, and then resolves the type through TypeUtilities.FindTypeByFullName.
 * Any other name is resolved as given.
 */
namespace NorbeTix.UI.Controls.PropertyGrid {
	using System;
	using System.Collections.Generic;
	using DecisionsFramework.Utilities;

	internal static class EditorFactory {
		/// <summary>
		/// Keys match case-sensitively with the dictionary's default comparer: "gridPopup" is
		/// found, but "gridpopup" is not.
		/// </summary>
		private static Dictionary<string, string> register;

		static EditorFactory() {
			register = new Dictionary<string, string>();
			register.Add("string", "Welnotec.Editors.StringEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("combo", "Welnotec.Editors.DropDownEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("digits", "Welnotec.Editors.DigitsEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("check", "Welnotec.Editors.BoolEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("nullablecheck", "Welnotec.Editors.NullableBoolEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("date", "Welnotec.Editors.DatePickerEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("timespan", "Welnotec.Controls.Editors.TimespanEditor, welnotec.controls, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("folderpicker", "Welnotec.Editors.FolderPickerEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("datetime", "Welnotec.Editors.DateAndTimeEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("passwordtext", "Welnotec.Editors.PasswordTextModeEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("longtext", "Welnotec.Editors.LongTextEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("type", "Welnotec.Editors.TypeEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("array", "Welnotec.Editors.ArrayEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			// These two entries come from typeof at initialization, not from literal strings, so
			// they always name the types this assembly compiles against.
			register.Add("gridPopup", typeof(PropertyGridEditor).AssemblyQualifiedName);
			register.Add("gridEmbed", typeof(PropertyGridEmbeddedEditor).AssemblyQualifiedName);
			register.Add("approvalChain", "Welnotec.Editors.Approval.ApprovalChainEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("checklist", "Welnotec.Editors.CheckListEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("radiolist", "Welnotec.Editors.RadioListEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("themeselector", "Welnotec.Editors.ThemeSelector, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("shortcut", "Welnotec.Editors.ShortcutEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
			register.Add("readonly", "Welnotec.Editors.ReadonlyEditor, welnotec.editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
		}

		/// <summary>
		/// Example: "default:check" loses its eight-character prefix, "check" is looked up, and its
		/// registered name is resolved. A prefixed key missing from the table throws
		/// KeyNotFoundException, and a null className throws before any lookup.
		/// </summary>
		internal static Type GetEditorType(string className) {
			// Resolve the class registered for default editors
			if (className.StartsWith("default:")) {
				className = register[className.Substring("default:".Length)];
			}
			return TypeUtilities.FindTypeByFullName(className);
		}
	}
}
