/*
 * A themed color picker that shows up to three tabs (plain colors, gradients, theme brushes), each
 * switched on by a Show flag. Flags set before the template exists are stored and applied in
 * OnApplyTemplate, which finds the parts, hides disabled tabs and picks the tab matching the
 * incoming DesignerColor. Theme data for the brushes tab is built on a worker thread the first
 * time that tab is selected. OK copies the color from the selected tab's panel, Clear nulls it,
 * and OK, Cancel and Clear each set DialogResult and raise DialogClosed, but only when a handler
 * is attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Theme;
using DecisionsFramework.SL;
using System.Linq;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "ColorPanel", Type = typeof(SilverColorPanel))]
    [TemplatePart(Name = "OKButton", Type = typeof(Button))]
    [TemplatePart(Name = "CancelButton", Type = typeof(Button))]
    [TemplatePart(Name = "ClearButton", Type = typeof(Button))]
    public class SilverColorDialog : ContentControl
    {

        #region Public Constants
        /// <summary>
        /// IsWorking is true while theme data loads. ThemeDataInitialized turns true once the
        /// brushes panel has an editor context. ShowPanelBorder is true when exactly one tab is
        /// visible.
        /// </summary>
        public static readonly DependencyProperty IsWorkingProperty = DependencyProperty.Register("IsWorking", typeof(bool), typeof(SilverColorDialog), new PropertyMetadata(false, null));
        public static readonly DependencyProperty ThemeDataInitializedProperty = DependencyProperty.Register("ThemeDataInitialized", typeof(bool), typeof(SilverColorDialog), new PropertyMetadata(false, null));
        public static readonly DependencyProperty ShowPanelBorderProperty = DependencyProperty.Register("ShowPanelBorder", typeof(bool), typeof(SilverColorDialog), new PropertyMetadata(false, null));
        #endregion

        #region Public Events
        public event RoutedEventHandler DialogClosed;
        #endregion

        #region Public Properties
        public bool IsWorking
        {
            get { return (bool)GetValue(IsWorkingProperty); }
            set { SetValue(IsWorkingProperty, value); }
        }
        public bool ThemeDataInitialized
        {
            get { return (bool)GetValue(ThemeDataInitializedProperty); }
            set { SetValue(ThemeDataInitializedProperty, value); }
        }
        public bool ShowPanelBorder
        {
            get { return (bool)GetValue(ShowPanelBorderProperty); }
            set { SetValue(ShowPanelBorderProperty, value); }
        }
        #endregion

        #region Constructors
        public SilverColorDialog()
        {
            ThemeManager.SetStyleKey(this, "SilverColorDialog");
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Stays false until OK or Clear is clicked with a DialogClosed handler attached.
        /// </summary>
        private bool dialogResult;
        /// <summary>
        /// The color being edited. It is handed to the panels in OnApplyTemplate and overwritten
        /// from the selected panel on OK. It is null after Clear.
        /// </summary>
        private DesignerColor designerColor;
        /// <summary>
        /// Built once, on the first selection of the theme tab. It stays null if building fails, so
        /// the next selection tries again.
        /// </summary>
        private ThemeData themeData;
        private Button okButton;
        private Button cancelButton;
        private Button clearButton;
        private SilverColorPanel colorPanel;
        private SilverGradientPanel gradientsPanel;
        private BrushesPanel brushesPanel;
        private SilverTabControl tabControl;
        private TabItem tabColors;
        private TabItem tabGradients;
        private TabItem tabTheme;
        #endregion

        #region Exposed Properties
        public bool ShowColors
        {
            get
            {
                return showColors;
            }
            // Stores the flag and updates the panel and tab if the template is already applied.
            // Before that, OnApplyTemplate reads the stored flag.
            set
            {
                showColors = value;
                if (colorPanel != null)
                {
                    colorPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
                if (tabColors != null)
                {
                    tabColors.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public bool ShowGradients
        {
            get
            {
                return showGradients;
            }
            set
            {
                showGradients = value;
                if (gradientsPanel != null)
                {
                    gradientsPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
                if (tabGradients != null)
                {
                    tabGradients.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public bool ShowBrushes
        {
            get
            {
                return showBrushes;
            }
            set
            {
                showBrushes = value;
                if (brushesPanel != null)
                {
                    brushesPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
                if (tabTheme != null)
                {
                    tabTheme.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public bool ShowRecentColorOption
        {
            get
            {
                return this.showRecentColorOption;
            }
            // Forwarded to the color panel now if it exists, otherwise when the template is
            // applied.
            set
            {
                showRecentColorOption = value;
                if (this.colorPanel != null)
                {
                    this.colorPanel.ShowRecentColors = value;
                }
            }
        }
        public bool ShowGradientsCopyButton
        {
            get
            {
                return this.showGradientsCopyButton;
            }
            set
            {
                showGradientsCopyButton = value;
                if (this.gradientsPanel != null)
                {
                    this.gradientsPanel.ShowCopyButton = value;
                }
            }
        }
        public bool ShowClearButton
        {
            get
            {
                return showClearButton;
            }
            set
            {
                showClearButton = value;
                if (clearButton != null) clearButton.Visibility = showClearButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Every Show flag starts false, so a caller must enable at least one tab.
        /// </summary>
        private bool showClearButton = false;
        private bool showColors;
        private bool showGradients = false;
        private bool showBrushes = false;
        private bool showRecentColorOption;
        private bool showGradientsCopyButton;
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Buttons and the tab control are wired first, then the tab visibility is set, the visible
        /// tabs are counted, the panels are set up, and finally UpdateColorSelection picks the tab
        /// for the current color.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (okButton != null)
            {
                okButton.Click -= OnOkButtonClick;
            }
            okButton = GetTemplateChild("OKButton") as Button;
            if (okButton != null)
            {
                okButton.Click += OnOkButtonClick;
            }
            if (cancelButton != null)
            {
                cancelButton.Click -= OnCancelButtonClick;
            }
            cancelButton = GetTemplateChild("CancelButton") as Button;
            if (cancelButton != null)
            {
                cancelButton.Click += OnCancelButtonClick;
            }
            if (clearButton != null)
            {
                clearButton.Click -= OnClearButtonClick;
            }
            clearButton = GetTemplateChild("ClearButton") as Button;
            if (clearButton != null)
            {
                clearButton.Click += OnClearButtonClick;
                clearButton.Visibility = ShowClearButton ? Visibility.Visible : Visibility.Collapsed;
            }
            if (tabControl != null)
            {
                tabControl.SelectionChanged -= OnTabControlSelectionChanged;
            }
            tabControl = GetTemplateChild("tabControl") as SilverTabControl;
            if (tabControl != null)
            {
                tabControl.SelectionChanged += OnTabControlSelectionChanged;
            }
            // These lookups assume the template defines all three tab items, because their
            // Visibility is set without a null check.
            tabColors = GetTemplateChild("tabColors") as TabItem;
            tabColors.Visibility = ShowColors ? Visibility.Visible : Visibility.Collapsed;
            tabGradients = GetTemplateChild("tabGradients") as TabItem;
            tabGradients.Visibility = ShowGradients ? Visibility.Visible : Visibility.Collapsed;
            tabTheme = GetTemplateChild("tabTheme") as TabItem;
            tabTheme.Visibility = ShowBrushes ? Visibility.Visible : Visibility.Collapsed;
            // Every item of tabControl is treated as a TabItem. For example, with ShowColors and
            // ShowGradients true, count is 2, so headers show and there is no border. With only
            // ShowColors, count is 1, so headers hide and ShowPanelBorder becomes true.
            int count = tabControl.Items.Cast<object>().Count(item => ((TabItem)item).Visibility == Visibility.Visible);
            tabControl.ShowTabHeader = (count > 1);
            ShowPanelBorder = (count == 1);

            // Selects the first visible tab as a default. UpdateColorSelection may change this at
            // the end of the method.
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabControl.Items.Cast<object>().FirstOrDefault(item => ((TabItem)item).Visibility == Visibility.Visible));
            colorPanel = GetTemplateChild("ColorPanel") as SilverColorPanel;
            if (colorPanel != null)
            {
                colorPanel.Visibility = ShowColors ? Visibility.Visible : Visibility.Collapsed;
                colorPanel.ShowRecentColors = ShowRecentColorOption;
                // Both panels start from the dialog's current designerColor, which can be set
                // through DesignerColor before the template is applied.
                colorPanel.DesignerColor = designerColor;
            }

            gradientsPanel = GetTemplateChild("GradientsPanel") as SilverGradientPanel;
            if (gradientsPanel != null)
            {
                gradientsPanel.Visibility = ShowGradients ? Visibility.Visible : Visibility.Collapsed;
                gradientsPanel.ShowCopyButton = ShowGradientsCopyButton;
                gradientsPanel.DesignerColor = designerColor;
            }

            brushesPanel = GetTemplateChild("brushesPanel") as BrushesPanel;
            if (brushesPanel != null)
            {
                brushesPanel.Visibility = ShowBrushes ? Visibility.Visible : Visibility.Collapsed;
                
            }

            // Runs only after the tab items are found, because it selects one of them.
            UpdateColorSelection();
        }
        #endregion

        #region Private Methods
        void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selectors inside the tabs raise SelectionChanged too (it bubbles in WPF).
            if (e.OriginalSource != sender) return;
            // A selection change that only removes a tab carries no added item and is ignored.
            if (e.AddedItems.Count == 0) return;
            TabItem tab = (TabItem)e.AddedItems[0];
            if (tab == null) return;
            if (tab == tabTheme)
            {
                if (themeData == null)
                {
                    IsWorking = true;
                    // CurrentTheme is read before the worker starts, and the worker uses only this
                    // local value.
                    var currentTheme = ThemeManager.Instance.CurrentTheme;
                    SilverDispatcher.StartThread(delegate()
                    {
                        try
                        {
                            this.themeData = ThemeUtils.CreateThemeDataFromDefinition(currentTheme);
                        }
                        catch (Exception ex)
                        {
                            this.themeData = null;
                            SilverErrorPopup.ShowExeption(ex);
                        }
                        // The editor context is created and given to brushesPanel through
                        // SilverDispatcher.Send. ThemeDataInitialized is set only when theme data
                        // was built.
                        SilverDispatcher.Send(delegate()
                        {
                            if (themeData != null)
                            {
                                var context = new ThemeEditorContext(themeData, true);
                                brushesPanel.SetEditorContext(context);
                                ThemeDataInitialized = true;
                            }
                            IsWorking = false;
                        });
                    });
                }
                // This runs on every selection of the theme tab, right away, while the theme data
                // may still be loading.
                brushesPanel.DesignerColor = DesignerColor;
            }
        }

        public DesignerColor DesignerColor
        {
            get
            {
                return designerColor;
            }
            // A null value becomes a new DesignerColor, so the setter never leaves the field null.
            // Clear writes the field directly, so after Clear the getter returns null.
            set
            {
                designerColor = value ?? new DesignerColor();
                UpdateColorSelection();
            }
        }

        /// <summary>
        /// The color is read from the selected tab's panel even if no handler is attached; only
        /// DialogResult and the event depend on a subscriber.
        /// </summary>
        void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            UpdateSelectedColor();
            if (this.DialogClosed != null)
            {
                dialogResult = true;
                DialogClosed(this, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// designerColor is left unchanged, so DesignerColor still returns the value the dialog
        /// opened with.
        /// </summary>
        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.DialogClosed != null)
            {
                dialogResult = false;
                DialogClosed(this, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// Clear counts as a positive result: DialogResult is true while DesignerColor is null.
        /// </summary>
        void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            this.designerColor = null;
            if (this.DialogClosed != null)
            {
                dialogResult = true;
                DialogClosed(this, new RoutedEventArgs());
            }
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Read-only for callers. It is meaningful after DialogClosed has fired.
        /// </summary>
        public bool DialogResult
        {
            get
            {
                return dialogResult;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Selects the tab whose kind matches designerColor.Type, but only if that tab is enabled.
        /// When nothing matches, every enabled tab is set selected in the order colors, gradients,
        /// theme. For example, a LinearGradient color with ShowGradients false and only ShowColors
        /// true ends with the colors tab selected.
        /// </summary>
        void UpdateColorSelection()
        {
            bool selected = false;
            // A null color matches no kind and falls through to the enabled-tab fallback.
            if (this.designerColor == null)
            {
            }
            else if (this.designerColor.Type == ThemeGradientType.Color && ShowColors)
            {
                if (tabColors != null) tabColors.IsSelected = selected = true;
            }
            else if ((this.designerColor.Type == ThemeGradientType.LinearGradient || this.designerColor.Type == ThemeGradientType.RadialGradient) && ShowGradients)
            {
                if (tabGradients != null) tabGradients.IsSelected = selected = true;
            }
            else if (this.designerColor.Type == ThemeGradientType.ScriptBrush && ShowBrushes)
            {
                if (tabTheme != null) tabTheme.IsSelected = selected = true;
            }
            if (tabColors != null && !selected && ShowColors)
            {
                tabColors.IsSelected = true;
            }
            if (tabGradients != null && !selected && ShowGradients)
            {
                tabGradients.IsSelected = true;
            }
            if (tabTheme != null && !selected && ShowBrushes)
            {
                tabTheme.IsSelected = true;
            }
        }
        /// <summary>
        /// Only the selected tab's panel is read; with no tab selected, designerColor keeps its
        /// value.
        /// </summary>
        void UpdateSelectedColor()
        {
            if (tabColors != null && tabColors.IsSelected)
            {
                designerColor = colorPanel.DesignerColor;
            }
            else if (tabGradients != null && tabGradients.IsSelected)
            {
                designerColor = gradientsPanel.DesignerColor;
            }
            else if (tabTheme != null && tabTheme.IsSelected)
            {
                // With no theme brush chosen, LastDesignerColor is assigned through the
                // DesignerColor property, so a null becomes a new DesignerColor and the tab
                // selection is rechecked. Otherwise the brushes panel's color is written straight
                // to the field.
                if (brushesPanel.propertiesEditor.ThemeBrush == null)
                    DesignerColor = brushesPanel.LastDesignerColor;
                else
                    designerColor = brushesPanel.DesignerColor;
            }
        }
        #endregion
    }
}
