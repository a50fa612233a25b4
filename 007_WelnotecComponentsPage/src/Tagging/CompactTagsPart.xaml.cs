/*
 * Shows a label next to a tag control for the folder of the current page. On load it reads the
 * page context and, on a background thread, gathers the folder's tags, type name and short type
 * name. It prefers cached folder view data and falls back to the folder and tagging services, then
 * hands the results to the tag control through the dispatcher, adding the restriction settings
 * when RestrictedTagsOnly is set. Label styling follows LabelAttributes and UseFormFont, and
 * LabelWidth drives the first grid column. The component's height tracks the tag control's desired
 * height on every layout pass, and disposal detaches and releases the tag control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components.Page.Tagging
{
    public partial class CompactTagsPart : SilverFormComponentBase
    {
        #region PROPERTIES

        /// <summary>
        /// Seeded in the constructor from the first grid column's width in the markup;
        /// OnPropertyChanged clamps it before applying it back to the column.
        /// </summary>
        private double labelWidth;
		private LabelAttributes labelAttributes;
		private bool useFormFont = false;
		private bool restrictedTagsOnly;
		private string restrictByType;

		[PropertyClassification(20, "Label attributes", new string[]
		{
			"Label"
		})]
		[PropertyEditor("Welnotec.Editors.LabelAttributesEditor, Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[WritableValue]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		public LabelAttributes LabelAttributes
		{
			get
			{
				// The returned value is computed by GetLabelAttributes from both the UseFormFont
				// flag and the stored attributes, so it is not necessarily the object last
				// assigned.
				return GetLabelAttributes(useFormFont, labelAttributes);
			}
			set
			{
				// Null is replaced with a default instance, so the backing field is not null after
				// any assignment.
				if (value == null)
				{
					labelAttributes = new LabelAttributes();
				}
				else
				{
					labelAttributes = value;
				}
				OnPropertyChanged("LabelAttributes");
			}
		}

		[PropertyClassification(15, "Use Form Font", new string[]
		{
			"Common"
		})]
		[WritableValue]
		public bool UseFormFont
		{
			get
			{
				return useFormFont;
			}
			set
			{
				// Both names are passed because the LabelAttributes getter reads this flag, so
				// changing it also affects what LabelAttributes returns.
				ChangeProperty(ref useFormFont, value, new string[]
				{
					"UseFormFont", "LabelAttributes"
				});
			}
		}

		#endregion

        [PropertyClassification(1, "Label width", new[] { "Label" })]
        [WritableValue]
        public double LabelWidth
        {
            get { return labelWidth; }
            set
            {
                // An equal value returns early, so no change notification is raised and the column
                // is not resized.
                if (LabelWidth == value) return;
                labelWidth = value;
                OnPropertyChanged("LabelWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Restrict Tags", new[] { "Restricted Tags Only" })]
        public bool RestrictedTagsOnly
        {
            get { return restrictedTagsOnly; }
            set
            {
                // There is no equality check, so every assignment raises a notification; the value
                // is only read when InitializeTags runs.
                restrictedTagsOnly = value;
                OnPropertyChanged("RestrictedTagsOnly");
            }
        }

        [PropertyClassification(1, "Restrict Tags", new[] { "Restricted Tags Only" })]
        [TypePickerEditor(TypeCategory.Class)]
        [PropertyHiddenByValue("RestrictedTagsOnly", true, false)]
        [WritableValue]
        public string RestrictByType
        {
            get { return restrictByType; }
            set
            {
                restrictByType = value;
                OnPropertyChanged("RestrictByType");
            }
        }

        public CompactTagsPart()
        {
            InitializeComponent();
            // Assigning through the setter stores a default instance and raises the
            // LabelAttributes notification.
            LabelAttributes = new LabelAttributes();
            tags.LayoutUpdated += tags_LayoutUpdated;
            Loaded += CompactTagsPart_Loaded;
            // Sets the field directly, so no notification is raised and the column keeps its
            // markup width.
            labelWidth = LayoutRoot.ColumnDefinitions[0].Width.Value;
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "LabelAttributes")
            {
                // The label is restyled whenever LabelAttributes is reported as changed, including
                // when UseFormFont changes.
                UpdateTypedContent();
            }
            else if (e.PropertyName == "LabelWidth")
            {
                // For example, a width of -20 or NaN becomes 0 and gives a zero-width label
                // column; only the field is corrected, so no further notification is raised.
                if(Double.IsNaN(labelWidth) || labelWidth <= 0) labelWidth = 0; // Set to 0 to allow collapse.
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(labelWidth);
            }
        }
        
		private void CompactTagsPart_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing first means the tag load runs at most once, even if the control is
			// loaded again.
			this.Loaded -= CompactTagsPart_Loaded;

			var pageContext = this.GetProvidedStuff<PageContext>();

			if (pageContext != null)
			{
				// Without a page context, no tags are loaded and the control ignores the mouse
				// instead.
				SilverDispatcher.StartSafeThread(InitializeTags, pageContext.FolderId);
			}
			else
			{
				LayoutRoot.IsHitTestVisible = false;
			}
		}
        
		private void tags_LayoutUpdated(object sender, EventArgs e)
		{
            // Example: a desired height of 40 with top and bottom margins of 5 gives 50 for both
            // the requested height and the maximum height.
            double size = tags.DesiredSize.Height + Margin.Bottom + Margin.Top;
            RequestedHeight = size;
            // The maximum height is assigned only when it is unset (NaN) or differs, which avoids
            // redundant assignments on each layout pass.
            if (Double.IsNaN(RequestedMaxHeight) || RequestedMaxHeight != size) RequestedMaxHeight = size;
        }

        /// <summary>
        /// Runs on a background thread with the folder id from the page context. Each of the three
        /// values is taken from the cached folder data when present; otherwise it is taken from the
        /// folder's entity header, which is fetched from the service.
        /// </summary>
        private void InitializeTags(string folderId)
        {
            var data = LocalServicesHelper.CachingService.GetFolderViewData(folderId);
            var header = new EntityHeaderData();
            var tagList = new List<string>();
            string shortName = string.Empty;
            string assemblyName = string.Empty;
            
            if (data != null && data.FolderData != null)
            {
                // SingleOrDefault throws if the cached data holds more than one entry named Tags.
                var pair = data.FolderData.SingleOrDefault(p => p.Name == "Tags");
                if (pair != null && pair.OutputValue != null)
                {
                    tagList.AddRange(pair.OutputValue as string[]);
                }
                else
                {
                    // data was not found, get it from the backend
                    header = SilverServices.FolderService.GetEntityByID(SilverServices.Context, folderId);
                    // The exception is thrown on the background thread, and the tag control is not
                    // initialized.
                    if (header == null) throw new InvalidOperationException("Folder not found.");

                    tagList.AddRange(GetFromServices(folderId, header));
                    shortName = header.ShortTypeName;
                    assemblyName = header.TypeName;
                }

                var pairType = data.FolderData.SingleOrDefault(p => p.Name == "TypeName");

                if (pairType != null && pairType.OutputValue != null)
                {
                    assemblyName = pairType.OutputValue as string;
                }
                else
                {
                    // The header starts as an empty instance, so when the tags came from the cache
                    // its TypeName is null and the folder is fetched here; a header already
                    // fetched with a type name is reused.
                    if (header.TypeName == null) header = SilverServices.FolderService.GetEntityByID(SilverServices.Context, folderId);

                    assemblyName = header.TypeName;
                }

                var pairShortName = data.FolderData.SingleOrDefault(p => p.Name == "ShortTypeName");

                if (pairShortName != null && pairShortName.OutputValue != null)
                {
                    shortName = pairShortName.OutputValue as string;
                }
                else
                {
                    // The header is fetched again only if the current header still lacks a short
                    // type name.
                    if (header.ShortTypeName == null) header = SilverServices.FolderService.GetEntityByID(SilverServices.Context, folderId);

                    shortName = header.ShortTypeName;
                }
            }
            else
            {
                // data was not found, get it from the backend
                header = SilverServices.FolderService.GetEntityByID(SilverServices.Context, folderId);
                if (header == null) throw new InvalidOperationException("Folder not found.");

                tagList.AddRange(GetFromServices(folderId, header));
                shortName = header.ShortTypeName;
                assemblyName = header.TypeName;
            }

            if (RestrictedTagsOnly)
            {
                var byType = RestrictByType;
                
                // The flag and the chosen type name travel together as the extra argument to
                // Initialize; without the restriction, that argument is omitted.
                var customSettings = new Tuple<bool,string>(RestrictedTagsOnly, byType);

                // The call goes through the dispatcher because this method runs off the UI thread;
                // the null check skips it if the part was disposed first.
                if (tags != null) SilverDispatcher.Send(tags.Initialize, folderId, assemblyName, shortName, tagList.ToArray() ?? new string[]{}, customSettings);
            }
            else
            {
                if (tags != null) SilverDispatcher.Send(tags.Initialize, folderId, assemblyName, shortName, tagList.ToArray() ?? new string[] { });
            }
        }
        
		private string[] GetFromServices(string folderId, EntityHeaderData entityHeaderData)
        {
			// The tags are looked up by folder id together with the type name from the header.
			var tags = SilverServices.TaggingService.GetTags(SilverServices.Context, folderId, entityHeaderData.TypeName);

			return tags;
        }

        /// <summary>
        /// Overridden only to hide the property from the property editor; the value is still set on
        /// each layout pass by tags_LayoutUpdated.
        /// </summary>
        [PropertyHidden]
        public override double RequestedHeight
        {
            get
            {
                return base.RequestedHeight;
            }
            set
            {
                base.RequestedHeight = value;
            }
        }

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

        private void UpdateTypedContent()
        {
            // Reads through the getter, so the UseFormFont choice is reflected in the styling.
            var labelAttribs = LabelAttributes;
            if (labelAttribs != null)
            {
                label.FontFamily = new System.Windows.Media.FontFamily(labelAttribs.FontFamily);
                label.FontSize = labelAttribs.FontSize;
                label.Foreground = ColorUtilities.GetBrush(labelAttribs.LabelColor);
                label.FontWeight = labelAttribs.IsBold ? FontWeights.Bold : FontWeights.Normal;
                label.FontStyle = labelAttribs.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                // A null value clears any underline that was set before.
                label.TextDecorations = labelAttribs.IsUnderlined ? TextDecorations.Underline : null;
            }
        }

        protected override void UIDispose(bool disposing)
        {
            if (tags != null)
            {
                // The handler is detached before disposal, and the field is nulled so a tag load
                // that finishes later skips sending to the control.
                tags.LayoutUpdated -= tags_LayoutUpdated;
                tags.Dispose();
                tags = null;
            }

            base.UIDispose(disposing);
        }
    }
}
