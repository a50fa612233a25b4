/*
 * An email compose form with To and Subject boxes, a body editor for either plain text or rich
 * text, and an optional file attachment. Initialize makes the plain body box stretch and scroll,
 * then builds a hidden FileUploadControl in code and places it in HeaderGrid at row 2, column 1.
 * The attachment is kept in one field that is written by the upload control's FileChanged event
 * and by the File setter. Setup decides which body editor becomes visible and clears every field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using System.Xml;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Editors.Controls;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ResourceProvider.SQL.Model;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.Data.Messaging;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Data.DataTypes;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Host.Actions.UI
{
	public partial class SendEmailControl : UserControl
	{
		private TextType textType = TextType.Text;
		private FileUploadControl tbAttachment = null;

		/// <summary>
		/// Null until a file is picked in the upload control or File is assigned.
		/// </summary>
		private FileData file = null;

		public SendEmailControl()
		{
			InitializeComponent();

			Initialize();
		}

		private void Initialize()
		{
			tbBody.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			tbBody.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
			tbBody.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			tbBody.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			tbBody.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			tbBody.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			// NaN width and height mean automatic size, so together with the stretch alignments
			// the body box fills its space.
			tbBody.Width = double.NaN;
			tbBody.Height = double.NaN;

			LayoutRoot.Width = double.NaN;
			LayoutRoot.Height = double.NaN;
			LayoutRoot.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

			lbAttachment.Visibility = System.Windows.Visibility.Collapsed;

			tbTo.Loaded += new RoutedEventHandler(tbTo_Loaded);

			// Created hidden; only setting ShowAttachment to true makes it visible, together with
			// its label.
			tbAttachment = new FileUploadControl(true, DecisionsFramework.Design.Properties.Attributes.FileType.Unknown) { Visibility = System.Windows.Visibility.Collapsed };
			tbAttachment.FileChanged += new EventHandler(tbAttachment_FileChanged);
			tbAttachment.SetValue(Grid.ColumnProperty, 1);
			tbAttachment.SetValue(Grid.RowProperty, 2);
			tbAttachment.Margin = new Thickness(5, 5, 5, 5);

			HeaderGrid.Children.Add(tbAttachment);
		}

		void tbAttachment_FileChanged(object sender, EventArgs e)
		{
			// Builds a new FileData on each change from the control's current name and raw bytes,
			// replacing the earlier one.
			this.file = new FileData()
			{
				FileName = tbAttachment.FileName,
				Contents = tbAttachment.RawData,
			};
		}

		void tbTo_Loaded(object sender, RoutedEventArgs e)
		{
			var tb = sender as TextBox;
			// Moves keyboard focus to the To box as soon as it is loaded.
			tb.Focus();
		}

		#region Public Properties

		public bool ShowAttachment
		{
			get
			{
				// Reads only the upload control's visibility, while the setter changes both the
				// control and its label together.
				return tbAttachment.Visibility == System.Windows.Visibility.Visible;
			}
			set
			{
				tbAttachment.Visibility = lbAttachment.Visibility = (value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
			}
		}

		public string To
		{
			get
			{
				return this.tbTo.Text;
			}
			set
			{
				this.tbTo.Text = value;
			}
		}
		public string Subject
		{
			get
			{
				return this.tbSubject.Text;
			}
			set
			{
				this.tbSubject.Text = value;
			}
		}
		public string HtmlBody
		{
			get
			{
				// The rich-text body is exchanged as the editor's XmlText string.
				return rtbBody.XmlText;
			}
			set
			{
				this.rtbBody.XmlText = value;
			}
		}

		public string TextBody
		{
			get
			{
				return this.tbBody.Text;
			}
			set
			{
				this.tbBody.Text = value;
			}
		}

		public FileData File
		{
			get
			{
				return this.file;
			}
			set
			{
				// Null clears the upload display with an empty name and an empty byte array.
				// Otherwise the name and bytes are copied into the control so its display and
				// RawData match the new value. The field is stored in both cases.
				if (value == null)
				{
					tbAttachment.SetFileDataText("", new byte[] { });
				}
				else
				{
					tbAttachment.SetFileDataText(value.FileName, value.Contents);
					tbAttachment.RawData = value.Contents;
					tbAttachment.FileName = value.FileName;
				}
				this.file = value;
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Only makes the chosen editor visible and never hides the other, so the other keeps
		/// whatever visibility it already has. All four text fields are then cleared, including
		/// both bodies.
		/// </summary>
		public void Setup(TextType textType)
		{
			this.textType = textType;
			switch (textType)
			{
				case TextType.Text:
					this.tbBody.Visibility = System.Windows.Visibility.Visible;
					break;
				case TextType.Html:
					this.rtbBody.Visibility = System.Windows.Visibility.Visible;
					break;
				default:
					break;
			}

			this.To = "";
			this.Subject = "";
			this.TextBody = "";
			this.HtmlBody = "";
		}

		#endregion

	}
}
