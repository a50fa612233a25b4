/*
 * Provides a print-layout marker that produces a page break when a form is exported for printing.
 * Export returns an ExportPageBreak whatever the context, and Initialize collapses the control
 * unless it is in design mode. The sizing overrides fix its designer footprint and hide every
 * sizing property from the property editor.
 */
namespace Welnotec.Components.Page.Printing
{
    using System.Windows.Controls;
    using NorbeTix.UI.Forms;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Page;
    using DecisionsFramework.Design.Page.Layouts;
    using DecisionsFramework.Design.Properties;
    using NorbeTix.UI.Export;
    
    /// <summary>
    /// Specifies that the element can be dropped onto a container that accepts <see cref="SilverFormComponentBase"/> as a child element(s).
    /// </summary>
    [WritableAttribute]
    public partial class PageBreakControl : SilverFormComponentBase, IPrintExport
    {
        #region IPrintExport Members

        /// <summary>
        /// The context is not consulted; each call returns a new page-break element.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            return new ExportPageBreak();
        }
        #endregion
        #region Constructor

        public PageBreakControl()
        {
            this.InitializeComponent();
        }

        #endregion
        #region Methods

        public override void Initialize() 
        {
            base.Initialize();
            
            // Outside design mode the marker is collapsed and takes no layout space, so its effect
            // comes through Export.
            if (!base.IsInDesignMode)
                this.Visibility = System.Windows.Visibility.Collapsed;
        }

        #region Sizing

        /// <summary>
        /// Width is fixed at 100 and height at 20; the empty setters discard any assigned value, so
        /// the marker cannot be resized.
        /// </summary>
        [PropertyHidden]
        public override double RequestedWidth
        {
            get { return 100; }
            set { }
        }

        [PropertyHidden]
        public override double RequestedHeight
        {
            get { return 20; }
            set { }
        }

        /// <summary>
        /// This and the following min/max overrides pass straight through to the base and only add
        /// PropertyHidden.
        /// </summary>
        [PropertyHidden]
        public override double RequestedMaxHeight
        {
            get
            {
                return base.RequestedMaxHeight;
            }
            set
            {
                base.RequestedMaxHeight = value;
            }
        }

        [PropertyHidden]
        public override double RequestedMinHeight
        {
            get
            {
                return base.RequestedMinHeight;
            }
            set
            {
                base.RequestedMinHeight = value;
            }
        }

        [PropertyHidden]
        public override double RequestedMaxWidth
        {
            get
            {
                return base.RequestedMaxWidth;
            }
            set
            {
                base.RequestedMaxWidth = value;
            }
        }

        [PropertyHidden]
        public override double RequestedMinWidth
        {
            get
            {
                return base.RequestedMinWidth;
            }
            set
            {
                base.RequestedMinWidth = value;
            }
        }

        #endregion

        #endregion
	}
}
