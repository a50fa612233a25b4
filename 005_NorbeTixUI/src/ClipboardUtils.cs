/*
 * Copies text to the clipboard without letting errors escape. A SecurityException shows a
 * permissions warning dialog, and any other failure shows a generic warning.
 */
using System.Security;
using System.Windows;
using NorbeTix.UI.Dialogs;

namespace NorbeTix.UI {
	public static class ClipboardUtils {
		private const string ClipboardFailure = "The text couldn't be copied into the clipboard.";
		private const string ClipboardAccessFailure = "Clipboard is not enabled. Check Silverlight permissions.";

		public static void SetText(string text) {
			try {
				Clipboard.SetText(text);
			}
			catch (SecurityException) {
				MessageDialog.Show(ClipboardAccessFailure, MessageDialogIcon.Warning);
			}
			catch {
				MessageDialog.Show(ClipboardFailure, MessageDialogIcon.Warning);
			}
		}
	}
}
