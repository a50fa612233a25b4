/*
 * Displays one hint's text with close, hide and hide-all buttons, and draws the arrow toward its
 * target. Its properties raise change notifications for bindings. ShowBackground controls the
 * hover styling, and IsArrowUp with IsArrowLeft select which of four corner arrow paths is
 * visible. HintsLayoutStrategy sets those arrow flags after each arrange. The buttons find the
 * SilverLayer that hosts the view: close shuts that layer, while hide and hide-all go through
 * HintLayer to the hints service.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Hints;
using Welnotec.Host.LocalServices;
#region Welnotec.Host.Views

namespace Welnotec.Host.Views
{
    public partial class HintView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards; HintLayer.OnAfterClose passes it
        /// back to the service.
        /// </summary>
        internal AbstractHintData Hint { get; private set; }
        /// <summary>
        /// Hide(string) uses this id to hide the hint on the server and drop it from the service's
        /// list.
        /// </summary>
        internal string HintId { get { return Hint.HintID; } }

        private string hintText = string.Empty;
        /// <summary>
        /// Template parts kept so their Click handlers can be detached when the template changes.
        /// </summary>
        private ButtonBase btnClose = null, btnHide = null, btnHideAll = null;
        private TextBlock label = null;

        private bool showBackground = false;
        private bool isArrowLeft = true;
        private bool isArrowUp = true;

        /// <summary>
        /// A null hint throws at once, before the template is initialised. The text is copied from
        /// the hint after InitializeComponent.
        /// </summary>
        public HintView(AbstractHintData hint)
        {
            if (hint == null)
                throw new ArgumentNullException("hint");

            this.InitializeComponent();

            this.Hint = hint;
            this.HintText = this.Hint.Hint;
        }

        #region Properties

        public string HintText
        {
            get { return this.hintText; }

            // Raises PropertyChanged only when the text actually changes.
            set { this.ChangeProperty(ref this.hintText, value, "HintText"); }
        }

        public bool ShowBackground
        {
            get { return this.showBackground; }

            set
            {
                // One change notifies every dependent property, so bindings to the derived brushes
                // and visibilities refresh together.
                this.ChangeProperty(
                    ref this.showBackground,
                    value,
                    "ShowBackground",
                    "NormalPathVisibility",
                    "BackgroundVisibility",
                    "BackgroundInvertVisibility",
                    "PathStroke",
                    "LabelForeground");
            }
        }

        /// <summary>
        /// Visible only while hovered; BackgroundInvertVisibility is its exact opposite.
        /// </summary>
        public Visibility BackgroundVisibility
        {
            get { return (this.ShowBackground ? Visibility.Visible : Visibility.Collapsed); }
        }

        public Visibility BackgroundInvertVisibility
        {
            get { return (this.ShowBackground ? Visibility.Collapsed : Visibility.Visible); }
        }

        public Brush PathStroke
        {
            // A new opaque brush is built on every read, chosen by ShowBackground.
            get { return (this.ShowBackground ? new SolidColorBrush(Color.FromArgb(255, 36, 36, 36)) : new SolidColorBrush(Color.FromArgb(255, 204, 0, 0))); }
        }

        public Brush LabelForeground
        {
            get { return (this.ShowBackground ? new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)) : new SolidColorBrush(Color.FromArgb(255, 204, 0, 0))); }
        }

        public bool IsArrowUp
        {
            get { return this.isArrowUp; }
            set
            {
                // Changing either direction invalidates all four corner visibilities, because each
                // one depends on both flags.
                this.ChangeProperty(
                    ref this.isArrowUp,
                    value,
                    "IsArrowUp",
                    "TopLeftPathVisibility",
                    "TopRightPathVisibility",
                    "BottomLeftPathVisibility",
                    "BottomRightPathVisibility");
            }
        }

        public bool IsArrowDown { get { return !this.IsArrowUp; } }

        public bool IsArrowLeft
        {
            get { return this.isArrowLeft; }
            set
            {
                this.ChangeProperty(
                    ref this.isArrowLeft,
                    value,
                    "IsArrowLeft",
                    "TopLeftPathVisibility",
                    "TopRightPathVisibility",
                    "BottomLeftPathVisibility",
                    "BottomRightPathVisibility");
            }
        }

        public bool IsArrowRight { get { return !this.IsArrowLeft; } }

        /// <summary>
        /// For any pair of flags exactly one corner is Visible. For example, up and right shows
        /// only TopRightPathVisibility.
        /// </summary>
        public Visibility TopLeftPathVisibility
        {
            get { return (this.IsArrowLeft && this.IsArrowUp ? Visibility.Visible : Visibility.Collapsed); }
        }

        public Visibility TopRightPathVisibility
        {
            get { return (this.IsArrowRight && this.IsArrowUp ? Visibility.Visible : Visibility.Collapsed); }
        }

        public Visibility BottomLeftPathVisibility
        {
            get { return (this.IsArrowLeft && this.IsArrowDown ? Visibility.Visible : Visibility.Collapsed); }
        }

        public Visibility BottomRightPathVisibility
        {
            get { return (this.IsArrowRight && this.IsArrowDown ? Visibility.Visible : Visibility.Collapsed); }
        }
        #endregion Properties

        /// <summary>
        /// Looks the template parts up again on each template application. Handlers are swapped
        /// only when a part instance changed, so the same button is never subscribed twice and an
        /// old button stops calling back. A missing part stays null and gets no handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.label = this.GetTemplateChild("label") as TextBlock;

            ButtonBase newbtnClose = this.GetTemplateChild("btnClose") as ButtonBase;
            if (newbtnClose != this.btnClose)
            {
                if (this.btnClose != null)
                    this.btnClose.Click -= this.OnCloseButtonClick;

                this.btnClose = newbtnClose;

                if (this.btnClose != null)
                    this.btnClose.Click += this.OnCloseButtonClick;
            }

            ButtonBase newbtnHide = this.GetTemplateChild("btnHideHint") as ButtonBase;
            if (newbtnHide != this.btnHide)
            {
                if (this.btnHide != null)
                    this.btnHide.Click -= this.OnHideButtonClick;

                this.btnHide = newbtnHide;

                if (this.btnHide != null)
                    this.btnHide.Click += this.OnHideButtonClick;
            }

            ButtonBase newbtnHideAll = this.GetTemplateChild("btnHideAll") as ButtonBase;
            if (newbtnHideAll != this.btnHideAll)
            {
                if (this.btnHideAll != null)
                    this.btnHideAll.Click -= this.OnHideAllButtonClick;

                this.btnHideAll = newbtnHideAll;

                if (this.btnHideAll != null)
                    this.btnHideAll.Click += this.OnHideAllButtonClick;
            }
        }

        #region Events

        /// <summary>
        /// Closes the host layer without telling the hints service to hide the hint. For a
        /// HintLayer, closing still reports the hint back through OnAfterClose. Nothing happens
        /// when no layer is found.
        /// </summary>
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            SilverLayer layer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<SilverLayer>(this);
            if (layer != null)
            {
                if (layer is HintLayer)
                    ((HintLayer)layer).Close();
                else
                    layer.Close();
            }
        }

        /// <summary>
        /// Hides only this hint through the service; a host that is not a HintLayer shows an error
        /// dialog instead.
        /// </summary>
        private void OnHideButtonClick(object sender, RoutedEventArgs e)
        {
            SilverLayer layer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<SilverLayer>(this);

            if (layer is HintLayer)
                ((HintLayer)layer).Hide();
            else
                MessageDialog.Error("Hint Service Error", "Hint Layer not found.");
        }

        /// <summary>
        /// Hides every hint through the service, which clears the service's handler and removes all
        /// hint layers.
        /// </summary>
        private void OnHideAllButtonClick(object sender, RoutedEventArgs e)
        {
            SilverLayer layer = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<SilverLayer>(this);

            if (layer is HintLayer)
                ((HintLayer)layer).HideAll();
            else
                MessageDialog.Error("Hint Service Error", "Hint Layer not found.");
        }

        #endregion Events

        #region INotifyPropertyChanged Members

        /// <summary>
        /// This event is raised whenever a property of the object changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method raises the PropertyChanged event with the provided property name.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is read twice, so a listener removed between the check and the call is
            // not guarded against.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This method stores the specified value in the provided property reference, and then
        /// raises the PropertyChanged event for each of the provided propertyNames.
        /// </summary>
        private bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            // Uses object.Equals, so two nulls count as equal and raise nothing. Example: setting
            // IsArrowUp from true to false stores false, raises five notifications and returns
            // true; setting it to true again when it is already true returns false silently. A
            // null name list is treated as empty.
            if (!object.Equals(property, value))
            {
                property = value;
                if (this.PropertyChanged != null)
                {
                    foreach (string pn in (propertyNames ?? new string[0]))
                        OnPropertyChanged(pn);
                }
                return true;
            }
            else
                return false;
        }
        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Turns on the hover styling and also sets the label brush directly, skipping the change
        /// when the template has no label.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            ShowBackground = true;

            if (this.label != null)
                this.label.Foreground = new SolidColorBrush(Color.FromArgb(255, 226, 236, 244));
        }

        /// <summary>
        /// Restores the non-hover state and sets a separate brush on the label.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ShowBackground = false;

            if (this.label != null)
                this.label.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 40, 40));
        }

        #region Internal Helpers

        /// <summary>
        /// Called by HintsLayoutStrategy after every arrange; only real changes raise
        /// notifications.
        /// </summary>
        internal void UpdateArrow(bool isUp, bool isLeft)
        {
            IsArrowUp = isUp;
            IsArrowLeft = isLeft;
        }

        #endregion Internal Helpers
    }
}
#endregion Welnotec.Host.Views
