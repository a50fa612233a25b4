// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): portal-wide settings (contact
// editing, and the default look of page parts of each kind: base, child, chromeless, container).
namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    /// <summary>How the re-login box of a locked portal asks for the user.</summary>
    public enum AutoLockReloginAppearance
    {
        Default,
        OnlyUsername,
        TypeUsername
    }

    public partial class PortalSettings
    {
        public AutoLockReloginAppearance AutoLockReloginAppearance { get; set; }
        /// <summary>The portal logo image (encoded bytes), or null.</summary>
        public byte[] Logo { get; set; }
        /// <summary>Name of the page that shows a folder's contents (the browse view).</summary>
        public string BrowsePageName { get; set; }
        /// <summary>Whether text editors submit their value while the user types, and when.</summary>
        public bool AutoSubmitEditorValue { get; set; }
        public bool AutoSubmitEditorOnFirstType { get; set; }
        public bool AutoSubmitEditorOnClear { get; set; }
        /// <summary>Milliseconds after the last keystroke before a value is submitted.</summary>
        public double AutoSubmitInterval { get; set; }
        public bool AllowAutoAdd { get; set; }
        public bool ShowContactOrder { get; set; }
        public bool SilverPartBaseHasBorder { get; set; }
        public bool SilverPartBaseHasDarkTheme { get; set; }
        public bool SilverPartBaseHasShadow { get; set; }
        public bool SilverPartBaseHideActionMenu { get; set; }
        public bool SilverPartBaseHideHeader { get; set; }
        public int SilverPartBaseHorizontalMarginAtBorder { get; set; }
        public int SilverPartBaseHorizontalMarginInside { get; set; }
        public bool SilverPartBaseIsClosable { get; set; }
        public bool SilverPartBaseIsCollapsable { get; set; }
        public bool SilverPartBaseIsTransparent { get; set; }
        public bool SilverPartBaseShowActionsAsIcons { get; set; }
        public bool SilverPartBaseShowActionsOnHeader { get; set; }
        public bool SilverPartBaseSmallTitle { get; set; }
        public int SilverPartBaseVerticalMarginAtBorder { get; set; }
        public int SilverPartBaseVerticalMarginInside { get; set; }
        public bool SilverPartChildHasBorder { get; set; }
        public bool SilverPartChildHasDarkTheme { get; set; }
        public bool SilverPartChildHasShadow { get; set; }
        public bool SilverPartChildHideActionMenu { get; set; }
        public bool SilverPartChildHideHeader { get; set; }
        public int SilverPartChildHorizontalMarginAtBorder { get; set; }
        public int SilverPartChildHorizontalMarginInside { get; set; }
        public bool SilverPartChildIsClosable { get; set; }
        public bool SilverPartChildIsCollapsable { get; set; }
        public bool SilverPartChildIsTransparent { get; set; }
        public bool SilverPartChildShowActionsAsIcons { get; set; }
        public bool SilverPartChildShowActionsOnHeader { get; set; }
        public bool SilverPartChildSmallTitle { get; set; }
        public int SilverPartChildVerticalMarginAtBorder { get; set; }
        public int SilverPartChildVerticalMarginInside { get; set; }
        public bool SilverPartChromelessHasBorder { get; set; }
        public bool SilverPartChromelessHasDarkTheme { get; set; }
        public bool SilverPartChromelessHasShadow { get; set; }
        public bool SilverPartChromelessHideActionMenu { get; set; }
        public bool SilverPartChromelessHideHeader { get; set; }
        public int SilverPartChromelessHorizontalMarginAtBorder { get; set; }
        public int SilverPartChromelessHorizontalMarginInside { get; set; }
        public bool SilverPartChromelessIsClosable { get; set; }
        public bool SilverPartChromelessIsCollapsable { get; set; }
        public bool SilverPartChromelessIsTransparent { get; set; }
        public bool SilverPartChromelessShowActionsAsIcons { get; set; }
        public bool SilverPartChromelessShowActionsOnHeader { get; set; }
        public bool SilverPartChromelessSmallTitle { get; set; }
        public int SilverPartChromelessVerticalMarginAtBorder { get; set; }
        public int SilverPartChromelessVerticalMarginInside { get; set; }
        public bool SilverPartContainerHasBorder { get; set; }
        public bool SilverPartContainerHasDarkTheme { get; set; }
        public bool SilverPartContainerHasShadow { get; set; }
        public bool SilverPartContainerHideActionMenu { get; set; }
        public bool SilverPartContainerHideHeader { get; set; }
        public int SilverPartContainerHorizontalMarginAtBorder { get; set; }
        public int SilverPartContainerHorizontalMarginInside { get; set; }
        public bool SilverPartContainerIsClosable { get; set; }
        public bool SilverPartContainerIsCollapsable { get; set; }
        public bool SilverPartContainerIsTransparent { get; set; }
        public bool SilverPartContainerShowActionsAsIcons { get; set; }
        public bool SilverPartContainerShowActionsOnHeader { get; set; }
        public bool SilverPartContainerSmallTitle { get; set; }
        public int SilverPartContainerVerticalMarginAtBorder { get; set; }
        public int SilverPartContainerVerticalMarginInside { get; set; }
    }
}
