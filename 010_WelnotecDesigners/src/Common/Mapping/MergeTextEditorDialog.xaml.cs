/*
 * Child window around a rich-text editor that loads data through the mapping context. Text sets
 * the editor's Text but reads its PortableText, so the value returned is the editor's portable
 * form.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Designers.Common.Mapping {
	public partial class MergeTextEditorDialog : SilverChildWindow, IPersistPopupSize {

		private IMappingContext context;

		public MergeTextEditorDialog(IMappingContext context) {
			if(context == null) throw new ArgumentNullException("context");
			InitializeComponent();
			// Default size used before any size saved under WindowId exists.
			this.DefaultWindowSize = new Size(640, 480);

			this.context = context;
			this.editor.DataLoader = new MergeTextEditorDataLoader(context);
		}

		public string Text {
			get {
				return this.editor.PortableText;
			}
			set {
				this.editor.Text = value;
			}
		}

		public bool AllowFormatting {
			get {
				return this.editor.AllowFormatting;
			}
			set {
				this.editor.AllowFormatting = value;
			}
		}

		private void OnOkButtonClick(object sender, RoutedEventArgs e) {
			this.DialogResult = true;
		}

		private void OnCancelButtonClick(object sender, RoutedEventArgs e) {
			this.DialogResult = false;
		}

		/// <summary>
		/// A constant key, so every instance of this dialog shares one saved size.
		/// </summary>
		public string WindowId {
			get { return "MergeTextEditorDialog"; }
		}
	}
}
