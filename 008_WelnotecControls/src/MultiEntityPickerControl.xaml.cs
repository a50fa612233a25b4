/*
 * Keeps an ordered array of picked entities and shows it through one of two child editors chosen
 * at construction: `list` for ButtonList or `links` for LinkList. Every change assigns a new or
 * re-assigned array to Entities, whose setter redraws the active editor through RefreshList.
 * Initialize must run before any button works, because it stores the model and type name and wires
 * the editor's add, delete and move events. Entities come in from a folder or entity dialog,
 * chosen by the model's type, or from a text search. Changes are reported through OnAdd, OnRemove
 * and OnMove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Controls
{
    public partial class MultiEntityPickerControl
    {
        /// <summary>
        /// Passed to the link editor with the ids so it can build its links; set only by
        /// Initialize.
        /// </summary>
        private string typeName;
        /// <summary>
        /// Fixed by the constructor; every branch below dispatches on it, and values other than
        /// ButtonList and LinkList make RefreshList, GetSelectedIndex and SetSelectedIndex throw.
        /// </summary>
        private ArrayEditorType editorType;
        /// <summary>
        /// Kept in a field so the Closed handler can read the result from the same dialog that was
        /// shown; each Add click replaces it.
        /// </summary>
        private FolderPickerDialog folderPickerDialog;
        private EntityPickerDialog pickerDialog;

        /// <summary>
        /// True only when the model is a FolderPickerModel, which makes Add open the folder dialog
        /// instead of the entity dialog.
        /// </summary>
        public bool PickingFolders { get { return this.Model is FolderPickerModel; } }

        /// <summary>
        /// Must not be set to null, since the setter calls RefreshList, which enumerates the array
        /// at once.
        /// </summary>
        public EntityHeaderData[] Entities
        {
            get { return entities; }
            set
            {
                // Assigning, even the same contents, is what redraws the editor; code that changes
                // the array in place must assign it again.
                entities = value;
                RefreshList();
            }
        }

        public string[] GetEntityIds()
        {
            return this.Entities.Select(e => e.Id).ToArray();
        }

        public string[] GetEntityNames()
        {
            return this.Entities.Select(e => e.EntityName).ToArray();
        }

        public BaseEntityPickerModel Model { get; set; }
        public event EventHandler OnAdd;

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null call.
        /// </summary>
        public void InvokeOnAdd(EventArgs e)
        {
            EventHandler eh = OnAdd;
            if (eh != null)
                eh(this, e);
        }

        public event EventHandler OnRemove;

        public void InvokeOnRemove(EventArgs e)
        {
            EventHandler eh = OnRemove;
            if (eh != null)
                eh(this, e);
        }
        public event EventHandler OnMove;

        public void InvokeOnMove(EventArgs e)
        {
            EventHandler eh = OnMove;
            if (eh != null)
                eh(this, e);
        }

        /// <summary>
        /// Starts empty rather than null so the id and name getters and RefreshList work before
        /// anything is picked.
        /// </summary>
        private EntityHeaderData[] entities = new EntityHeaderData[0];

        /// <summary>
        /// LinkList is the default editor; the choice cannot be changed later.
        /// </summary>
        public MultiEntityPickerControl(ArrayEditorType arrayEditorType = ArrayEditorType.LinkList)
        {
            this.editorType = arrayEditorType;
            this.InitializeComponent();
        }

        public void Initialize(BaseEntityPickerModel model, string typeName)
        {
            this.Model = model;
            this.typeName = typeName;
            // ButtonList supports only add and delete; its move events are not wired, so
            // reordering is possible only in LinkList mode.
            if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.ButtonList)
            {
                this.links.Visibility = System.Windows.Visibility.Collapsed;
                this.list.OnAddClick += btnAdd_Click;
                this.list.OnDeleteClick += btnRemove_Click;
            }
            else if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.LinkList)
            {
                this.list.Visibility = System.Windows.Visibility.Collapsed;
                links.Visibility = System.Windows.Visibility.Visible;
                links.Initialize(false);
                links.OnAddClick += btnAdd_Click;
                links.OnDeleteClick += btnRemove_Click;
                links.OnMoveUpClick += MoveUpClick;
                links.OnMoveDownClick += MoveDownClick;
            }
        }

        /// <summary>
        /// Write-only; hides or shows the search area and has no other effect.
        /// </summary>
        public bool ShowSearch
        {
            set
            {
                if (!value)
                    this.searchGrid.Visibility = System.Windows.Visibility.Collapsed;
                else
                    this.searchGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }

        // Refresh binding
        private void RefreshList()
        {
            // Names and ids are taken in the same order, so position i in the editor matches
            // Entities[i].
            string[] items = this.Entities.Select(e => e.EntityName).ToArray();
            string[] ids = this.Entities.Select(e => e.Id).ToArray();

            if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.ButtonList)
                this.list.SetItems(items);
            else if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.LinkList)
                this.links.SetItems(items, typeName, ids);
            else
                throw new NotSupportedException("Unknown editor type: " + editorType);
        }

        /// <summary>
        /// Ignores null and any entity whose Id is already present, so picking A again when the
        /// list is [A, B] leaves it unchanged; otherwise appends and refreshes through the setter.
        /// </summary>
        private void AddEntity(EntityHeaderData entity)
        {
            if (entity == null)
                return;
            if (this.Entities.Any(e => e.Id == entity.Id))
                return;
            this.Entities = this.Entities.Concat(new EntityHeaderData[] { entity }).ToArray();
        }

        private void RemoveEntity(EntityHeaderData entity)
        {
            if (entity == null)
                return;
            if (!this.Entities.Contains(entity))
                return;
            // Builds a new array without the entity and assigns it, which triggers the redraw.
            this.Entities = this.Entities.Except(new EntityHeaderData[] { entity }).ToArray();
        }

        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (PickingFolders)
            {
                folderPickerDialog = new FolderPickerDialog(this.Model as FolderPickerModel, true);
                folderPickerDialog.Closed += new EventHandler(folderPickerDialog_Closed);
                folderPickerDialog.Show();
            }
            else
            {
                pickerDialog = new EntityPickerDialog(Model, true);
                pickerDialog.Closed += new EventHandler(pickerDialog_Closed);
                pickerDialog.Show();
            }
        }

        private void folderPickerDialog_Closed(object sender, EventArgs e)
        {
            // Acts only when the dialog closed with a true result; cancel or close leaves the list
            // alone.
            if (folderPickerDialog.DialogResult.GetValueOrDefault() && folderPickerDialog.DialogResult != null)
            {
                string entityName = folderPickerDialog.GetPickedEntityName();

                if (!String.IsNullOrEmpty(entityName))
                {
                    // The cast may give null, which AddEntity ignores; OnAdd is still raised
                    // whenever a name was picked, including when AddEntity skipped a duplicate.
                    EntityHeaderData entity = folderPickerDialog.PickedItem.Data as EntityHeaderData;

                    // Add the item to the list of entities
                    this.AddEntity(entity);

                    InvokeOnAdd(EventArgs.Empty);
                }
            }
        }

        private void pickerDialog_Closed(object sender, EventArgs e)
        {

            // Same flow as the folder case, but reading the entity dialog.
            if (pickerDialog.DialogResult.GetValueOrDefault() && pickerDialog.DialogResult != null)
            {
                string entityName = pickerDialog.GetPickedEntityName();

                if (!String.IsNullOrEmpty(entityName))
                {
                    EntityHeaderData entity = pickerDialog.PickedItem.Data as EntityHeaderData;

                    // Add the item to the list of entities
                    this.AddEntity(entity);

                    InvokeOnAdd(EventArgs.Empty);
                }
            }
        }

        private void btnRemove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int selectedIdx = this.GetSelectedIndex();

            // The editor returns -1 for no selection; the length check also guards against an
            // index past the end of the array.
            if (selectedIdx != -1 && Entities.Length > selectedIdx)
            {
                this.RemoveEntity(Entities[selectedIdx]);
                this.InvokeOnRemove(EventArgs.Empty);
            }
        }

        private void MoveUpClick(object sender, System.Windows.RoutedEventArgs e)
        {
            int selectedIdx = this.GetSelectedIndex();

            // The first item cannot move up. Example: with [A, B, C] and index 2 selected, B and C
            // swap to give [A, C, B], and the selection moves to index 1 so C stays selected.
            if (selectedIdx != -1 && selectedIdx != 0 && this.Entities.Length > selectedIdx)
            {
                // move selected item up
                MoveUpEntity(selectedIdx);
                this.InvokeOnMove(EventArgs.Empty);
                if (selectedIdx > 0)
                    this.SetSelectedIndex(selectedIdx - 1);
            }
        }

        private void MoveDownClick(object sender, System.Windows.RoutedEventArgs e)
        {
            int selectedIdx = this.GetSelectedIndex();

            // The last item cannot move down. Example: with three items and index 1 selected,
            // items 1 and 2 swap and the selection moves to 2.
            if (selectedIdx > -1 && selectedIdx < this.Entities.Length - 1)
            {
                // move selected item down
                MoveDownEntity(selectedIdx);
                this.InvokeOnMove(EventArgs.Empty);
                if (selectedIdx + 1 < this.Entities.Length)
                    this.SetSelectedIndex(selectedIdx + 1);
            }
        }

        /// <summary>
        /// Both editors report the array position of the selection, or -1 when nothing is selected.
        /// </summary>
        private int GetSelectedIndex()
        {
            if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.ButtonList)
                return this.list.GetSelectedIndex();
            else if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.LinkList)
                return this.links.GetSelectedItemArrayIndex();
            else
                throw new NotSupportedException("Unknown editor type: " + editorType);
        }

        private void SetSelectedIndex(int index)
        {
            if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.ButtonList)
                this.list.SetSelectedIndex(index);
            else if (editorType == DecisionsFramework.Design.Properties.Attributes.ArrayEditorType.LinkList)
                this.links.SelectItemByArrayIndex(index);
            else
                throw new NotSupportedException("Unknown editor type: " + editorType);
        }

        private void MoveUpEntity(int selectedIdx)
        {
            EntityHeaderData temp = this.Entities[selectedIdx];
            // The swap changes the current array in place, which alone would not redraw the
            // editor.
            this.Entities[selectedIdx] = this.Entities[selectedIdx - 1];
            this.Entities[selectedIdx - 1] = temp;
            // Re-assigning a copy through the setter is what makes RefreshList show the new order.
            this.Entities = this.Entities.ToArray();
        }

        private void MoveDownEntity(int selectedIdx)
        {
            // Mirror of MoveUpEntity, swapping with the next item instead of the previous one.
            EntityHeaderData temp = this.Entities[selectedIdx];
            this.Entities[selectedIdx] = this.Entities[selectedIdx + 1];
            this.Entities[selectedIdx + 1] = temp;
            this.Entities = this.Entities.ToArray();
        }

        /// <summary>
        /// Searches the typed text through the model's loader off the UI thread. A single match is
        /// added like a pick from the dialog; otherwise the message tells how many were found.
        /// </summary>
        private void btnSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string text = this.txtSearch.Text;
            if (String.IsNullOrWhiteSpace(text) || this.Model == null)
                return;

            this.txtSearchMessage.Text = "Searching...";
            // The model is read once on the UI thread, so the search uses the model that was
            // current at the click even if Model changes meanwhile.
            BaseEntityPickerModel model = this.Model;
            DecisionsFramework.SL.SilverDispatcher.StartSafeThread(() =>
            {
                EntityHeaderData[] found = model.DataLoader.SearchEntities(text);
                // The results are applied inside this callback, so the text boxes and Entities are
                // changed there and not on the search thread.
                DecisionsFramework.SL.SilverDispatcher.SafeSend(() =>
                {
                    if (found.Length == 1)
                    {
                        this.txtSearchMessage.Text = String.Empty;
                        this.txtSearch.Text = String.Empty;
                        // AddEntity still skips an entity that is already listed, although the
                        // search box is cleared either way.
                        this.AddEntity(found[0]);
                        InvokeOnAdd(EventArgs.Empty);
                    }
                    else
                    {
                        this.txtSearchMessage.Text = found.Length == 0
                            ? "Nothing found."
                            : String.Format("{0} found; type more of the name or use Add.", found.Length);
                    }
                });
            });
        }
    }
}
