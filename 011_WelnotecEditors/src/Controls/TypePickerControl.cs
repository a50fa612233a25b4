/*
 * Opens a pop-up window that lets the user pick a type name from a searchable list and reports the
 * choice through the TypeSelected event. Clicking the pick button builds fresh dialog content,
 * wires its OK, Cancel, list and search handlers, shows the window and fills the list. The
 * editorType field picks the source of names, and some sources load on a background thread and
 * then bind on the dispatcher. The Types field holds the full list that the search box filters.
 * The Type field follows the list selection, and OK raises the event with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI;
using DecisionsFramework.SL;

namespace Welnotec.Editors.Controls
{
    public partial class TypePickerControl : UserControl
    {


        public event EventHandler<TypeSelectedEventArgs> TypeSelected;

        public class TypeSelectedEventArgs : EventArgs
        {
            public string Type { get; private set; }
            public TypeSelectedEventArgs(string type)
            {
                this.Type = type;
            }
        }

        /// <summary>
        /// Raises TypeSelected only when a handler is attached, so a control with no subscribers
        /// skips the call.
        /// </summary>
        protected virtual void OnTypeSelected(string type)
        {
            if (this.TypeSelected != null)
            {
                this.TypeSelected(this, new TypeSelectedEventArgs(type));
            }
        }
        

        private TypePickerContent typePickerContent;
        /// <summary>
        /// Kept so the OK and Cancel handlers can close the window they belong to by setting
        /// DialogResult.
        /// </summary>
        SilverWindow window { get; set; }


        public TypeCategory editorType;

        public string[] Types { get; set; }
        public string Type { get; set; }


        public TypePickerControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click creates new content and a new window, so handlers are attached to that dialog
        /// only and the field now points at it.
        /// </summary>
        private void btnPickType_Click(object sender, RoutedEventArgs e)
        {
            typePickerContent = new TypePickerContent();
            typePickerContent.Height = 300;
            typePickerContent.Width = 650;
            typePickerContent.btnOK.Click+=new RoutedEventHandler(btnOK_Click);
            typePickerContent.btnCancel.Click+=new RoutedEventHandler(btnCancel_Click);
            typePickerContent.TypeListBox.SelectionChanged+=new SelectionChangedEventHandler(TypeListBox_SelectionChanged);
            typePickerContent.TypeSearchBox.TextChanged += new EventHandler<NorbeTix.UI.Controls.SilverSearchBox.TextItemChangedEventArgs>(TypeSearchBox_TextChanged);


            window = new SilverWindow(typePickerContent);
            window.Title = "Select Type";
            window.CanClose = true;

            window.Show();

            // Runs after Show, so the window opens at once. In the entity branches the list fills
            // later, when the background load finishes.
            PopulateTypeListBox();
             
        }


        void PopulateTypeListBox()
        {
            
            if (this.editorType == TypeCategory.EntityTypes)
            {
                SilverDispatcher.StartThread(() =>
                {
                    List<string> tempTypes = new List<string>();
                    // Entity types combine the full names of known non-array types with the folder
                    // entity types, in that order.
                    tempTypes.AddRange(DataPair.GetKnownTypes().Where(typeInfo => !typeInfo.IsArray).Select(typeInfo => typeInfo.FullName
                        ).ToArray());
                    tempTypes.AddRange(NorbeTix.UI.SilverServices.DataStructureService.GetAllFolderEntityTypes(NorbeTix.UI.SilverServices.Context));
                    // Types stays null until this thread finishes, so typing in the search box
                    // before then does not filter the list.
                    this.Types = tempTypes.ToArray();

                    // The list box is bound through SilverDispatcher.Send, because the load runs
                    // on a background thread.
                    SilverDispatcher.Send(() =>
                    {
                        typePickerContent.TypeListBox.ItemsSource = Types;
                    });
                });
            }
            else if (this.editorType == TypeCategory.EntityTypes_Folder)
            {
                SilverDispatcher.StartThread(() =>
                {
                    this.Types = NorbeTix.UI.SilverServices.DataStructureService.GetAllFolderEntityTypes(NorbeTix.UI.SilverServices.Context);
                    SilverDispatcher.Send(() =>
                    {
                        typePickerContent.TypeListBox.ItemsSource = Types;
                    });
                });
            }
            else if (this.editorType == TypeCategory.EnumTypes)
            {
                // Enum types are gathered on the calling thread, so the list is filled before this
                // method returns.
                List<string> tempTypes = new List<string>();
                tempTypes.AddRange(DataPair.GetKnownTypes().Where(typeInfo => typeInfo.IsEnum).Select(typeInfo => typeInfo.FullName
                    ).ToArray());
                this.Types = tempTypes.ToArray();
                typePickerContent.TypeListBox.ItemsSource = Types;
            }
        }

        void TypeSearchBox_TextChanged(object sender, NorbeTix.UI.Controls.SilverSearchBox.TextItemChangedEventArgs e)
        {
            // Each keystroke clears the chosen type. A row selected after the list is filtered
            // sets it again.
            this.Type = null;
            if (this.Types == null)
                return;
            // The match is a case-insensitive substring test. For example, typing "order" keeps
            // "Sales.OrderLine".
            IEnumerable<string> result = this.Types.Where(n => n.IndexOf(e.Data.ToString(), StringComparison.OrdinalIgnoreCase) >= 0);

            // The source is reset before the filtered sequence is bound. That sequence is a lazy
            // query over Types, evaluated when the list box enumerates it.
            typePickerContent.TypeListBox.ItemsSource = "";
            typePickerContent.TypeListBox.ItemsSource = result;
        }

        private void TypeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as happens when the items are replaced, leaves Type unchanged.
            if (((ListBox)sender).SelectedItem != null)
                this.Type = ((ListBox)sender).SelectedItem.ToString();
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes the window without raising TypeSelected.
            window.DialogResult = false;
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK checks the list's selected item, not the Type field, before accepting.
            if (typePickerContent.TypeListBox.SelectedItem == null)
                MessageDialog.Show("Required Field", "Please Select Type");
            else
            {
                // The event is raised before the window closes, so subscribers get the type while
                // the dialog is still open.
                this.OnTypeSelected(this.Type);
                window.DialogResult = true;
            }
        }
    }
}
