/*
 * Renders cells of a report data grid column either as a hyperlink or as templated content, and
 * builds an inline editor chosen by the bound property's type. Initialize supplies the
 * ReportColumnInfo that decides link mode and alignment, so it must run before cells are
 * generated; the non-link path reads info.Alignment without a null check. A cell holding a
 * DynamicObject makes the whole column read-only. A DynamicObject with a single "Value" pair is
 * displayed through DynamicDataGridConverter, which unwraps that pair before any earlier converter
 * runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using System.Windows.Browser;
using Welnotec.Controls;
using Welnotec.Core;
using DecisionsFramework.Design.Report;
using Welnotec.Controls.ReportDesigner;
using NorbeTix.UI.Controls.DataGrid;
using System.Reflection;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities;
using System.Windows.Data;
using System.Globalization;
using DecisionsFramework.Design.Report.Service.Comunication;
using TextAlignment = DecisionsFramework.Design.Report.TextAlignment;

namespace Welnotec.Components	
{
    public sealed class SilverDynamicDataGridColumnRenderer : ReportCustomColumn, ISilverDataGridEditableColumn, ISilverDataGridInitializableColumn
    {
        /// <summary>
        /// Null until Initialize is called; while null, the link branch is skipped.
        /// </summary>
        ReportColumnInfo info = null;

        public SilverDynamicDataGridColumnRenderer()
        {

        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (info != null && info.IsLink)
            {
                HyperlinkButton linkButton = new HyperlinkButton();
                ThemeManager.SetStyleKey(linkButton, "Link");

                if (base.Binding != null || !DesignerProperties.IsInDesignTool)
                {
                    PropertyPath path = Binding.Path;

                    if (path != null && path.Path != null)
                    {
                        // The link target comes from a "__RowLink" member on the row object, not
                        // from the column's own bound value.
                        DecisionsFramework.Utilities.Data.DataMemberAccessor accessor = DecisionsFramework.Utilities.Data.DataUtilities
                            .GetDataMemberAccessor(dataItem.GetType(), "__RowLink", false, true);

                        // Formatting with "{0}" turns a null member value into an empty string,
                        // which then skips the link setup entirely.
                        string linkString = String.Format("{0}", accessor.GetValue(dataItem));

                        if (!String.IsNullOrWhiteSpace(linkString))
                        {
                            //this is a hack to try and get the value in the link into a datagrid cell complete with display text
                            int seperatorIndex = linkString.IndexOf("|^|");

                            //if the string does not contain the split string
                            //just treat the whole thing as the link value
                            if (seperatorIndex < 0)
                            {
                                linkButton.SetBinding(ContentControl.ContentProperty, Binding);
                            }
                            else
                            {
                                // For "target|^|Label" the index is 6, so the content becomes
                                // "Label" and the link string is cut to "target".
                                linkButton.Content = linkString.Substring(seperatorIndex + "|^|".Length);
                                linkString = linkString.Substring(0, seperatorIndex);
                            }

                            try
                            {
                                // new Uri(string) needs an absolute URI; a relative or malformed
                                // string throws, the exception is discarded and NavigateUri stays
                                // unset.
                                if (!String.IsNullOrWhiteSpace(linkString))
                                    linkButton.NavigateUri = new Uri(linkString);
                            }
                            catch
                            {

                            }
                        }
                    }
                    else
                    {
                        // Without a path, the bound value serves as both the link address and its
                        // text.
                        linkButton.SetBinding(HyperlinkButton.NavigateUriProperty, Binding);
                        linkButton.SetBinding(ContentControl.ContentProperty, Binding);
                    }
                }

                // "_blank" opens the link in a new browser window.
                linkButton.TargetName = "_blank";
                linkButton.Margin = new Thickness(4);

                // Any alignment other than Left, Center or Right keeps the default horizontal
                // alignment.
                switch (info.Alignment)
                {
                    case TextAlignment.Left:
                        linkButton.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case TextAlignment.Center:
                        linkButton.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case TextAlignment.Right:
                        linkButton.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                }

                return linkButton;
            }
            else
            {
                ContentPresenter toReturn = GenerateElementInternal(cell, dataItem) as ContentPresenter;

                if (toReturn == null)
                    return null;

                toReturn.Margin = new Thickness(4);
                // With hit testing off, the presenter itself receives no mouse input.
                toReturn.IsHitTestVisible = false;
                toReturn.SetBinding(ContentPresenter.ContentProperty, Binding);

                switch (info.Alignment)
                {
                    case TextAlignment.Left:
                        toReturn.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case TextAlignment.Center:
                        toReturn.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case TextAlignment.Right:
                        toReturn.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                }

                return toReturn;
            }
        }

        private FrameworkElement GenerateElementInternal(DataGridCell cell, object dataItem)
        {
            ContentPresenter presenter = new ContentPresenter();

            try
            {
                // Reads the row's current value at the column's binding path to decide how the
                // column treats it; any failure in this probe is ignored and the cell renders
                // normally.
                DynamicObject comparer = NorbeTix.UI.Extenders.GetValue<object>(dataItem, Binding.Path.Path) as DynamicObject;

                // IsReadOnly belongs to the whole column, so after one cell holds a DynamicObject,
                // GenerateEditingElement returns null for every cell in the column.
                if (comparer != null)
                {
                    // Only a DynamicObject whose Data holds exactly one pair named "Value" gets
                    // its converter wrapped; the existing converter is kept as the inner one.
                    if (comparer.Data != null && comparer.Data.Length == 1 && comparer.Data[0].Name == "Value")
                        Binding.Converter = new DynamicDataGridConverter(Binding.Converter);

                    // If it's a dynamic object, do not allow it to be editable.
                    IsReadOnly = true;
                }
            }
            catch
            {

            }

            presenter.SetBinding(ContentPresenter.ContentProperty, Binding);
            // The content template is bound to this column's Template property, so changing
            // Template affects every generated cell.
            presenter.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding() { Source = this, Path = new PropertyPath("Template") });

            // this need to be set for auto-formatting to work
            cell.SetValue(ReportColumn.FieldNameProperty, Binding.Path.Path);
            presenter.Loaded += OnViewElementLoaded;

            return presenter;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // If it is a dynamic object, forget editing, we're done here.
            if (IsReadOnly)
                return null;

            PropertyInfo info;
            // The out PropertyInfo describes the property at the binding path; when the path does
            // not resolve to a property, no editor is built.
            Welnotec.Controls.ReportDesigner.Extenders.GetValue(dataItem, Binding.Path.Path, out info);

            if (info == null)
                return null;

            FrameworkElement editingElement = null;

            // Strings and numeric types, nullable ones included, share a text box bound through
            // the column binding.
            if (info.PropertyType == typeof(String) ||
                info.PropertyType.IsNumberOrNullableNumber())
            {
                TextBox textBox = new TextBox();
                textBox.SetBinding(TextBox.TextProperty, Binding);

                ThemeManager.SetStyleKey(textBox, "InlineEditTextBox");

                editingElement = textBox;
            }
            else if (info.PropertyType == typeof(Boolean) ||
                info.PropertyType == typeof(Boolean?))
            {
                CheckBox checkBox = new CheckBox();

                // Nullable booleans get a third, indeterminate state so that null can be shown and
                // set.
                checkBox.IsThreeState = info.PropertyType.IsNullable();
                checkBox.SetBinding(CheckBox.IsCheckedProperty, Binding);

                ThemeManager.SetStyleKey(checkBox, "CheckBox");

                editingElement = checkBox;
            }
            else if (info.PropertyType.IsEnumOrNullableEnum())
            {
                ComboBox comboBox = new ComboBox
                {
                    ItemsSource = info.PropertyType.IsNullable() ? 
                        info.PropertyType.GetGenericArguments()[0].GetEnumNames() :
                        info.PropertyType.GetEnumNames()
                };

                // A fresh binding on the same path is used with an enum-to-string converter
                // because the combo box items are names, not enum values; the column binding's own
                // converter is not applied here.
                comboBox.SetBinding(ComboBox.SelectedItemProperty, new Binding(((Binding)Binding).Path.Path) { Converter = new NorbeTix.UI.XamlConverters.EnumToStringConverter() });

                ThemeManager.SetStyleKey(comboBox, "ComboBox");

                editingElement = comboBox;
            }
            else if (info.PropertyType == typeof(DateTime) || 
                info.PropertyType == typeof(DateTime?))
            {
                DatePicker date = new DatePicker();
                date.SetBinding(DatePicker.SelectedDateProperty, Binding);

                editingElement = date;
            }
            
            // Types not matched above, such as Guid or nested objects, get no editor, and null is
            // returned.
            return editingElement;
        }

        public bool AllowEdit
        {
            get
            {
                // AllowEdit is IsReadOnly inverted, in both directions.
                return !IsReadOnly;
            }
            set
            {
                IsReadOnly = !value;
            }
        }

        public void Initialize(ReportColumnInfo columnInfo)
        {
            info = columnInfo;
        }
    }

    /// <summary>
    /// One-way converter that unwraps a DynamicObject holding a single pair named "Value" into that
    /// pair's OutputValue, then hands the result to the wrapped converter if there is one. Any
    /// other value passes through unchanged.
    /// </summary>
    public sealed class DynamicDataGridConverter : IValueConverter
    {
        IValueConverter innerConverter;

        public DynamicDataGridConverter(IValueConverter innerConverter)
        {
            this.innerConverter = innerConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DynamicObject dynObject = value as DynamicObject;

            if (dynObject != null && dynObject.Data != null && dynObject.Data.Length == 1 && dynObject.Data[0].Name == "Value")
                value = dynObject.Data[0].OutputValue;

            return innerConverter == null ? value :
                innerConverter.Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so this converter only suits display bindings.
            throw new NotSupportedException();
        }
    }
}
