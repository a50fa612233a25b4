/*
 * Shows a child window that previews a text merge and lets the user save the merged result as PDF,
 * HTML or DOC. The merge input comes either from interactively gathered inputs, held on the server
 * under a context id, or from a supplied DataPair array. Initialize loads the merge definition and
 * its preview options, optionally merges data, and then sets up the UI on the UI thread. Merge
 * service calls run off the UI thread, and their results are handed back through
 * SilverDispatcher.SafeSend. Export merges again from inputData when it has been set, and
 * otherwise from contextId.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Text;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;

namespace Welnotec.Designers.TextMerge
{
	public partial class TextPreviewHost : SilverChildWindow, IPersistPopupSize
	{
		private ElementRegistration textMerge;
		private TextMergePreviewOptions previewOptions;
		/// <summary>
		/// Set by ShowTextWithData. When it is non-null, Export merges from it and ignores
		/// contextId, even if inputs were gathered later.
		/// </summary>
		private DataPair[] inputData;
		/// <summary>
		/// Context id of the gathered inputs. Export uses it only while inputData is still null.
		/// </summary>
		private string contextId;
		private bool showToolBar;

		public string TextMergeId { get; private set; }

		public TextPreviewHost(string textId, bool showToolBar = true)
		{
			// A null, empty or whitespace-only id is rejected before the window is built.
			if (string.IsNullOrWhiteSpace(textId))
				throw new ArgumentNullException("textId");

			this.TextMergeId = textId;
			this.showToolBar = showToolBar;

			this.InitializeComponent();
		}
		
		public void Initialize(IBackgroundWorker worker)
		{
			Initialize(worker, null);
		}

		public void Initialize(IBackgroundWorker worker, DataPair[] data)
		{
			worker.ShowMessage("Initializing text merge preview...");
			
			// The definition and preview options are fetched only on the first call. Later calls
			// with new data reuse them.
			if (this.textMerge == null)
			{
				this.textMerge = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.TextMergeId);
				if (this.textMerge == null)
					throw new Exception("TextMerge not found with Id: " + this.TextMergeId);

				this.previewOptions = SilverServices.TextMergeService.GetTextMergePreviewOptions(SilverServices.Context, this.TextMergeId);
			}

			if (data != null)
			{
				worker.ShowMessage("Merging data...");
				// If this runs on the UI thread, the merge moves to a new thread; otherwise it
				// runs on the caller's thread. Its errors show in a popup and are not rethrown to
				// the worker.
				this.PreviewWithData(data);
			}

			this.InitializeUI();
		}

		private void InitializeUI()
		{
			// Initialize normally runs under a background worker, so this re-enters itself on the
			// UI thread before touching controls.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.InitializeUI);
				return;
			}

			this.DefaultWindowSize = new Size(640, 480);
			this.DataContext = this;
			this.WindowTitle = string.Format("Text Merge: {0}", this.textMerge.Name);

			// The save toolbar is hidden unless the constructor flag is set and the HTML view is
			// shown. A PlainTextOnly preview therefore never offers saving.
			if(!this.ShowToolBar)
				this.saveToolbar.Visibility = Visibility.Collapsed;
		}

		#region Properties

		public bool ShowToolBar
		{
			get
			{
				// Example: with showToolBar true and PlainTextOnly options, this is false.
				return this.showToolBar && this.ShowHTMLView;
			}
		}

		public bool ShowTabHeader
		{
			get
			{
				// The tab header is needed only when both views are present.
				return this.previewOptions == TextMergePreviewOptions.Both;
			}
		}

		public bool ShowHTMLView
		{
			get
			{
				return this.previewOptions == TextMergePreviewOptions.HTMLOnly || this.previewOptions == TextMergePreviewOptions.Both;
			}
		}

		public bool ShowPlainTextView
		{
			get
			{
				return this.previewOptions == TextMergePreviewOptions.PlainTextOnly || this.previewOptions == TextMergePreviewOptions.Both;
			}
		}

		#endregion

		#region Preview with inputs

		public void Preview()
		{
			try
			{
				// GatherInputs calls OnGatheredInputs with a success flag and the context id under
				// which the inputs were stored.
				TextMergeInputsHelper.GatherInputs("Preview", this.TextMergeId, this.OnGatheredInputs);
			}
			catch (Exception ex)
			{
				SilverErrorPopup.ShowException("Text Preview Error", "Error while starting a new preview session.", ex);
			}
		}

		private void OnGatheredInputs(bool succeed, string inputsContextId)
		{
			// If gathering fails or is cancelled, the window closes instead of showing an empty
			// preview.
			if(succeed)
				this.ShowText(inputsContextId);
			else
				this.Close();
		}

		#endregion

		#region Preview with given data

		public void PreviewWithData(DataPair[] input)
		{
			try
			{
				this.ShowTextWithData(input);
			}
			catch (Exception ex)
			{
				SilverErrorPopup.ShowException("Text Preview Error", "Error while starting a new preview session.", ex);
			}
		}

		#endregion

		#region control: ShowText

		private void ShowText(string inputsContextId)
		{
			// This is the reverse of InitializeUI: the service calls must not block the UI thread,
			// so the method restarts itself on a new thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<string>(this.ShowText, inputsContextId);
				return;
			}

			this.contextId = inputsContextId;

			// Only the formats that the preview options display are merged.
			if (this.ShowPlainTextView)
			{
				string text = SilverServices.TextMergeEditService.DoTextMergeWithEditingData(SilverServices.Context, this.TextMergeId, inputsContextId);
				SilverDispatcher.SafeSend(() => this.textView.Text = text);
			}

			if (this.ShowHTMLView)
			{
				string html = SilverServices.TextMergeEditService.DoHtmlMergeWithEditingData(SilverServices.Context, this.TextMergeId, inputsContextId);
				SilverDispatcher.SafeSend(() =>
				{
					// An empty HTML result leaves the HTML view as it was.
					if (!string.IsNullOrEmpty(html))
					{
						this.htmlView.XmlText = html;
						this.htmlView.Visibility = Visibility.Visible;
					}
				});
			}
		}

		private void ShowTextWithData(DataPair[] inputs)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<DataPair[]>(this.ShowTextWithData, inputs);
				return;
			}

			// Unlike ShowText, both formats are merged here whatever the preview options are.
			string text = SilverServices.TextMergeService.DoTextMerge(SilverServices.Context, this.TextMergeId, inputs);
			string html = SilverServices.TextMergeService.DoHTMLMerge(SilverServices.Context, this.TextMergeId, inputs);

			// Kept so that a later Export merges the same data again.
			this.inputData = inputs;

			SilverDispatcher.SafeSend(() => this.textView.Text = text);

			SilverDispatcher.SafeSend(() =>
			{
				if (!string.IsNullOrEmpty(html))
				{
					this.htmlView.XmlText = html;
					this.htmlView.Visibility = Visibility.Visible;
				}
			});
		}

		#endregion

		#region control: export

		private byte[] Export(TextMergeExportTo exportTo)
		{
			byte[] file = null;

			switch (exportTo)
			{
				case TextMergeExportTo.PDF:
					// Each export calls the server merge again instead of reusing the displayed
					// text. An unlisted exportTo leaves file null, which DoFileSave reports as an
					// error.
					file = inputData != null ?
									  SilverServices.TextMergeService.DoPDFMerge(SilverServices.Context, this.TextMergeId, this.inputData) :
									  SilverServices.TextMergeEditService.DoPDFMergeWithEditingData(SilverServices.Context, this.TextMergeId, this.contextId);

					break;

				case TextMergeExportTo.HTML:
					string html = inputData != null ?
									  SilverServices.TextMergeService.DoHTMLMerge(SilverServices.Context, this.TextMergeId, this.inputData) :
									  SilverServices.TextMergeEditService.DoHtmlMergeWithEditingData(SilverServices.Context, this.TextMergeId, this.contextId);

					// We also want to make sure to preserve Non-Latin characters so we add BOM to the start of the HTML document
					file = System.Text.Encoding.UTF8.GetPreamble().Concat(System.Text.Encoding.UTF8.GetBytes(html)).ToArray();
					break;

				case TextMergeExportTo.DOC:
					file = inputData != null ?
									  SilverServices.TextMergeService.DoDOCMerge(SilverServices.Context, this.TextMergeId, this.inputData) :
									  SilverServices.TextMergeEditService.DoDOCMergeWithEditingData(SilverServices.Context, this.TextMergeId, this.contextId);
					break;
			}

			return file;
		}

		private void SaveToFile(TextMergeExportTo exportTo)
		{
			// The default file name is the merge name with characters that are invalid in names
			// stripped out.
			SaveFileDialog dialog = new SaveFileDialog
						{
							// Preventing invalid characters in file's name
							DefaultFileName = DecisionsFramework.StringUtils.StripInvalidCharactersFromLanguageName(this.textMerge.Name)
						};

			switch (exportTo)
			{
				case TextMergeExportTo.PDF:
					dialog.Filter = "PDF Files (.pdf)|*.pdf|All Files (*.*)|*.*";
					break;

				case TextMergeExportTo.HTML:
					dialog.Filter = "HTML Files (.html)|*.html|All Files (*.*)|*.*";
					break;

				case TextMergeExportTo.DOC:
					dialog.Filter = "Doc Files (.doc)|*.doc|All Files (*.*)|*.*";
					break;

				default:
					dialog.Filter = "All Files (*.*)|*.*";
					break;
			}

			// The user must confirm a target before any export work starts. A false or null result
			// skips the save.
			var dialogResult = this.ShowSaveFileDialog(dialog);

			if (dialogResult == true)
			{
				// Async call with only one argument otherwise FireFox wont run any code.
				SilverInvoker.SafeExecuteAsync(() => this.DoFileSave(exportTo, dialog));
			}
		}

		private void DoFileSave(TextMergeExportTo exportTo, SaveFileDialog dialog)
		{
			// Runs on the async path started by SaveToFile, so the server export does not block
			// the UI.
			byte[] file = this.Export(exportTo);

			// Opening and writing the dialog's stream, and showing the result messages, are sent
			// back to the UI thread. A null export is raised there and shown in the error popup.
			SilverDispatcher.Send(() => SilverInvoker.SafeExecute(() =>
															 {
																 try
																 {
																	 if (file == null)
																		 throw new Exception("File to export is undefined");
																	 
																	 using (System.IO.Stream stream = dialog.OpenFile())
																	 {
																		 stream.Write(file, 0, file.Length);
																	 }

																	 MessageDialog.Show("File saved!");
																 }
																 catch (Exception ex)
																 {
																	 SilverErrorPopup.ShowErrorPopup(ex);
																 }
															 }));
		}

		/// <summary>
		/// Silverlight throws SecurityException when a file dialog is not opened from a user
		/// action. This happens here because the call can come after other work. The fallback shows
		/// a confirmation whose click supplies that user action and then opens the dialog.
		/// </summary>
		private bool? ShowSaveFileDialog(SaveFileDialog dialog)
		{
			bool requiresUserInteraction = false;
			bool? dialogResult = null;

			try
			{
				dialogResult = dialog.ShowDialog();
			}
			catch (System.Security.SecurityException)
			{
				requiresUserInteraction = true;
			}

			if (requiresUserInteraction)
			{
				ConfirmActionDialog confirmation = new ConfirmActionDialog
				{
					Message = "Download File"
				};

				dialogResult = confirmation.Show(dialog.ShowDialog);
			}

			return dialogResult;
		}

		#endregion

		#region IPersistPopupSize Members

		/// <summary>
		/// Fixed key under which the window's popup size is persisted, shared by every preview
		/// instance.
		/// </summary>
		public string WindowId
		{
			get { return "TextPreview"; }
		}

		#endregion

		#region Event Handlers

		private void btnSaveAsHTML_Click(object sender, RoutedEventArgs e)
		{
			this.SaveToFile(TextMergeExportTo.HTML);
		}

		private void btnSaveAsDoc_Click(object sender, RoutedEventArgs e)
		{
			this.SaveToFile(TextMergeExportTo.DOC);
		}

		private void btnSaveAsPDF_Click(object sender, RoutedEventArgs e)
		{
			this.SaveToFile(TextMergeExportTo.PDF);
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			// Escape closes the window. Any key not already handled is marked handled, not only
			// Escape.
			if (!e.Handled)
			{
				switch (e.Key)
				{
					case Key.Escape:
						this.Close();
						break;
				}

				e.Handled = true;
			}
		}

		#endregion
	}
}
