using System;
using System.Linq;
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
	/// Defines an entry in the history of a folder. Either element or document may be null,
	/// but at least one of them must be supplied. Use <see cref="HistoryItem.AddHistoryItem(List&lt;HistoryItem&gt;, ElementRegistration, List&lt;Document&gt;)"/>
	/// to add a new history item based on element (such as a View) to a collection.
	/// </summary>
	public sealed class HistoryItem
	{
		private ElementRegistration element;
		private Document document;

		/// <summary>
		/// Instantiates a new <see cref="HistoryItem"/>.
		/// </summary>
		/// <param name="element">The element (e.g. a Process) that the item represents.</param>
		/// <param name="document">The document associated with the history item.</param>
		public HistoryItem(ElementRegistration element, Document document)
		{
			// An item with neither part would have no label or date to show, so construction fails
			// instead.
			if (element == null && document == null)
				throw new InvalidOperationException("You must supply at least one of the 'element' or 'document' parameters.");

			this.element = element;
			this.document = document;
		}

		/// <summary>
		/// Adds a new history item to the supplied collection based on the specified element registration.
		/// If one of the supplied documents matches a preview document for the supplied element, then both
		/// are added and the document is removed from the specified documents list.
		/// </summary>
		/// <param name="items">The collection to add the item to.</param>
		/// <param name="element">The element registration (e.g. of a Process) that the item represents.</param>
		/// <param name="documents">A list of documents that may contain a preview document for the supplied element (which gets removed if matched).</param>
		internal static void AddHistoryItem(List<HistoryItem> items, ElementRegistration element, List<Document> documents)
		{
			// A preview document is matched by id, the element's ComponentRegistrationId plus
			// ".preview"; for an id "abc" the match is "abc.preview".
			String previewDocId = element.ComponentRegistrationId + ".preview";
			Document previewDoc = (documents ?? new List<Document>()).Where(d => d.DocumentID == previewDocId).FirstOrDefault();
			// Removing the match stops it from also appearing as a standalone document entry. This
			// mutates the caller's list.
			if (previewDoc != null) documents.Remove(previewDoc);
			var histItem = new HistoryItem(element, previewDoc);
			items.Add(histItem);
		}

		/// <summary>
		/// Adds a new history item to the supplied collection based on the specified document.
		/// </summary>
		/// <param name="items">The collection to add the item to.</param>
		/// <param name="document">The document that the item represents.</param>
		internal static void AddHistoryItem(List<HistoryItem> items, Document document)
		{
			items.Add(new HistoryItem(null, document));
		}

		/// <summary>
		/// Gets the label of the item to display in the history list.
		/// </summary>
		public String Label
		{
			get
			{
				// The element wins over the document when both are set, so a view paired with its
				// preview shows the view's name.
				return this.element != null ? this.element.EntityName
					: this.document != null ? this.document.DocumentName
					: "[n/a]";
			}
		}

		/// <summary>
		/// Gets the CreatedOnDate of either the element or document of the item.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				// Same precedence as Label, so the date used for sorting is the element's date
				// whenever one is present.
				return this.element != null ? this.element.CreatedOnDate
					: this.document != null ? this.document.CreatedOnDate
					: DateTime.MinValue;
			}
		}

		/// <summary>
		/// Invokes this item's ToString method, which currently just returns the <see cref="HistoryItem.Label"/> for the item.
		/// This method is called when the item is being displayed in a ListBox, so its behaviour
		/// can be changed here if you need to adjust what's shown.
		/// </summary>
		/// <returns>The history item's ToString value.</returns>
		public override string ToString()
		{
			return this.Label;
		}
	}
}
