/*
 * Builds a page-content editor: once the part is initialized for a folder, it fetches the page's
 * edit context and turns it into a page title, a description and up to twenty labeled content
 * areas, with one CMSEditArea per area. When content areas exist, the editors go into tabs;
 * otherwise the title and description are stacked in one grid. Save becomes visible only after the
 * editors exist. It copies each editor's content back into a PageEditCompletedData by area number
 * and sends it. The per-area raw-HTML flags live in folder data under one name: they are read
 * before parsing and written back before the page save call.
 */
using DecisionsFramework.ServiceLayer.Services.CMS.Content;
using DecisionsFramework.ServiceLayer.Services.CMS.Editing;
using DecisionsFramework.ServiceLayer.Services.CMS.Templates;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;

namespace Welnotec.Components.CMS
{
    public class CMSContentEditorSilverPart : SilverPart
    {
        /// <summary>
        /// Name of the folder data element that holds the raw-HTML flag array; InitializePart reads
        /// it under this key and btnSaveClick saves it under the same key.
        /// </summary>
        private const string DATA_NAME = "CMSContEditData";

        /// <summary>
        /// Root grid with two rows: row 0 (auto height) holds the save button panel, and row 1
        /// (star) receives the tab control or the stacked editor grid once data has loaded.
        /// </summary>
        private readonly Grid layoutRoot;
        
        /// <summary>
        /// Starts collapsed and is made visible only at the end of the UI-building callback, so
        /// Save cannot be pressed before editAreas is filled.
        /// </summary>
        private readonly Button btnSave;

        /// <summary>
        /// Set only when a folder ID exists and the part is not in design mode; btnSaveClick does
        /// nothing while it is null or empty.
        /// </summary>
        private string pageId;
        /// <summary>
        /// Every editor created, in creation order; the save builds its result from this list,
        /// mapping each editor's Number to a field.
        /// </summary>
        private readonly List<CMSEditArea> editAreas;
        
        /// <summary>
        /// One flag per content area: index i - 1 belongs to ContentArea i (editor Number i + 1),
        /// so index 0 is ContentArea1. It is replaced by the stored array when folder data exists.
        /// </summary>
        private bool[] showRawHtmlAreas = new bool[20];

