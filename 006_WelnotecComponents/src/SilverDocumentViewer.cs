/*
 * Provides a form component that draws only a bordered text placeholder: a label in the designer,
 * and a notice in runtime or preview. It takes either a static DocumentId or a DataName published
 * through InputData as a string input, and StaticInput chooses between the two. Design validation
 * warns when DataName is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components
{
    
    public class SilverDocumentViewer : ContentBase<ScrollViewer>, ISilverFormDataConsumer
    {
        private string dataName;
        private string documentId;
        private bool staticInput;



        [PropertyClassification(12, "Data Name", new string[] { "Common Properties" })]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            // Null is normalised to an empty string in both the getter and the setter, so readers
            // of DataName never get null.
            get { return dataName ?? string.Empty; }
            set
            {
                dataName = value ?? string.Empty;
                OnPropertyChanged("DataName");
            }
        }

        [WritableValue]
        [PropertyClassification(11, "Document Id", new[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public string DocumentId
        {
            get { return documentId; }
            set
            {
                documentId = value;
                OnPropertyChanged("DocumentId");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Static Input", new[] { "Common Properties" })]
        public bool StaticInput
        {
            get { return staticInput; }
            // Also notifies DocumentId and DataName because their PropertyHiddenByValue attributes
            // depend on this flag.
            set
            {
                staticInput = value;
                OnPropertyChanged("StaticInput");
                OnPropertyChanged("DocumentId");
                OnPropertyChanged("DataName");
            }
        }



        public SilverDocumentViewer()
            : base(new Size(300, 200))
        {
        }

        public override void Initialize()
        {
            
            Border border = new Border();
            border.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 135, 206, 250));
            border.BorderThickness = new Thickness(1);
            border.VerticalAlignment = VerticalAlignment.Stretch;
            border.HorizontalAlignment = HorizontalAlignment.Stretch;
            TextBlock text = new TextBlock();
            text.Text = "[Document Viewer]";
            text.TextWrapping = TextWrapping.Wrap;
            border.Child = text;


            this.Content = border;

            // In runtime or preview the label is replaced by a notice, so no document content is
            // rendered by this control.
            if ((this.IsInRuntimeMode) || (this.IsInPreviewMode))
                text.Text = "Document Viewer View is only available in HTML portal";
        }

        public DataDescription[] InputData
        {
            get
            {
                // Returns one string input named after DataName, or null when DataName is empty or
                // StaticInput is set, so a static viewer declares no inputs.
                if (!String.IsNullOrEmpty(DataName) && !staticInput)
                    return new[] { new DataDescription((DecisionsNativeType)typeof(string), dataName, false, false, true) };
                return null;
            }
        }

        public void ConsumeData(IDictionary<string, Object> data)
        {
               
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // Checked whatever StaticInput is, and reported only as a warning tied to the DataName
            // property.
            if (String.IsNullOrEmpty(DataName))
                issues.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Warning, "DataName"));
            return issues.ToArray();
        }

    }
}
