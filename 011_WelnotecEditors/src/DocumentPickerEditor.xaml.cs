/*
 * Lets the user pick a document in a dialog and stores its ID as the property value, then shows
 * the document's name for whatever ID is stored. A pick only counts when the dialog closes with a
 * true result and a non-blank ID. Reading shows a placeholder for a blank ID. Otherwise the
 * document is fetched on a worker thread through the document service, and its name, or an error
 * text, is sent back to the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Editors.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.ServiceLayer.Services.Document;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;

namespace Welnotec.Editors
{
	public partial class DocumentPickerEditor : LabeledEditorBase
	{
		public DocumentPickerEditor()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		private void OnPickDocumentButtonClick(object sender, RoutedEventArgs e)
		{
			DocumentPickerDialog d = new DocumentPickerDialog();
			// The value is written from the Closed handler, so nothing changes until the dialog is
			// dismissed.
			d.Closed += new EventHandler(OnPickerDialogClosed);
			d.Show();
		}

		private void OnPickerDialogClosed(object sender, EventArgs e)
		{
			DocumentPickerDialog d = sender as DocumentPickerDialog;
			// DialogResult is a nullable bool, so a null result (closed without a choice) is
			// treated the same as false.
			if (d != null && d.DialogResult == true)
			{
				string selectedDocumentId = d.SelectedDocumentId;
				if (!string.IsNullOrWhiteSpace(selectedDocumentId))
					SetValue(selectedDocumentId);
			}
		}

		public override void ReadValue()
		{
			string documentId = GetValue<string>();
			if (string.IsNullOrWhiteSpace(documentId))
				this.txtInfo.SetTranslationKey("[no document]");
			else
				SilverDispatcher.StartThread(ReadValue, documentId);
		}

		private void ReadValue(string documentId)
		{
			// If called on the UI thread, this method queues itself onto a worker thread and
			// returns, so the blocking service call never runs on the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(ReadValue, documentId);
				return;
			}

			try
			{
				DocumentServiceClient d = new DocumentServiceClient();
				Document doc = d.GetByID(NorbeTix.UI.SilverServices.Context, documentId);
				
				// txtInfo is only touched through SilverDispatcher.Send. Any exception, including
				// a null document making DocumentName throw, falls to the error text below.
				SilverDispatcher.Send((string documentName) => { this.txtInfo.Text = documentName; }, doc.DocumentName);
			}
			catch
			{
				SilverDispatcher.Send(() => { this.txtInfo.Text = "[error loading document]"; });
			}
		}
	}
}
