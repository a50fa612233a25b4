/*
 * Copies a table template through a DataContractSerializer round trip, so the designer edits only
 * the copy. The getter hands back whatever the designer holds, and the two data loaders are passed
 * straight through to the designer.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Designers.Reports.Templates
{
    /// <summary>
    /// Dialog that edits a table template in the template designer. It works on a copy, so the
    /// template given in is left as it was when the dialog is cancelled; after OK, TableTemplate
    /// is the edited copy.
    /// </summary>
    public partial class EditTableTemplateDialog : SilverChildWindow
    {
        /// <summary>
        /// Known types for the serializer, covering the style and the cell template subclasses a
        /// TableTemplate can hold. A type outside this list, and not otherwise known to the
        /// serializer, makes the copy fail.
        /// </summary>
        private static readonly Type[] TemplateTypes =
        {
            typeof(TableTemplateStyle), typeof(CellTextTemplate), typeof(CellFieldTemplate), typeof(CellImageTemplate), typeof(CellSpacerTemplate)
        };

        public EditTableTemplateDialog()
        {
            InitializeComponent();
            WindowTitle = "Edit Table Template";
            DefaultWindowSize = new Size(700, 500);
        }

        public TableTemplate TableTemplate
        {
            get { return templateDesigner.TableTemplate; }
            // A null value is replaced by a copy of the default template, so neither the caller's
            // object nor the default instance is ever edited directly.
            set { templateDesigner.TableTemplate = Copy(value ?? TableTemplateModel.DefaultTableTemplate); }
        }

        public IMergeDataLoader DataLoader
        {
            get { return templateDesigner.DataLoader; }
            set { templateDesigner.DataLoader = value; }
        }

        public IMergeDataLoader ImagesDataLoader
        {
            get { return templateDesigner.ImagesDataLoader; }
            set { templateDesigner.ImagesDataLoader = value; }
        }

        private static TableTemplate Copy(TableTemplate template)
        {
            // The copy is built by serializing into memory and reading the result back.
            var serializer = new DataContractSerializer(typeof(TableTemplate), TemplateTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, template);
                // The stream is rewound so ReadObject starts at the first byte that was written.
                stream.Position = 0;
                return (TableTemplate)serializer.ReadObject(stream);
            }
        }

        private void OnOkButtonClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
