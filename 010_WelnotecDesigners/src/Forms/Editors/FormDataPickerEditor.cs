/*
 * Extends the string property editor with a link-style button, shown under the base editor's
 * content, that fills the value with a path picked from the surrounding form's data. The
 * constructor rebuilds the layout and hooks a one-time Loaded handler. Only after loading does the
 * editor know its form, and the button stays hidden unless that form has custom input data or data
 * flows. Clicking the button opens a DataDefinitionPicker over a FormDataDummyMappingContext for
 * that form, seeded with the current value. The chosen path is written back only when the picker
 * closes with a true result.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using Welnotec.Editors;
using Welnotec.Designers.Common.Mapping.Editors;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Forms.Editors
{
    public class FormDataPickerEditor : StringEditor
    {
        #region Fields

        private ISilverForm form;
        private Button moreDataButton;

        #endregion
        #region [Constructor] Default

        public FormDataPickerEditor()
        {
            Grid root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition()
                                            {
                                                Width = new GridLength(1, GridUnitType.Star)
                                            });
            root.RowDefinitions.Add(new RowDefinition()
                                        {
                                            Height = GridLength.Auto
                                        });
            root.RowDefinitions.Add(new RowDefinition()
                                        {
                                            Height = GridLength.Auto
                                        });

            // The base editor's content is detached before it is placed in row 0, because a WPF
            // element can have only one logical parent and adding it to the grid while it is still
            // Content would fail.
            FrameworkElement original = this.Content as FrameworkElement;
            this.Content = null;
            if (original != null)
            {
                Grid.SetRow(original, 0);
                root.Children.Add(original);
            }

            this.moreDataButton = new Button()
                                        {
                                            HorizontalAlignment = HorizontalAlignment.Left,
                                            VerticalAlignment = VerticalAlignment.Center,
                                            Height = 18,
                                            ClickMode = System.Windows.Controls.ClickMode.Release
                                        };
            this.moreDataButton.Click += new RoutedEventHandler(this.OnPickButtonClick);
            // Starts collapsed; the Loaded handler decides visibility, because the form is not
            // known until then.
            this.moreDataButton.Visibility = Visibility.Collapsed;
            TranslationHelper.SetTranslationKey(this.moreDataButton, "pick from data");
            this.moreDataButton.Padding = new Thickness(0);
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.moreDataButton, "ButtonAsLink");
            Grid.SetRow(this.moreDataButton, 1);
            root.Children.Add(this.moreDataButton);

            this.Content = root;
            this.Loaded += new RoutedEventHandler(this.OnFormDataPickerEditorLoaded);
        }
        private void OnFormDataPickerEditorLoaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so the form lookup and the visibility check run on the
            // first load only.
            this.Loaded -= new RoutedEventHandler(this.OnFormDataPickerEditorLoaded);

            this.form = this.GetProvidedStuff<ISilverForm>();

            bool enabled =
                (this.form != null && (
                    !ArrayUtilities.IsEmpty(this.form.CustomInputData) ||
                    !ArrayUtilities.IsEmpty(this.form.DataFlows)));
            this.moreDataButton.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region [Event Handler] PickButton.Click

        private void OnPickButtonClick(object sender, RoutedEventArgs e)
        {
            // Reached only while the button is visible, which requires a form to have been found
            // on load.
            DataDefinitionPicker picker = new DataDefinitionPicker(new FormDataDummyMappingContext(this.form.CustomInputData, this.form.DataFlows), this.GetValue<string>(),DataDescriptionType.READ);
            picker.Closed += delegate(object s, EventArgs a)
            {
                if (picker.DialogResult.HasValue && picker.DialogResult.Value)
                    this.SetValue(picker.SelectedPath);
            };
            picker.Show();
        }

        #endregion
    }
}
