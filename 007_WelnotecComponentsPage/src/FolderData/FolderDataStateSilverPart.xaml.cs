/*
 * Displays the value of one named folder data element as text in tbState, with configurable
 * horizontal and vertical alignment. Initialize and each of the five folder-awareness callbacks
 * lead into a refresh. The page context is looked up on the UI thread, QuickRefresh reads the
 * element on a background thread, and the resulting string is written back through
 * SilverDispatcher.Send. Alignment choices reach LayoutRoot only when a change notification for
 * that property name arrives at the OnPropertyChanged override.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Forms;
using NorbeTix.UI;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.LocalServices;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using System.ComponentModel;
using NorbeTix.UI.Themes;
using Welnotec.Components;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using Extenders = NorbeTix.UI.Extenders;


namespace Welnotec.Components.Page.FolderData
{
    /// <summary>
    /// A silverlight part to display a folder data value.
    /// </summary>
	public partial class FolderDataStateSilverPart : SilverPart, IFolderAwareComponent
	{

        public FolderDataStateSilverPart() {
            this.InitializeComponent();
            this.HideTitleBar = true;
        }

        /// <summary>
        /// The name passed to FolderDataHelper.GetDataElement on each refresh; it starts as an
        /// empty string.
        /// </summary>
        [PropertyClassification(0, "Data Name", "Data Settings")]
        [WritableValue]
        public string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        private string dataName = string.Empty;

        LabelAlignment alignment;
        [PropertyClassification(0, "Alignment", "Common")]
        [WritableValue]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // Default is reported as Left, so the layout switch in OnPropertyChanged never
                // sees Default. Every other value passes through unchanged.
                if (alignment == LabelAlignment.Default)
                    return LabelAlignment.Left;

                return alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }


        LabelVerticalAlignment labelVerticalAlignment;
        [WritableValue]
        [PropertyClassification(1, " Vertical Alignment", "Common")]
        public LabelVerticalAlignment LabelVerticalAlignment {
            get {
                // Default is reported as Middle. The layout switch has no Middle case, so Middle
                // lands on its default branch and centers vertically.
                if (labelVerticalAlignment == LabelVerticalAlignment.Default) {
                    return LabelVerticalAlignment.Middle;
                }

                return labelVerticalAlignment;
            }
            set {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }


        /// <summary>
        /// Called one time and will initializet the part.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            PageContext pageContent = Extenders.GetProvidedStuff<PageContext>(this);
            // Skips the first load when there is no page context or the context names no folder.
            // The folder callbacks later refresh without this check.
            if (pageContent != null && !string.IsNullOrEmpty(pageContent.FolderId))
            {
                // The lookup runs off the UI thread; QuickRefresh marshals only the final text
                // assignment back.
                SilverDispatcher.StartSafeThread<PageContext>(QuickRefresh, pageContent);
            }
        }

        private void QuickRefresh(PageContext context)
        {
            if (context == null)
                return;

            var data = FolderDataHelper.GetDataElement(context.FolderId, DataName);
            // A null element or a null OutputValue shows as an empty label instead of throwing.
            string labelText = data != null && data.OutputValue != null ? data.OutputValue.ToString() : string.Empty;
            SilverDispatcher.Send(() => tbState.Text = labelText );
        }

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "LabelAlignment")
            {
                // Reads the property getter, so an unset value arrives here as Left. Center, or
                // any value other than Left and Right, centers the layout root.
                switch (this.LabelAlignment)
                {
                    case LabelAlignment.Left:
                        this.LayoutRoot.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case LabelAlignment.Right:
                        this.LayoutRoot.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    default:
                        this.LayoutRoot.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                }
            }
            else  if (e.PropertyName == "LabelVerticalAlignment")
            {
                switch (this.LabelVerticalAlignment)
                {
                    case LabelVerticalAlignment.Top:
                        this.LayoutRoot.VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case LabelVerticalAlignment.Bottom:
                        this.LayoutRoot.VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    default:
                        this.LayoutRoot.VerticalAlignment = VerticalAlignment.Center;
                        break;
                }
            }
		}



        #region IFolderAwareComponent Members

        /// <summary>
        /// Each callback ignores the message contents and reloads the value for the part's own page
        /// context, so any folder event triggers one refresh.
        /// </summary>
        public void OnFolderDataChanged(FolderDataChangedMessage message)
        {
            RefreshData();
        }

        public void OnFolderRemoved(FolderRemovedMessage message)
        {
            RefreshData();
        }

        public void OnFolderAdded(FolderAddedMessage message)
        {
            RefreshData();
        }

        public void OnFolderChanged(FolderChangedMessage message)
        {
            RefreshData();
        }

        public void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            RefreshData();
        }

        private void RefreshData()
        {
            // When called from a non-UI thread, the method re-enters itself through Send. This way
            // the provided PageContext is looked up on the UI thread before the background refresh
            // starts.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(RefreshData);
            }
            else
            {
                PageContext pageContent = Extenders.GetProvidedStuff<PageContext>(this);
                // Unlike Initialize, the folder id is not checked here. A null context is handled
                // by QuickRefresh returning early.
                SilverDispatcher.StartSafeThread<PageContext>(QuickRefresh, pageContent);
            }
        }
        #endregion
    }
}
