/*
 * Shows previews of text and cells merges. Each public method first moves itself onto the UI
 * thread. The preview methods create a preview host, run its Initialize inside a BackgroundWorker
 * window, and when the worker completes they close that window and show the host. A cells merge
 * can also be opened as HTML in a browser window, after TextMergeInputsHelper has collected any
 * inputs the merge declares.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using Welnotec.Designers.TextMerge.Cells;
using System.Windows.Browser;

namespace Welnotec.Designers.TextMerge
{
	public static class TextMergePreviewHelper
	{
		/// <summary>
		/// Size in pixels of the popup window used for the HTML output.
		/// </summary>
		const int browserPageWidth = 700;
		const int browserPageHeight = 1200;

		#region Text

		public static void PreviewText(string textMergeId)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => PreviewText(textMergeId));
			}
			else
			{
				TextPreviewHost preview = new TextPreviewHost(textMergeId, true);
				var worker = new BackgroundWorker() { CanCloseWhenCrashed = true };
				// Completed is handled back on the UI thread; Preview is called after Show.
				worker.Completed += (s, a) => SilverDispatcher.Send(() =>
				{
					worker.Close();
					preview.Show();
					preview.Preview();
				});
				worker.Show();
				worker.Start(preview.Initialize);
			}
		}
		/// <summary>
		/// The supplied data goes to the host's Initialize, and the host is only shown; Preview is
		/// not called here.
		/// </summary>
		public static void PreviewTextWithData(string textMergeId, DataPair[] data)
		{

			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(PreviewTextWithData, textMergeId, data);
			}
			else
			{
				TextPreviewHost preview = new TextPreviewHost(textMergeId, true);
				var worker = new BackgroundWorker() { CanCloseWhenCrashed = true };
				worker.Completed += (s, a) => SilverDispatcher.Send(() =>
				{
					worker.Close();
					preview.Show();
				});
				worker.Show();
				worker.Start(backgroundWorker =>
				{
					preview.Initialize(backgroundWorker, data);
				});
			}
		}

		#endregion

		#region Cells

		public static void PreviewCells(string cellsMergeId)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => PreviewCells(cellsMergeId));
			}
			else
			{
				CellsPreviewHost preview = new CellsPreviewHost(cellsMergeId);
				var worker = new BackgroundWorker() { CanCloseWhenCrashed = true };
				worker.Completed += (s, a) => SilverDispatcher.Send(() =>
				{
					worker.Close();
					preview.Show();
					preview.Preview();
				});
				worker.Show();
				worker.Start(preview.Initialize);
			}
		}
		public static void OpenCellsViewInMVCPortal(string cellsMergeId)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => OpenCellsViewInMVCPortal(cellsMergeId));
			}
			else
			{
				try
				{
					// The callback gets succeed false when the inputs dialog is cancelled, and
					// then nothing opens. When the merge has no inputs, inputsContextId is null.
					TextMergeInputsHelper.GatherInputs("Preview", cellsMergeId, (succeed, inputsContextId) =>
					{
						if (!succeed)
						{
							return;
						}

						// The URL is fetched on a separate thread, and the page is then opened on
						// the UI thread.
						SilverDispatcher.StartSafeThread(() =>
							{
								string mvcActionUrl =
									SilverServices.TextMergeService.GetCellsMergeHTMLOutputUrl(
										SilverServices.Context, cellsMergeId, inputsContextId);

								SilverDispatcher.Send(() => OpenBrowserPage(mvcActionUrl));
							});
					});
				}
				catch (Exception ex)
				{
					// This covers only the synchronous start of GatherInputs; errors inside its
					// callbacks happen later and are not caught here.
					SilverErrorPopup.ShowException("Cells Preview Error", "Error while starting a new preview session.", ex);
				}
			}
		}

		private static void OpenBrowserPage(string url)
		{
			Uri uri = new Uri(url);
			// When popups are allowed, a 700 by 1200 window without browser bars is used;
			// otherwise a plain "_blank" navigation with the browser's default size.
			if (HtmlPage.IsPopupWindowAllowed)
				HtmlPage.Window.Navigate(uri, "_blank",
								 "directories=no,menubar=no,resizable=yes,scrollbars=yes,status=no,titlebar=no,toolbar=no,width=" + browserPageWidth + ",height=" + browserPageHeight);
			else
				HtmlPage.Window.Navigate(uri, "_blank");
		}

		#endregion
	}
}
