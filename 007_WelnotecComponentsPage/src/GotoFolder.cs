/*
 * Settings for a folder-navigation button, edited in the framework property editor. The choices
 * unlock in a chain of setters. Setting Folder recomputes ShowPageNameOption, and setting PageName
 * recomputes ShowInWindowOption1. Turning either flag off clears the values that depend on it, so
 * a cleared folder resets the page name and the window options together. Every setter except
 * ButtonText and AlternativeViews raises PropertyChanged, and GetElementUsages reports the chosen
 * folder as a linked element.
 */
using System;
using System.ComponentModel;
using system = System;
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions.EntityNavigation;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Components.Page.FolderModel;

namespace Welnotec.Components.Page
{
    public class GotoFolder : INotifyPropertyChanged, DecisionsFramework.Design.IElementLinkProvider
    {
        string buttonText;
        string selectedFolder;
        string selectedPage;
        int sortIndex = 0;
        FolderButtonType type = FolderButtonType.Primary;
        bool showPageNameOption = false;
        bool showInWindowOption1 = false;
        bool showInWindow = false;
        /// <summary>
        /// Starts true; whenever ShowInWindowOption1 becomes false it is put back to true.
        /// </summary>
        bool alternativeViews = true;

        [WritableValue]
        [PropertyClassification(0, "Button Text", new string[] { "Specify Action" })]
        [RequiredProperty("Text Required")]
        public string ButtonText
        {
            get
            {
                return buttonText; 
            }
            set
            {
                buttonText = value;
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Select Folder", new string[] { "Specify Action" })]
        [RequiredProperty("Folder need to be selected")]
        [FolderPickerEditor]
        public string Folder
        {
            get
            {
                return selectedFolder;
            }
            set
            {
                selectedFolder = value;
                OnPropertyChanged("Folder");
                // Runs after the Folder notification, so the editor learns of the folder before
                // the dependent flags change.
                ShowPageNameProperty();

            }
        }

        /// <summary>
        /// Whitespace-only folders count as empty: Folder " " trims to "" and sets the flag to
        /// false, which in turn clears PageName.
        /// </summary>
        private void ShowPageNameProperty()
        {
            if (!string.IsNullOrEmpty(Folder) && !string.IsNullOrEmpty(Folder.Trim()))
                ShowPageNameOption = true;
            else ShowPageNameOption = false;
        }

        [WritableValue]
        [PropertyHidden()]
        public bool ShowPageNameOption
        {
            get
            {
                return showPageNameOption;
            }
            set
            {
                showPageNameOption = value;
                OnPropertyChanged("ShowPageNameOption");
                // Assigning PageName here goes through its setter, so ShowInWindowOption1 is also
                // recomputed to false and the window options reset.
                if (!showPageNameOption)
                {
                    PageName = string.Empty;
                }
            }

        }


        [WritableValue]
        [PropertyHidden()]
        public bool ShowInWindowOption1
        {
            get
            {
                return showInWindowOption1;
            }
            set
            {
                showInWindowOption1 = value;
                OnPropertyChanged("ShowInWindowOption1");
                if (!showInWindowOption1)
                {
                    // The reset restores ShowInWindow to false and AlternativeViews to true, the
                    // same values as the field defaults.
                    ShowInWindow = false;
                    AlternativeViews = true;
                }
            }

        }

        

        /// <summary>
        /// Whether this field is shown in the editor is tied to ShowPageNameOption through
        /// PropertyHiddenByValue.
        /// </summary>
        [WritableValue]
        [PropertyClassification(2, "Page Name", new string[] { "Specify Action" })]
        [PropertyHiddenByValue("ShowPageNameOption", true)]
        public string PageName
        {
            get
            {
                return selectedPage;
            }
            set
            {
                selectedPage = value;
                OnPropertyChanged("PageName");
                ShowInWindowOption();

            }
        }

        /// <summary>
        /// Same blank test as for Folder: a page name of only spaces leaves ShowInWindowOption1
        /// false and resets the window options.
        /// </summary>
        private void ShowInWindowOption()
        {
            if (!string.IsNullOrEmpty(PageName) && !string.IsNullOrEmpty(PageName.Trim()))
            {
                ShowInWindowOption1 = true;
            }
            else ShowInWindowOption1 = false;
        }
        
        [PropertyClassification(3, "Show InWindow", new string[] { "Specify Action" })]
        [WritableValue]
        [PropertyHiddenByValue("ShowInWindowOption1", true)]
        public bool ShowInWindow
        {
            get
            {
                return showInWindow;
            }
            set
            {
                showInWindow = value;
                OnPropertyChanged("ShowInWindow");
            }
        }

        /// <summary>
        /// Its visibility in the editor depends on both ShowInWindowOption1 and ShowInWindow.
        /// </summary>
        [PropertyClassification(4, "Show Alternative Views", new string[] { "Specify Action" })]
        [WritableValue]
        [PropertyHiddenByValue("ShowInWindowOption1", true)]
        [PropertyHiddenByValue("ShowInWindow", true)]
        public bool AlternativeViews
        {
            get
            {
                return alternativeViews;
            }
            set
            {
                alternativeViews = value;
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Display type", new string[] { "Specify Action" })]
        public FolderButtonType Type
        {
            get { return type; }
            set
            {
                // Equal values return early, so re-setting the same type or index raises no
                // PropertyChanged.
                if (type == value)
                    return;
                type = value;
                OnPropertyChanged("Type");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Sort index", new string[] { "Specify Action" })]
        public int SortIndex
        {
            get { return sortIndex; }
            set
            {
                if (sortIndex == value)
                    return;
                sortIndex = value;
                OnPropertyChanged("SortIndex");
            }
        }

        public override string ToString()
        {
            // The button text is the display string, so an unset button shows as null.
            return buttonText;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying to a local before the null check keeps the test and the call on the same
            // delegate, even if a handler is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        /// <summary>
        /// Returns a single usage with role "Folder" when Folder is non-blank, and null rather than
        /// an empty array otherwise, so callers must handle null.
        /// </summary>
        public DecisionsFramework.Design.ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(Folder))
                return new DecisionsFramework.Design.ElementUsageData[] { 
                    new DecisionsFramework.Design.ElementUsageData() { ToEntityId = Folder, Role="Folder" } };
            else
                return null;
        }
    }

}
