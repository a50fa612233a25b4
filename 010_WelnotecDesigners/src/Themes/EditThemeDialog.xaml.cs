/*
 * Child window for editing a theme. InitializeAsync builds ThemeData from the theme's definition
 * by name, wraps it in a ThemeEditorContext and hands that context to the device profile, brush,
 * font, image and constant panels. Choosing a tab stores its header in the Tag of the Add, Delete
 * and Edit buttons, and each click handler switches on that tag to run a color or gradient action.
 * Color and gradient changes go through small EditThemeElement dialogs or confirmation prompts and
 * reach the shared editorContext only on a positive answer. Save, or the Enter key, completes the
 * device profile edit, passes the theme id, name and data to the constructor's callback and closes
 * the dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.Services.Theme;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework;
using DecisionsFramework.SL;

using DecisionsFramework.ServiceLayer.ProcessData;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using System.Windows.Browser;
using SilverTreeNode = NorbeTix.UI.Controls.Timber.SilverNode;
using DecisionsFramework.ServiceLayer.Services.Context;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
namespace Welnotec.Designers.Themes
{
    public partial class EditThemeDialog : SilverChildWindow, IPersistPopupSize
    {
        /// <summary>
        /// Identifier handed back unchanged to processAction on save.
        /// </summary>
        private string themeId;
        /// <summary>
        /// Theme name used to build the theme data from its definition, passed to the images panel
        /// and handed back to processAction on save.
        /// </summary>
        private string themeName;
        /// <summary>
        /// Callback invoked on save with the theme id, theme name and edited ThemeData; the cancel
        /// path never calls it.
        /// </summary>
        private Action<string, string, ThemeData> processAction;
        /// <summary>
        /// Shared editor state; it stays null until the dispatched setup in InitializeAsync runs,
        /// so the button handlers depend on that having happened first.
        /// </summary>
        private ThemeEditorContext editorContext;

        /// <summary>
        /// Only stores its arguments and builds the UI; theme data is loaded later by
        /// InitializeAsync. The default window size is 550 by 500.
        /// </summary>
        public EditThemeDialog(Action<string, string, ThemeData> processAction, string themeId, string themeName)
        {
            DefaultWindowSize = new Size(550, 500);
            this.themeId = themeId;
            this.themeName = themeName;
            this.processAction = processAction;
            InitializeComponent();
            Closing += OnEditThemeDialogClosing;
        }

        /// <summary>
        /// Unhooks itself before closing the device profiles panel, so the panel is closed once
        /// even if Closing is raised again.
        /// </summary>
        void OnEditThemeDialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Closing -= OnEditThemeDialogClosing;
            deviceProfilesPanel.Close();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Convert.ToString gives the Key enum member name, so the cases below compare names
            // such as "Enter".
            string key = Convert.ToString(e.Key);

            switch (key)
            {
                case "Enter":
                case "Return": // WPF's name for the same key
                    // Enter takes the same save path as the Save button, passing the key event as
                    // its arguments.
                    OnSaveButtonClick(this, e);
                    break;
            }
        }
        
        /// <summary>
        /// Completes the device profile edit with Save before handing the theme data to the
        /// callback, then closes with a true result. The cast requires DevicesEditorContext to be a
        /// GeneratorBasedContextProvider.
        /// </summary>
        void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            ((GeneratorBasedContextProvider) editorContext.DevicesEditorContext).EditComplete(EditCompleteType.Save);
            processAction(themeId, themeName, editorContext.ThemeData);
            DialogResult = true;
        }

        /// <summary>
        /// Completes the device profile edit with Cancel and closes with a false result, without
        /// calling processAction.
        /// </summary>
        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            ((GeneratorBasedContextProvider) editorContext.DevicesEditorContext).EditComplete(EditCompleteType.Cancel);
            DialogResult = false;
        }

        /// <summary>
        /// Dispatches on the tab header that OnTabControlSelectionChanged stored in btnAdd.Tag. A
        /// null tag means the current tab has no add action, and tags other than "Colors" and
        /// "Gradients" fall through without action.
        /// </summary>
        void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            if (btnAdd.Tag == null)
                return;

            string cat = (string)btnAdd.Tag;
            if (cat == null) return;
            switch (cat)
            {
                case "Colors":
                    AddColor();
                    break;
                case "Gradients":
                    AddGradient();
                    break;
            }
        }

        /// <summary>
        /// Same tag dispatch as OnAddButtonClick, routed to the delete actions for the selected
        /// color or gradient.
        /// </summary>
        void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            if (btnDelete.Tag == null)
                return;

            string cat = (string)btnDelete.Tag;
            if (cat == null) return;
            switch (cat)
            {
                case "Colors":
                    DeleteSelectedColor();
                    break;
                case "Gradients":
                    DeleteSelectedGradient();
                    break;
            }
        }

        /// <summary>
        /// Same tag dispatch, routed to the edit dialogs for the selected color or gradient.
        /// </summary>
        void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            if (btnEdit.Tag == null)
                return;

            string cat = (string)btnEdit.Tag;
            if (cat == null) return;
            switch (cat)
            {
                case "Colors":
                    EditSelectedColor();
                    break;
                case "Gradients":
                    EditSelectedGradient();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the Add, Delete and Edit buttons for the newly selected tab. Each button is
        /// first collapsed with its tag cleared, then tagged with the header when the header is
        /// "Colors", "Gradients" or "Icons". Add becomes visible for those tabs outright, while
        /// Delete and Edit stay hidden unless ShouldShowDeleteButton or ShouldShowEditButton allows
        /// them. For example, switching to "Gradients" with no gradient selected shows only Add,
        /// and switching to any other header hides all three.
        /// </summary>
        void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The lists and combo boxes in the tabs raise SelectionChanged too (it bubbles in WPF).
            if (e.OriginalSource != sender)
                return;
            // Each button block is guarded by a null check, so the handler copes with being called
            // before that button field is set.
            if (btnAdd != null)
            {
                btnAdd.Visibility = Visibility.Collapsed;
                btnAdd.Tag = null;

                if (e.AddedItems.Count == 0)
                    return;

                // The first added item is the newly selected tab, and its header is cast to a
                // plain string title.
                var item = (TabItem)e.AddedItems[0];
                if (item == null) return;
                var header = (string)item.Header;
                if (header == null) return;
                if (new[] {"Colors", "Gradients", "Icons"}.Contains(header))
                {
                    btnAdd.Visibility = Visibility.Visible;
                    btnAdd.Tag = header;
                }
            }

            if (btnDelete != null)
            {
                btnDelete.Visibility = Visibility.Collapsed;
                btnDelete.Tag = null;
                var item = (TabItem)e.AddedItems[0];
                if (item == null) return;
                var header = (string)item.Header;
                if (header == null) return;
                if (new[] { "Colors", "Gradients", "Icons" }.Contains(header))
                {
                    btnDelete.Tag = header;
                    // The tag is set before visibility because ShouldShowDeleteButton reads the
                    // tag it has just been given.
                    btnDelete.Visibility = ShouldShowDeleteButton ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            if (btnEdit != null)
            {
                btnEdit.Visibility = Visibility.Collapsed;
                btnEdit.Tag = null;
                var item = (TabItem)e.AddedItems[0];
                if (item == null) return;
                var header = (string)item.Header;
                if (header == null) return;
                if (new[] { "Colors", "Gradients", "Icons" }.Contains(header))
                {
                    btnEdit.Tag = header;
                    // Same ordering: ShouldShowEditButton reads the tag set on the line before.
                    btnEdit.Visibility = ShouldShowEditButton ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// True only when the tag is "Colors" or "Gradients", that panel's list has a selected item
        /// and its ShowSelectedItemOptions is on; any other tag, including "Icons", gives false.
        /// </summary>
        private bool ShouldShowDeleteButton
        {
            get
            {
                if(btnDelete == null) return false;
                if(btnDelete.Tag == null) return false;

                string btnTag = (string) btnDelete.Tag;

                if (btnTag == "Colors" && colorsPanel.ColorList.SelectedItem != null && colorsPanel.ShowSelectedItemOptions)
                    return true;
                else if (btnTag == "Gradients" && gradientsPanel.GradientList.SelectedItem != null && gradientsPanel.ShowSelectedItemOptions)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Same rule as ShouldShowDeleteButton, applied to btnEdit and its tag.
        /// </summary>
        private bool ShouldShowEditButton
        {
            get
            {
                if (btnEdit == null) return false;
                if (btnEdit.Tag == null) return false;

                string btnTag = (string)btnEdit.Tag;

                if (btnTag == "Colors" && colorsPanel.ColorList.SelectedItem != null && colorsPanel.ShowSelectedItemOptions)
                    return true;
                else if (btnTag == "Gradients" && gradientsPanel.GradientList.SelectedItem != null && gradientsPanel.ShowSelectedItemOptions)
                    return true;

                return false; 
            }
        }

        /// <summary>
        /// Setting the context raises a property change named "EditorContext" for anything bound to
        /// it.
        /// </summary>
        public ThemeEditorContext EditorContext
        {
            get
            {
                return editorContext;
            }
            set
            {
                editorContext = value;
                OnPropertyChanged("EditorContext");
            }
        }

        /// <summary>
        /// Builds ThemeData from the definition named by themeName. When that yields null the
        /// method returns early and the panels never receive a context. Otherwise all control work
        /// is passed to SilverDispatcher.Send rather than done directly in this worker-based call.
        /// </summary>
        public void InitializeAsync(IBackgroundWorker worker)
        {
            ThemeServiceClient service = new ThemeServiceClient();
            ThemeData themeData = ThemeUtils.CreateThemeDataFromDefinition(themeName);
            
            if (themeData == null) return;

            // EditorContext is assigned before the panels read it back through the property, and
            // the list selection subscriptions follow the panel setup.
            SilverDispatcher.Send(delegate
            {
                EditorContext = new ThemeEditorContext(themeData);
                deviceProfilesPanel.SetEditorContext(EditorContext.DevicesEditorContext);
                brushesPanel.SetEditorContext(EditorContext);
                fontsPanel.SetEditorContext(EditorContext);
                // The images panel also receives the theme name alongside the context.
                imagesPanel.SetEditorContext(EditorContext, themeName);
                constantsPanel.SetEditorContext(EditorContext);
                SubscribeToEvents();
            });
        }

        /// <summary>
        /// Selection listeners are attached only to panels whose ShowSelectedItemOptions is on, the
        /// same condition that ShouldShowDeleteButton and ShouldShowEditButton check.
        /// </summary>
        void SubscribeToEvents()
        {
            if (colorsPanel.ShowSelectedItemOptions)
                colorsPanel.ColorList.SelectionChanged += OnColorSelected;

            if (gradientsPanel.ShowSelectedItemOptions)
                gradientsPanel.GradientList.SelectionChanged += OnGradientSelected;
        }

        /// <summary>
        /// Opens a create dialog around a color panel with recent colors hidden. The result is read
        /// in the Closed handler rather than after Show, and only a true DialogResult adds
        /// panel.DesignerColor to the theme.
        /// </summary>
        void AddColor()
        {
            var dialog = new EditThemeElement { WindowTitle = "Create Color" };
            var panel = new SilverColorPanel
            {
                ShowRecentColors = false
            };
            dialog.EditorContent = panel;

            dialog.Closed += delegate
            {
                if (dialog.DialogResult == true)
                {
                    editorContext.AddThemeColor(panel.DesignerColor);
                }
            };

            dialog.Show();
        }

        /// <summary>
        /// Prefills the color panel with the selected color. On a true result it updates the theme
        /// color under the name captured when the dialog was opened.
        /// </summary>
        void EditSelectedColor()
        {
            var selectedIndex = colorsPanel.ColorList.SelectedIndex;
            // With no selection there is nothing to edit.
            var selectedColor = (SilverThemeColor)colorsPanel.ColorList.SelectedItem;
            if (selectedColor == null) return;

            var dialog = new EditThemeElement { WindowTitle = "Edit Color" };
            var panel = new SilverColorPanel
            {
                ShowRecentColors = false,
                DesignerColor = selectedColor.DesignerColor
            };
            dialog.EditorContent = panel;

            dialog.Closed += delegate
            {
                if (dialog.DialogResult == true)
                {
                    editorContext.UpdateThemeColor(selectedColor.Name, panel.DesignerColor);
                }
            };

            dialog.Show();
        }

        /// <summary>
        /// A color that CanRemoveColor reports as still referenced elsewhere in the theme is
        /// refused with a message. Otherwise the confirmation prompt is queued through
        /// SilverDispatcher.Send with the selected index and the color name.
        /// </summary>
        void DeleteSelectedColor()
        {
            int currentColorIndex = colorsPanel.ColorList.SelectedIndex;

            SilverThemeColor themeColor = (SilverThemeColor)colorsPanel.ColorList.SelectedItem;
            if (themeColor == null) return;

            string colorKey = themeColor.Name;

            if (EditorContext.CanRemoveColor(colorKey))
            {
                SilverDispatcher.Send(ConfirmColorRemoval, currentColorIndex, colorKey);
            }
            else
            {
                MessageDialog.Show("Cannot delete selected color. It is referenced by another element in theme.", MessageDialogIcon.Exclamation);
            }
        }

        /// <summary>
        /// Removes the color by name only when the user answers Yes; No leaves the theme unchanged.
        /// </summary>
        void ConfirmColorRemoval(int currentColorIndex, string colorKey)
        {
            MessageDialog.Question("Are you sure you want to delete selected color?", MessageDialogButton.YesNo, delegate(MessageDialogBase sender, MessageDialogEventArgs args)
            {
                if (args.MessageDialogResult == MessageDialogButton.Yes)
                {
                    editorContext.RemoveThemeColor(colorKey);
                }
            });
        }

        /// <summary>
        /// Shows Delete and Edit as soon as a color is selected. A change that only removes the
        /// selection returns early and leaves their visibility as it was.
        /// </summary>
        void OnColorSelected(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            btnDelete.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same create flow as AddColor, using a gradient panel whose DesignerColor value is added
        /// as a theme gradient.
        /// </summary>
        void AddGradient()
        {
            var dialog = new EditThemeElement { WindowTitle = "Create Gradient" };
            var panel = new SilverGradientPanel();
            dialog.EditorContent = panel;

            dialog.Closed += delegate
            {
                if (dialog.DialogResult == true)
                {
                    editorContext.AddThemeGradient(panel.DesignerColor);
                }
            };

            dialog.Show();
        }

        /// <summary>
        /// Mirrors DeleteSelectedColor: CanRemoveGradient decides between a refusal message and a
        /// queued confirmation for the gradient name.
        /// </summary>
        void DeleteSelectedGradient()
        {
            int currentIndex = gradientsPanel.GradientList.SelectedIndex;
            ThemeGradient gradient = (ThemeGradient)gradientsPanel.GradientList.SelectedItem;
            if (gradient == null) return;

            string gradientKey = gradient.Name;

            if (EditorContext.CanRemoveGradient(gradientKey))
            {
                SilverDispatcher.Send(ConfirmGradientRemoval, currentIndex, gradientKey);
            }
            else
            {
                MessageDialog.Show("Cannot delete selected gradient. It is referenced by another element in theme.", MessageDialogIcon.Exclamation);
            }
        }

        /// <summary>
        /// Mirrors EditSelectedColor, prefilling a gradient panel and updating the gradient under
        /// its captured name on a true result.
        /// </summary>
        void EditSelectedGradient()
        {
            var selectedIndex = gradientsPanel.GradientList.SelectedIndex;
            var selectedGradient = (SilverThemeGradient)gradientsPanel.GradientList.SelectedItem;
            if (selectedGradient == null) return;

            var dialog = new EditThemeElement { WindowTitle = "Edit Gradient" };
            var panel = new SilverGradientPanel
            {
                DesignerColor = selectedGradient.DesignerColor
            };
            dialog.EditorContent = panel;

            dialog.Closed += delegate
            {
                if (dialog.DialogResult == true)
                {
                    editorContext.UpdateThemeGradient(selectedGradient.Name, panel.DesignerColor);
                }
            };

            dialog.Show();
        }

        /// <summary>
        /// Removes the gradient by name only when the user answers Yes.
        /// </summary>
        void ConfirmGradientRemoval(int currentIndex, string gradientKey)
        {
            MessageDialog.Question("Are you sure you want to delete selected gradient?", MessageDialogButton.YesNo, delegate(MessageDialogBase sender, MessageDialogEventArgs args)
            {
                if (args.MessageDialogResult == MessageDialogButton.Yes)
                {
                    editorContext.RemoveThemeGradient(gradientKey);
                }
            });
        }

        /// <summary>
        /// Gradient counterpart of OnColorSelected, with the same early return when nothing is
        /// newly selected.
        /// </summary>
        void OnGradientSelected(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            btnDelete.Visibility = Visibility.Visible;
            btnEdit.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fixed identifier shared by every instance of this dialog.
        /// </summary>
        public string WindowId
        {
            get { return "EditThemeDialog"; }
        }
    }
}
