/*
 * Edits an image cell in a report template: the merge field that supplies the image, text style,
 * horizontal alignment, background, and the default width and height. Setting Model copies three
 * values from the model's edit style into the control's notifying properties, or resets them, then
 * refreshes the field selector and the size boxes from the model. OnApplyTemplate looks up the
 * same parts and refreshes them again, so the parts end up filled whether the model or the
 * template comes first. The size boxes are plain text boxes with no binding, and DefaultWidth and
 * DefaultHeight parse their current text on every read.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Utilities;
using Welnotec.Editors.Controls;
using Welnotec.Controls;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public partial class CellImageModelEditor : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Every new value, including one from a binding, runs OnModelChanged; the default value is
        /// null.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(CellImageTemplateModel), typeof(CellImageModelEditor), new PropertyMetadata(null, OnModelChanged));

        public CellImageModelEditor()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so focus moves to the field selector only on the first
            // Loaded event.
            Loaded -= OnLoaded;

            if (fieldSelector != null)
            {
                fieldSelector.Focus();
            }
        }

        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cimage = d as CellImageModelEditor;

            if (cimage != null)
            {
                var newModel = e.NewValue as CellImageTemplateModel;
               
               // Only text attributes, horizontal alignment and background are taken from the
               // style; a null model or a null edit style takes the reset branch.
               var editStyle = newModel != null ? newModel.GetEditStyle() : null;
               
               if (editStyle != null)
               {
                   cimage.TextAttributes = editStyle.TextAttributes;
                   cimage.CellHorizontalAlignment = editStyle.HorizontalAlignment;
                   cimage.ElementBackground = editStyle.Background;
               }
               else
               {
                   cimage.TextAttributes = new LabelAttributes();
                   cimage.CellHorizontalAlignment = 0;
                   cimage.ElementBackground = null;
               }
                // The field selector and the size boxes are refreshed before FieldName is set,
                // which is safe because both read the Model directly rather than FieldName.
                cimage.UpdateFieldSelector();
                cimage.UpdateWidthAndHeight();

                // With a null model, FieldName keeps its previous value.
                if (newModel != null)
                {
                    cimage.FieldName = newModel.FieldName;
                }
            }
        }

        public CellImageTemplateModel Model
        {
            get { return (CellImageTemplateModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// Source of the image field tree; while it is null, UpdateFieldSelector leaves the
        /// selector as it is.
        /// </summary>
        public IMergeDataLoader ImagesDataLoader { get; set; }

        /// <summary>
        /// Found in OnApplyTemplate; each stays null until then, or for good when the template has
        /// no part of that name, and in that case the matching default-size property reports 75.
        /// </summary>
        private TextBox txtWidth = null;
        private TextBox txtHeight = null;
        #region Other properties
        private bool isHidden;
        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }
        #endregion

        #region Cell Content
        private MergeFieldSelector fieldSelector;
        #endregion

        #region Cell Style
        #region Text Style
        private LabelAttributes textAttributes;

        public LabelAttributes TextAttributes
        {
            get { return textAttributes; }
            set
            {
                textAttributes = value ?? new LabelAttributes();
                OnPropertyChanged("TextAttributes");
            }
        }
        #endregion Text Style

    
        #region Cell Alignment

        private TemplateHorizontalAlignment cellhorizontalAlignment;

        #endregion Cell Alignment

		#region Background Color
        private DesignerColor elementBackground;

        public DesignerColor ElementBackground
        {
            get { return elementBackground; }
            set
            {
                elementBackground = value;
                OnPropertyChanged("ElementBackground");
            }
        }
        #endregion Cell Background Color
        #endregion Cell Style

        #region Cell Properties
        private string fieldName;

        #endregion Cell Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region CellContent Properties
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        #endregion

        #region TextBox Style Properties

        #region TextAlignment
        public TemplateHorizontalAlignment CellHorizontalAlignment
        {
            get { return cellhorizontalAlignment; }
            set
            {
                cellhorizontalAlignment = value;
                // The notification name is the property name, so bindings to
                // CellHorizontalAlignment are told about changes.
                this.OnPropertyChanged("CellHorizontalAlignment");
            }
        }
        #endregion TextAlignment

        #region Size

        public int DefaultWidth
        {
            get
            {
                // Example: the text "120" returns 120, while empty text, "12.5" or a number
                // outside the int range fails TryParse, which sets the out value to 0, so the
                // fallback puts 75 back.
                int defaultWidth = 75;
                if (txtWidth == null || !Int32.TryParse(txtWidth.Text, out defaultWidth)) 
                { 
                    defaultWidth = 75;
                }
                return defaultWidth;
            }
            
        }

        public int DefaultHeight
        {
            get
            {
                int defaultHeight = 75;
                if (txtHeight == null || !Int32.TryParse(txtHeight.Text, out defaultHeight))
                {
                    defaultHeight = 75;
                }
                return defaultHeight;
            }
        }
        #endregion
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            // The template can be applied more than once, so the handler is removed from the old
            // selector before a new one is looked up.
            if (fieldSelector != null)
            {
                fieldSelector.SelectedElementChanged -= FieldSelectorChanged;
            }

            fieldSelector = this.GetTemplateChild("ColumnPicker") as MergeFieldSelector;

            if (fieldSelector != null)
            {
                fieldSelector.SelectedElementChanged += FieldSelectorChanged;

                UpdateFieldSelector();
            }

            #region Size
            txtWidth = this.GetTemplateChild("txtWidth") as TextBox;
            txtHeight = this.GetTemplateChild("txtHeight") as TextBox;

            // Runs after both boxes are found, so they show the model's defaults even when the
            // model was set before the template existed.
            UpdateWidthAndHeight();
            #endregion

         }

        #region Data Methods

        private void UpdateFieldSelector()
        {
            // All three are needed: the tree is built from ImagesDataLoader and the selected field
            // is read from Model.
            if (fieldSelector == null || Model == null || ImagesDataLoader == null)
                return;

            fieldSelector.DataModelRoot = new RootMergeEditorNodeModel(ImagesDataLoader);
            // The title is passed as null because this editor keeps only a field name.
            fieldSelector.UpdateSelection(Model.FieldName, null);
        }

        private void FieldSelectorChanged(object sender, MergeFieldSelectedArgs mergeFieldSelectedArgs)
        {
            // Only FieldName changes; the Model's own field is not written here.
            FieldName = mergeFieldSelectedArgs.FieldName;
        }

        #endregion Data Methods

        #region Cell Alignment methods & properties

        /// <summary>
        /// Writes the model's defaults as text, replacing anything typed, each time the model
        /// changes or the template is applied; with no Model the boxes keep their text.
        /// </summary>
        private void UpdateWidthAndHeight()
        {
            if (Model == null)
                return;

            if (txtWidth != null)
                txtWidth.Text = Model.DefaultWidth.ToString();

            if (txtHeight != null)
                txtHeight.Text = Model.DefaultHeight.ToString();
        }
        #endregion Cell Alignment methods & properties

     
    }
}
