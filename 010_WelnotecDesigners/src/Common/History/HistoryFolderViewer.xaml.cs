using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.Document;

namespace Welnotec.Designers.Common.History
{
	/// <summary>
	/// Provides a UI that can be loaded into a <see cref="SilverContentControl"/> so that the
	/// history entries of a folder can be viewed, such as element (e.g. Process) changes, as well
	/// as uploaded or output documents.
	/// </summary>
	public partial class HistoryFolderViewer : ContentControl
	{
		#region Fields

		String folderId;

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new instance of the <see cref="HistoryFolderViewer"/> control.
		/// </summary>
		/// <param name="folderId">The Id of the folder to display the history for.</param>
		public HistoryFolderViewer(String folderId)
			: base()
		{
			// Whitespace-only ids are rejected too, even though the exception type names only
			// null.
			if (String.IsNullOrWhiteSpace(folderId)) throw new ArgumentNullException("folderId");

			this.folderId = folderId;
			this.InitializeComponent();
			this.Initialize();
		}

		#endregion

		void Initialize()
		{
			// The service calls below are synchronous, so when called on the UI thread this method
			// re-runs itself on a background thread; the else branch is the background pass.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(Initialize);
			}
			else
			{
				ElementRegistration[] registrations =
					SilverServices.ConfigSerivce.FindConfigurationsInFolder(
						SilverServices.Context,
						this.folderId,
						new ElementType[] { ElementType.View }
					);
				// A null result from the service is treated as an empty folder so the list
				// building below never fails.
				if (registrations == null)
				{
					registrations = new ElementRegistration[0];
				}
				var regsList = new List<ElementRegistration>(registrations);

				var docsList = new List<Document>(
					SilverServices.DocumentService.GetDocumentsByFolderId(
						SilverServices.Context,
						this.folderId
					)
					?? new Document[0]
				);

				var items = new List<HistoryItem>();
				// Views go first so each one can claim its matching preview document; claimed
				// documents leave docsList and are not listed again by the next loop.
				foreach (ElementRegistration reg in regsList) HistoryItem.AddHistoryItem(items, reg, docsList);
				foreach (Document reg in docsList) HistoryItem.AddHistoryItem(items, reg);
				// Oldest first. The assignment is sent back to the UI thread because ItemsSource
				// cannot be set from the background thread.
				items.Sort((a, b) => DateTime.Compare(a.CreationDate, b.CreationDate));
				SilverDispatcher.Send<List<HistoryItem>>(
					x => this.lstDocuments.ItemsSource = x,
					items
				);
			}
		}
	}
}
