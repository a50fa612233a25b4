/*
 * A tabbed form container: a WPF TabControl whose tab items each hold a StackPanel, and form
 * components are stacked in the panel of one page. The Pages setter keeps the tab items in step
 * with the page array. Adding a child places it on a page and then registers it with the base
 * container. On save, BeforeWrite records each child's page index in ChildrenInfo and
 * SaveChildInfo writes it. On load, ReadChildInfo reads the index and re-adds the child to that
 * page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// A page of a SilverTabContainer.
    /// </summary>
    [Writable]
    public sealed class TabPageInformation
    {
        [WritableValue]
        [PropertyClassification(0, "Header", "Page")]
        public string Header { get; set; }
    }

    /// <summary>
    /// Form container with one tab per page; each page holds any number of children, which are
    /// stacked on the page. A dropped component goes to the selected page.
    /// </summary>
    public sealed class SilverTabContainer : SilverContainerBase, IBeforeWrite
    {
        internal readonly TabControl tabs = new TabControl();
        /// <summary>
        /// Never null once the setter has run, because a null value is replaced by an empty array.
        /// </summary>
        private TabPageInformation[] pages = new TabPageInformation[0];
        private TabHeadersPlacement headersPlacement = TabHeadersPlacement.Top;
        private string defaultTab;

        public SilverTabContainer()
        {
            Content = tabs;
            // A new container starts with one page, and the setter selects it.
            Pages = new TabPageInformation[] { new TabPageInformation { Header = "Tab 1" } };
        }

        /// <summary>
        /// Setting the pages keeps the children of pages that remain (by position).
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Pages", "Tabs")]
        public TabPageInformation[] Pages
        {
            get { return pages; }
            set
            {
                pages = value ?? new TabPageInformation[0];
                // Trailing tabs are dropped with their children, which go through RemoveChild so
                // the base container forgets them too. For example, going from 3 pages to 1
                // removes tab 3, then tab 2; tab 1 keeps its children. ToArray copies the children
                // first because RemoveChild changes the panel while it is being walked.
                while (tabs.Items.Count > pages.Length)
                {
                    TabItem last = (TabItem)tabs.Items[tabs.Items.Count - 1];
                    foreach (ISilverFormComponent child in GetPanel(last).Children.OfType<ISilverFormComponent>().ToArray())
                        RemoveChild(child);
                    tabs.Items.Remove(last);
                }
                while (tabs.Items.Count < pages.Length)
                    tabs.Items.Add(new TabItem { Content = new StackPanel() });
                for (int i = 0; i < pages.Length; i++)
                    ((TabItem)tabs.Items[i]).Header = pages[i] == null ? String.Empty : pages[i].Header;
                // Keeps a page selected whenever one exists, so a drop without a page has a
                // target.
                if (tabs.SelectedIndex < 0 && tabs.Items.Count > 0)
                    tabs.SelectedIndex = 0;
                OnPropertyChanged("Pages");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Headers placement", "Tabs")]
        public TabHeadersPlacement HeadersPlacement
        {
            get { return headersPlacement; }
            set
            {
                headersPlacement = value;
                tabs.TabStripPlacement = value == TabHeadersPlacement.Left ? Dock.Left : Dock.Top;
                OnPropertyChanged("HeadersPlacement");
            }
        }

        /// <summary>
        /// The header of the page selected when the form opens.
        /// </summary>
        [WritableValue]
        [DefaultTabEditor]
        [PropertyClassification(2, "Default tab", "Tabs")]
        public string DefaultTab
        {
            get { return defaultTab; }
            set
            {
                defaultTab = value;
                // With duplicate headers the first match wins. An unknown header is still stored
                // but leaves the selection as it is.
                int index = Array.FindIndex(pages, p => p != null && p.Header == value);
                if (index >= 0)
                    tabs.SelectedIndex = index;
                OnPropertyChanged("DefaultTab");
            }
        }

        private static Panel GetPanel(TabItem item)
        {
            return (Panel)item.Content;
        }

        [PropertyHidden]
        public override IEnumerable<ISilverFormComponent> Children
        {
            // Children come in page order, then in stacking order within each page.
            get { return tabs.Items.OfType<TabItem>().SelectMany(t => GetPanel(t).Children.OfType<ISilverFormComponent>()).ToArray(); }
        }

        /// <summary>
        /// Adds the child to the given page, or to the selected page when none is given.
        /// </summary>
        public bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset, TabItem page)
        {
            UIElement e = child as UIElement;
            // The target is the given page, else the selected page, else the first page. There is
            // none only when no pages exist.
            TabItem target = page ?? tabs.SelectedItem as TabItem ?? tabs.Items.OfType<TabItem>().FirstOrDefault();
            if (e == null || target == null)
                return false;

            // The element is taken out of whatever panel holds it, since a UIElement can sit in
            // only one panel; this is how a child moves between pages.
            foreach (TabItem item in tabs.Items)
                if (GetPanel(item).Children.Contains(e))
                    GetPanel(item).Children.Remove(e);
            GetPanel(target).Children.Add(e);
            // Registration with the base happens only after the element is placed in a panel.
            return base.AddChild(child, location, offset);
        }

        public override bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset)
        {
            return AddChild(child, location, offset, null);
        }

        public override void RemoveChild(ISilverFormComponent child)
        {
            UIElement e = child as UIElement;
            foreach (TabItem item in tabs.Items)
                if (e != null && GetPanel(item).Children.Contains(e))
                    GetPanel(item).Children.Remove(e);
            base.RemoveChild(child);
        }

        public override bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset)
        {
            // A hover is accepted only while a page is selected, which is where the drop goes. No
            // feedback is drawn.
            return tabs.SelectedItem != null;
        }

        public override void HideHoverFeedback()
        {
        }

        public void BeforeWrite()
        {
            List<SilverContainerChildInfo> infos = new List<SilverContainerChildInfo>();
            // The index is the tab's position; for example, a child on the third tab gets 2.
            for (int i = 0; i < tabs.Items.Count; i++)
                foreach (ISilverFormComponent child in GetPanel((TabItem)tabs.Items[i]).Children.OfType<ISilverFormComponent>())
                    infos.Add(new SilverTabChildInfo(child, i));
            ChildrenInfo = infos.ToArray();
        }

        protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            base.SaveChildInfo(stream, child, prefix);
            SilverTabChildInfo info = child as SilverTabChildInfo;
            if (info != null)
                stream.Add(prefix + "_tab", info.TabIndex);
        }

        protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            base.ReadChildInfo(stream, child, prefix);
            // A missing key reads as 0, which is the first page.
            int index = stream.GetValue<int>(prefix + "_tab", 0);
            // An out-of-range index, such as one naming a page that no longer exists, gives null,
            // so AddChild falls back to the selected or first page.
            TabItem page = index >= 0 && index < tabs.Items.Count ? (TabItem)tabs.Items[index] : null;
            AddChild(child as ISilverFormComponent, new GlobalPoint(this, new Point(0, 0)), new Point(0, 0), page);
        }
    }
}
