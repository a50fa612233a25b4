/*
 * Hosts the rich text merge editor for a text merge session. Initialize must run before the
 * control loads, because the Loaded handler builds the data loader from the session id stored
 * there. Text changes in the editor are forwarded as DataChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Flow;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Designers.TextMerge
{
    public partial class TextBuilderHost : ContentControl, IDisposable
	{
		private string textMergeSessionId;
		private TextMergeDataLoader dataLoader;

		internal void Initialize(string sessionId, string text, Action<string> fieldExtensionSelectedAction)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(Initialize, sessionId, text, fieldExtensionSelectedAction);
				return;
			}

			this.textMergeSessionId = sessionId;
			// A null or empty text leaves the editor's current text in place.
			if (!string.IsNullOrEmpty(text))
				this.ContainerText = text;
			// Each Initialize call adds another subscription to this event.
			this.mergeEditor.RichTextChanged += InvokeDataChanged;
			this.mergeEditor.SetTextMergeSession(this.textMergeSessionId);
			this.mergeEditor.OnFieldExtensionSelected = fieldExtensionSelectedAction;
		}

		/// <summary>
		/// The getter reads the editor's PortableText, but the setter writes its Text.
		/// </summary>
		public string ContainerText
		{
			get
			{
				return this.mergeEditor.PortableText;
			}
			set
			{
				this.mergeEditor.Text = value;
			}
		}

		public TextBuilderHost()
		{
			this.InitializeComponent();
			Loaded += TextBuilderHost_Loaded;
		}

		void TextBuilderHost_Loaded(object sender, RoutedEventArgs e)
		{ 
			// A null session id here makes the loader's calculated-field lookup return null.
			this.dataLoader = new TextMergeDataLoader(this.textMergeSessionId);
			this.mergeEditor.DataLoader = this.dataLoader;
		}

		public event EventHandler DataChanged;

		private void InvokeDataChanged(object sender, EventArgs e)
		{
			var handler = DataChanged;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Needs the loader created in Loaded; after its cache is cleared, the same loader is
		/// assigned to the editor again.
		/// </summary>
		internal void RefreshData()
		{
			this.dataLoader.ClearCache();
			this.mergeEditor.DataLoader = this.dataLoader;
		}

		internal FrameworkElement GetPreviewControl()
		{
			return this.mergeEditor.GetPreviewControl();
		}

		/// <summary>
		/// Disposes the editor and drops the session id and loader references.
		/// </summary>
		public void Dispose()
		{
			this.mergeEditor.Dispose();
			this.textMergeSessionId = null;
			this.dataLoader = null;
		}
    }
}
