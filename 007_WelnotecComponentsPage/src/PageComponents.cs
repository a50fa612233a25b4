/*
 * Provides two configurable page buttons that open a folder when clicked. NavigateToFolder holds a
 * folder id chosen at design time, reports it as an element usage with role "Folder", and opens it
 * on click. NavigateToParentFolder takes the folder id from the page's PageContext, looks that
 * folder up on a worker thread, and opens its EntityFolderID on the dispatcher. It also has label
 * alignment properties, and OnPropertyChanged turns each one into the WPF alignment of
 * TypedContent.
 */
using NorbeTix.UI.Forms;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using Welnotec.Components.Page.Components;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using Welnotec.Components;
using static NorbeTix.UI.SilverServices;
using ImageTools;
using ImageTools.IO.Png;
using NorbeTix.UI;

namespace Welnotec.Components.Page
{
    public class NavigateToFolder : ConfigurableButton
    {


		private string folder;
		///<summary>
        /// Folder to navigate
        ///</summary>
		[RequiredProperty("Please Pick Folder")]
		[WritableValue]
		[PropertyClassification(0, "Folder", new string[]{"Folder Settings"})]
		[FolderPickerEditor]
		public string Folder
		{
			get
			{
				return folder;
			}
			set
			{
				ChangeProperty(ref folder, value, "Folder");

			}
		}

        public override ElementUsageData[] GetElementUsages()
        {
            // Starts from the base usages and treats a null base result as empty, so the array
            // returned is never null. For example, a null base result with Folder set gives one
            // entry.
            List<ElementUsageData> datas = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            // A folder that is null, empty or only whitespace adds no usage.
            if (!String.IsNullOrWhiteSpace(Folder))
                datas.Add(new ElementUsageData
                {
                    ToEntityId = Folder,
                    Role = "Folder"
                });

            return datas.ToArray();
        }

        public NavigateToFolder()
        {
            this.Text = "Navigate To Folder";
            this.SelectedButtonType = ButtonType.Button;
            
        }

        public override void OnConfigurableButtonClicked(object sender, RoutedEventArgs e)
        {
			// Only null throws here; an empty string still goes on to OpenFolder.
			if(folder == null)
				throw new Exception("Folder cannot be null");

            LocalServicesHelper.NavigationService.OpenFolder(folder);		

		}
    }
	
	public class NavigateToParentFolder : Welnotec.Components.Page.Components.ConfigurableButton
    {
        /// <summary>
        /// These fields may hold None; the getters below turn None into a default, so callers never
        /// see it.
        /// </summary>
        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment;

		///<summary>
		/// Horizontal Alignment
		///</summary>
		[PropertyClassification(0, "Alignment", new string[]{"Common"})]
        [WritableValue]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // None reads as Left, so this getter never returns None.
                if (alignment == LabelAlignment.None)
                    return LabelAlignment.Left;
                return alignment;
            }
            set
            {
                alignment = value;
                this.OnPropertyChanged("LabelAlignment");
            }
        }

		///<summary>
		/// Vertical Alignment
		///</summary>
		[PropertyClassification(1, " Vertical Alignment", new string[]{"Common"})]
        [WritableValue]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // None reads as VerticalCenter, so this getter never returns None.
                if (labelVerticalAlignment == LabelVerticalAlignment.None)
                    return LabelVerticalAlignment.VerticalCenter;
                return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                this.OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        public NavigateToParentFolder()
        {
            this.Text = "Navigate To Folder";
            this.SelectedButtonType = ButtonType.Button;
            
        }

        public override void OnConfigurableButtonClicked(object sender, RoutedEventArgs e)
        {
			// The context is read here on the calling thread, before the worker thread starts and
			// captures it.
			PageContext context = this.GetProvidedStuff<PageContext>();
			// The folder lookup runs off the UI thread; only the navigation is sent back through
			// the dispatcher.
			SilverDispatcher.StartThread(() =>
			{
				Folder currentFolder = SilverServices.FolderService.GetByID(SilverServices.Context, context.FolderId);
				
				// If the folder is not found or has no EntityFolderID, the click does nothing and
				// raises no error.
				if (currentFolder == null || String.IsNullOrEmpty(currentFolder.EntityFolderID))
					return;

				SilverDispatcher.Send(() => LocalServicesHelper.NavigationService.OpenFolder(currentFolder.EntityFolderID));
			});

		}
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);



            // Reads the value through the getter, so a stored None becomes Left. Any value other
            // than Left or Right, such as Center, gives Center.
            if (e.PropertyName == "LabelAlignment")
            {
                LabelAlignment la = this.LabelAlignment;
                if (la == LabelAlignment.Left)
                    TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                else if (la == LabelAlignment.Right)
                    TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                else
                    TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;


            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                LabelVerticalAlignment la = this.LabelVerticalAlignment;
                // Reads through the getter, so None becomes VerticalCenter. Any value other than
                // VerticalTop or VerticalBottom gives Center.
                if (la == LabelVerticalAlignment.VerticalTop)
                    TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                else if (la == LabelVerticalAlignment.VerticalBottom)
                    TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                else
                    TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
        }
    }
}