        public CMSContentEditorSilverPart()
        {
            this.editAreas = new List<CMSEditArea>();

            this.Content = layoutRoot = new Grid();
            this.layoutRoot.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto) });
            this.layoutRoot.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) });

            // Right-to-left flow puts the Save button at the right edge of the top row.
            var rightAlignPanel = new StackPanel {Orientation = Orientation.Horizontal,
                                                  FlowDirection = System.Windows.FlowDirection.RightToLeft};
            this.layoutRoot.Children.Add(rightAlignPanel);

            var buttontb = new TextBlock();
            buttontb.SetTranslationKey("Save");
            this.btnSave = new Button {Content = buttontb, Visibility = Visibility.Collapsed,
                                       Margin = new Thickness(10, 10, 10, 0),
                                       Padding = new Thickness(10, 0, 10, 0)};
            this.btnSave.Click += this.btnSaveClick;
            this.btnSave.SetValue(ThemeManager.StyleKeyProperty, "Button");

            rightAlignPanel.Children.Add(this.btnSave);
        }

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            var svc = new ContentServiceClient();

            // Don't load data if there is no ID because everything will explode. It will happen if it is in UI Designer 
            // and the primary key of content mapping has a default value.

            // Also we don't want to load anything in the designer so that it doesn't insert it in our markup
            if (string.IsNullOrEmpty(context.FolderId) || this.IsInDesignMode)
                return;

            this.pageId = context.FolderId;

            // This is actually a dirty access to a setting, but let's use it while we can.
            SilverDispatcher.StartSafeThread(() =>
                {

                    // The flags are loaded before ParseTextAreas is enumerated because that
                    // enumeration reads showRawHtmlAreas for every rich-text area.
                    var folderdata = FolderDataHelper.GetDataElement(context.FolderId, CMSContentEditorSilverPart.DATA_NAME);
                    if (folderdata != null)
                        this.showRawHtmlAreas = folderdata.OutputValue as bool[] ?? new bool[20];
                    var res = svc.GetEditContext(context.UserContext, this.pageId);

                    // ToArray forces the lazy ParseTextAreas iterator, so its null check and
                    // reflection errors surface here, not at the call.
                    CmsContentEditorTextArea[] areas = this.ParseTextAreas(res).ToArray();
                    int numberOfHtmlAreas = areas.Count(a => a.IsHtml);
                    // The service and folder data work above runs inside the delegate given to
                    // SilverDispatcher.StartSafeThread, while all UI elements are created inside
                    // this SilverDispatcher.Send callback.
                    SilverDispatcher.Send(() =>
                        {
                            // ParseTextAreas always yields the title and the description, so more
                            // than two entries means at least one content area was found; only
                            // then are tabs used.
                            if (areas.Length > 2)
                            {
                                // show them in tabs
                                var tc = new SilverTabControl();
                                ThemeManager.SetStyleKey(tc, "SilverTabControl");

                                tc.SetValue(Grid.RowProperty, 1);
                                this.layoutRoot.Children.Add(tc);

                                // The Text Areas tab is added first and collects every non-HTML
                                // area, including the page title.
                                if (areas.Count() > numberOfHtmlAreas)
                                {
                                    TabItem tbi = new TabItem { Header = "Text Areas" };
                                    tc.Items.Add(tbi);
                                    
                                    var TextAreaGridContainer = new Grid();
                                    tbi.Content = TextAreaGridContainer;
                                    // Each non-HTML area gets its own auto-height row, numbered
                                    // from 0 in the order ParseTextAreas yielded them.
                                    int row=0;
                                    foreach (CmsContentEditorTextArea cceta in areas.Where((ca)=>(!ca.IsHtml)))
                                    {
                                        CMSEditArea editControl = new CMSEditArea() {DataContext = cceta, Number = cceta.Number};
                                        TextAreaGridContainer.RowDefinitions.Add(new RowDefinition {Height = new GridLength(0, GridUnitType.Auto)});
                                        editControl.SetValue(Grid.RowProperty, row++);
                                        TextAreaGridContainer.Children.Add(editControl);
                                        this.editAreas.Add(editControl);
                                    }
                                    // A final star row takes the leftover height. With three plain
                                    // areas in rows 0 to 2, this is row 3, and the rich-text
                                    // ContentArea1 editor below is placed in it.
                                    TextAreaGridContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                    // Number 2 is ContentArea1; when it is rich text, it shares
                                    // the Text Areas tab instead of getting a tab of its own.
                                    CmsContentEditorTextArea a = areas.Where((ca) => (ca.IsHtml && ca.Number == 2)).FirstOrDefault();
                                    if (a != null)
                                    {
                                        CMSEditArea editControl = new CMSEditArea() { DataContext = a, Number = a.Number };
                                        editAreas.Add(editControl);
                                        editControl.SetValue(Grid.RowProperty, row++);
                                        if (!String.IsNullOrEmpty(a.Value))
                                        {
                                            // HTML content is pushed straight into the editor's
                                            // htmlEditor; an empty value leaves the editor as
                                            // created.
                                            editControl.htmlEditor.XmlText = a.Value;
                                        }
                                        TextAreaGridContainer.Children.Add(editControl);
                                    }
                                }
                                
                                // Every rich-text content area from ContentArea2 on (Number 3 and
                                // above) gets its own tab, labeled with the area name, in area
                                // order.
                                foreach (CmsContentEditorTextArea cceta in
                                    areas.Where((a) => (a.IsHtml && a.Number != 1 && a.Number > 2)))
                                {
                                    TabItem tbi = new TabItem { Header = cceta.Label };

                                    tc.Items.Add(tbi);

                                    CMSEditArea editControl = new CMSEditArea() { DataContext = cceta, Number = cceta.Number };
                                    tbi.Content = editControl;
                                    this.editAreas.Add(editControl);

                                    if (!string.IsNullOrEmpty(cceta.Value))
                                        editControl.htmlEditor.XmlText = cceta.Value;
                                }

                                // The Description tab is added last, after all content-area tabs.
                                CmsContentEditorTextArea descriptionArea = areas.Where((ca) => (ca.IsHtml && ca.Number == 1))
                                    .FirstOrDefault();
                                if (descriptionArea != null)
                                {
                                    TabItem tbi = new TabItem { Header = descriptionArea.Label };

                                    tc.Items.Add(tbi);

                                    CMSEditArea editControl = new CMSEditArea() { DataContext = descriptionArea, Number = descriptionArea.Number };
                                    tbi.Content = editControl;
                                    this.editAreas.Add(editControl);

                                    if (!string.IsNullOrEmpty(descriptionArea.Value))
                                        editControl.htmlEditor.XmlText = descriptionArea.Value;
                                }
                            }
                            else
                            {
                                // Reached only when areas holds just the title and the
                                // description, which are stacked in one grid.
                                Grid ContainerGrid = new Grid();
                                ContainerGrid.SetValue(Grid.RowProperty, 1);
                                this.layoutRoot.Children.Add(ContainerGrid);

                                // add divs to the grid
                                int i = 0;
                                for (; i < areas.Length; i++)
                                {
                                    CmsContentEditorTextArea cceta = areas[i];
                                    // Plain areas take only the height they need, while HTML areas
                                    // share the remaining height; for the title and description
                                    // this gives an auto row 0 and a star row 1.
                                    ContainerGrid.RowDefinitions.Add(new RowDefinition
                                        {
                                            Height = cceta.IsHtml ? 
                                            new GridLength(1, GridUnitType.Star) : new GridLength(0, GridUnitType.Auto)
                                        });

                                    CMSEditArea editControl = new CMSEditArea
                                    {
                                        DataContext = cceta, Number = cceta.Number
                                    };

                                    this.editAreas.Add(editControl);
                                    editControl.SetValue(Grid.RowProperty, i);
                                    ContainerGrid.Children.Add(editControl);

                                    if (cceta.IsHtml && !string.IsNullOrEmpty(cceta.Value))
                                        editControl.htmlEditor.XmlText = cceta.Value;
                                }
                            }
                            // Shown only after all editors exist, on either layout path.
                            this.btnSave.Visibility = Visibility.Visible;
                        });
                });
        }

        /// <summary>
        /// Collects the edited content from every editor and updates the raw-HTML flag array, then
        /// saves the folder data first and the page content second.
        /// </summary>
        private void btnSaveClick(object sender, RoutedEventArgs e)
        {
            // pageId is empty when InitializePart returned early (no folder ID or design mode), so
            // nothing is saved.
            if (string.IsNullOrEmpty(this.pageId)) return;

            var svc = new ContentServiceClient();

            PageEditCompletedData editData = new PageEditCompletedData();
            foreach (CMSEditArea ea in this.editAreas)
            {
                // Number 0 is the title, 1 the description, and n ≥ 2 maps to ContentArea(n - 1);
                // for example, Number 3 fills ContentArea2.
                if (ea.Number == 0)
                    editData.PageTitle = ea.GetEditedContent();
                else if (ea.Number == 1)
                    editData.Description = ea.GetEditedContent();
                else
                {
                    // labeled content areas start at number 2.
                    var pi = typeof (PageEditCompletedData).GetProperty("ContentArea" + (ea.Number-1));
                    // Numbers reaching here come from ParseTextAreas and run from 2 to 21, naming
                    // ContentArea1 through ContentArea20.
                    pi.SetValue(editData, ea.GetEditedContent(), null);
                }
            }

            // Set only when some flag differs from the stored array, so folder data is written
            // only when a raw-HTML toggle changed.
            bool sendNewData = false;
            foreach (CMSEditArea ea in editAreas)
            {
                int area = ea.Number;
                // The title and the description have no raw-HTML flag; content area n (Number n + 1)
                // keeps its flag at n - 1, where ParseTextAreas reads it.
                if (area < 2) continue;
                bool value = ea.Data.ShowRawHtml;
                // Example: the editor with Number 4 (ContentArea3) is compared with index 2.
                if (this.showRawHtmlAreas[area - 2] == value) continue;
                this.showRawHtmlAreas[area - 2] = value;
                sendNewData = true;
            }

            // editData and the flag array are gathered before this delegate is handed to
            // SilverDispatcher.StartThread; the delegate only performs the service calls.
            SilverDispatcher.StartThread(() =>
                {
                    try
                    {
                        if (sendNewData)
                        {
                            // The order matters: the element is stored locally, the changed folder
                            // data is committed to the folder service, the local copy is
                            // refreshed, and only then are the page edits sent.
                            FolderDataHelper.SaveDataElementForcibly(this.Context.FolderId,
                                new DecisionsFramework.ServiceLayer.Services.ContextData.DataPair
                                {
                                    Name = CMSContentEditorSilverPart.DATA_NAME,
                                    OutputValue = this.showRawHtmlAreas,
                                });
                            SilverServices.FolderService.CommitAdditionalFolderData(this.Context.UserContext,
                                                                              this.Context.FolderId,
                                                                              FolderDataHelper.GetChangedData(this.Context.FolderId));
                            FolderDataHelper.RefreshData(this.Context.FolderId);
                        }
                        // The page edits are sent on every save, whether or not any flag changed.
                        svc.PageEditCompleted(SilverServices.Context, pageId, editData);
                    }
                    catch (Exception ex)
                    {
                        // A failure in either step is shown in an error dialog through
                        // SilverDispatcher.Send; if the folder data commit throws, the page edit
                        // is not sent.
                        SilverDispatcher.Send(() => MessageDialog.Show("Error saving data", ex.Message,
                                                                      MessageDialogButton.OK, MessageDialogIcon.Error, null));
                    }
                });
        }

        /// <summary>
        /// Yields the title (Number 0, plain text), the description (Number 1, HTML), then each
        /// configured content area i from 1 to 20 as Number i + 1.
        /// </summary>
        private IEnumerable<CmsContentEditorTextArea> ParseTextAreas(PageEditContext context)
        {
            // Because this is an iterator, the check runs on first enumeration, not when the
            // method is called.
            if (context == null) throw new ArgumentNullException("context");
            yield return new CmsContentEditorTextArea
                             {
                                 IsHtml = false,
                                 Label = "Page Title",
                                 Value = context.PageTitle,
                                 Number = 0
                             };
            yield return new CmsContentEditorTextArea
                             {
                                 IsHtml = true,
                                 Label = "Description",
                                 Value = context.Description,
                                 Number = 1
                             };
            // ContentArea1 to ContentArea20 are read by reflection. A missing property throws,
            // while an area with no content, template area or name is skipped, which leaves gaps
            // in Number.
            for (int i = 1; i <= 20; i++)
            {
                var pi = typeof(PageEditContext).GetProperty("ContentArea" + i,
                        BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public);
                if (pi == null)
                    throw new Exception(String.Format("Property PageEditContext.{0} was not found. PageEditContext " +
                                                      "datatype has changed", "ContentArea" + i));
                var area = (PageTextContent)pi.GetValue(context, null);
                if (area == null || area.ContentArea == null || area.ContentArea.Name == null)
                    continue;

                // Only RICH_TEXT templates count as HTML; any other type becomes a plain-text
                // area.
                bool ishtml = area.ContentArea.Type == PageTemplateType.RICH_TEXT;
                // A null Value becomes an empty string. ShowRawHtml takes the stored flag at index
                // i - 1 and is false for plain areas; for example, ContentArea5 reads
                // showRawHtmlAreas[4].
                yield return new CmsContentEditorTextArea
                {
                    IsHtml = ishtml,
                    Label = area.ContentArea.Name,
                    Value = area.Value ?? "",
                    Number = i + 1,
                    ShowRawHtml = ishtml && showRawHtmlAreas[i - 1],
                };
            }
        }
    }
}
