namespace Welnotec.Host
{
    /// <summary>
    /// How much of the portal's chrome a page shows, as the address's "Chrome" parameter names it
    /// (e.g. #FolderId=...&amp;Chrome=NoDisplay). The frontend, top bar and toolbar read it through
    /// IFrontendController.ChromeSetting.
    /// </summary>
    public enum ChromeSetting
    {
        None,
        NoneButDefaultIsFolderTree,
        NoDisplay,
        HideToolbar,
        Center,
        CenterHideToolbar,
        Local,
        LocalShowToolbar,
        FullChromeBut1TabAndNoSidebar,
        FullChromeButSingleTabAndNoSidebar
    }
}
