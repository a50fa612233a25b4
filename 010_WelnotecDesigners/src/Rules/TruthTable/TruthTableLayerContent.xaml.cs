/*
 * Popup content for the truth-table edit layer. It passes its ISilverContext, and the
 * IMappingContext taken from that context, to descendants as an IProvider of each. The Ignore and
 * Close buttons are template parts wired in OnApplyTemplate, and their clicks are raised as plain
 * Action events. ShowTopArrow and ShowBottomArrow are set by the layout strategy and raise
 * PropertyChanged for template bindings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Designers.Common.Mapping;
using NorbeTix.UI.Contexts;
using System.ComponentModel;


namespace Welnotec.Designers.Rules.TruthTable
{
    [TemplatePart(Name="btnIgnore", Type=typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name="btnClose", Type=typeof(System.Windows.Controls.Primitives.ButtonBase))]
    public partial class TruthTableLayerContent : ContentControl, NorbeTix.UI.Providers.IProvider<IMappingContext>,
        NorbeTix.UI.Providers.IProvider<ISilverContext>, INotifyPropertyChanged
    {

        private ISilverContext context;
        private IMappingContext mappingContext;
        private bool showIgnoreButton;

        private System.Windows.Controls.Primitives.ButtonBase btnIgnore = null;
        private System.Windows.Controls.Primitives.ButtonBase btnClose = null;

        public TruthTableLayerContent(ISilverContext context, bool showIgnoreButton)
        {
            // The context is checked before InitializeComponent, so a context that cannot supply a
            // mapping context fails before any visuals are built.
            if (context == null) throw new ArgumentNullException("context");
            if (!(context is NorbeTix.UI.Providers.IProvider<IMappingContext>))
                throw new ArgumentException("Mapping context can't be obtained from provided context.", "context");

            this.showIgnoreButton = showIgnoreButton;

            InitializeComponent();
            this.context = context;
            // The mapping context is read once here; later changes inside the source context are
            // not picked up.
            mappingContext = ((NorbeTix.UI.Providers.IProvider<IMappingContext>)context).GetProvidedStuff();
        }

        public bool ShowIgnoreButton
        {
            get { return showIgnoreButton; }
        }

        private bool showTopArrow = false;
        public bool ShowTopArrow
        {
            get { return showTopArrow; }
            set
            {
                // Raises PropertyChanged only on a real change, so layout passes that set the same
                // arrow state repeatedly do not notify.
                if (showTopArrow == value) return;
                showTopArrow = value;
                OnPropertyChanged("ShowTopArrow");
            }
        }

        private bool showBottomArrow = false;
        public bool ShowBottomArrow
        {
            get { return showBottomArrow; }
            set
            {
                if (showBottomArrow == value) return;
                showBottomArrow = value;
                OnPropertyChanged("ShowBottomArrow");
            }
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var child = base.GetTemplateChild("btnIgnore") as System.Windows.Controls.Primitives.ButtonBase;
            // A template can be reapplied. The handler moves from the old part to the new one, so
            // one click never fires twice. A missing part leaves the field null.
            if (child != btnIgnore)
            {
                if (btnIgnore != null) btnIgnore.Click -= OnIgnoreButtonClick;
                btnIgnore = child;
                if (btnIgnore != null) btnIgnore.Click += OnIgnoreButtonClick;
            }

            child = base.GetTemplateChild("btnClose") as System.Windows.Controls.Primitives.ButtonBase;
            if (child != btnClose)
            {
                if (btnClose != null) btnClose.Click -= OnClosetButtonClick;
                btnClose = child;
                if (btnClose != null) btnClose.Click += OnClosetButtonClick;
            }
        }

        private void OnIgnoreButtonClick(object sender, RoutedEventArgs e)
        {
            // With no subscriber, the click is ignored.
            if (IgnoreButtonClick != null)
                IgnoreButtonClick();
        }

        private void OnClosetButtonClick(object sender, RoutedEventArgs e)
        {
            if (CloseButtonClick != null)
                CloseButtonClick();
        }

        public event Action IgnoreButtonClick;
        public event Action CloseButtonClick;

        /// <summary>
        /// Explicit implementations let descendants look up either context by type through the
        /// provider mechanism.
        /// </summary>
        IMappingContext NorbeTix.UI.Providers.IProvider<IMappingContext>.GetProvidedStuff()
        {
            return mappingContext;
        }

        ISilverContext NorbeTix.UI.Providers.IProvider<ISilverContext>.GetProvidedStuff()
        {
            return context;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
