/*
 * Lets a user build a list of entities. The embedded picker chooses one entity, the add button
 * appends it, and the remove button drops the current list box selection. Initialize must run
 * first: it hands the model to the picker and, when IDs are given, loads them on a background
 * thread before setting Entities on the UI thread. Every change replaces the Entities array
 * through its setter, which rebuilds the list box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls
{
    public partial class MultiEntityTwoSidePickerControl : UserControl
    {

        public bool PickingFolders
        {
            get { return Model is FolderPickerModel; }

        }
        
        /// <summary>
        /// Starts as an empty array rather than null, so AddEntity and RemoveEntity can query it
        /// before anything is loaded.
        /// </summary>
        private EntityHeaderData[] _Entities = new EntityHeaderData[0];
        public EntityHeaderData[] Entities {get{return _Entities;}set{_Entities = value; RefreshList();}}


        
        private BaseEntityPickerModel _Model;
        public BaseEntityPickerModel Model { get { return _Model; } set { _Model = value; } }

        public MultiEntityTwoSidePickerControl()
        {
            InitializeComponent();
        }

        public void Initialize(BaseEntityPickerModel model, string[] pickedEntityIds = null)
        {
            this.Model = model;
            this.picker.Initialize(this.Model);

            //get all entities
            if (!ArrayUtilities.IsEmpty(pickedEntityIds))
            {
                // IDs are resolved one service call at a time off the UI thread, and IDs that come
                // back null are dropped. For example, three IDs with one unknown give two entries.
                SilverDispatcher.StartSafeThread(() =>
                {
                    List<EntityHeaderData> pickedEntities = new List<EntityHeaderData>();
                    foreach (string id in pickedEntityIds)
                    {
                        EntityHeaderData d = SilverServices.FolderService.GetEntityByID(SilverServices.Context, id);

                        if (d != null) pickedEntities.Add(d);
                    }

                    // Marshalled back to the UI thread because the Entities setter touches the
                    // list box.
                    SilverDispatcher.SafeSend(() =>
                        {
                            this.Entities = pickedEntities.ToArray();
                        });
                });
            }
        }

        private void RefreshList()
        {
            this.lstEntities.ItemsSource = null;
            // Only the displayed copy is sorted by EntityName; Entities itself keeps insertion
            // order. A null array leaves the list empty.
            if (Entities != null)
                this.lstEntities.ItemsSource = Entities.OrderBy(e => e.EntityName).ToArray();
        }

        public event EventHandler OnAdd;
        public void InvokeOnAdd(EventArgs e)
        {
            if (OnAdd != null) OnAdd(this, e);
        }

        public EventHandler<EventArgs> OnItemAdded;
        private void AddEntity(EntityHeaderData entity)
        {
            if (entity == null) return;
            // Duplicates are matched by Id, so picking the same entity twice changes nothing and
            // raises no item event.
            if (Entities.Any(e => e.Id == entity.Id)) return;

            this.Entities = this.Entities.Concat(new EntityHeaderData[] { entity }).ToArray();

            if (OnItemAdded != null)
                OnItemAdded(entity, null);
        }

        public event EventHandler OnRemove;
        public void InvokeOnRemove(EventArgs e)
        {
            if (OnRemove != null) OnRemove(this, e);
        }

        public EventHandler<EventArgs> OnItemRemoved;
        private void RemoveEntity(EntityHeaderData entity)
        {
            if (entity == null) return;
            // Membership here uses EntityHeaderData equality, not the Id comparison used when
            // adding.
            if (!Entities.Contains(entity)) return;
            
            this.Entities = this.Entities.Except(new EntityHeaderData[] { entity }).ToArray();

            if (OnItemRemoved != null)
            {
                OnItemRemoved(entity, null);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {


            string pickedEntityName = this.picker.GetPickedEntityName();

            if (!string.IsNullOrEmpty(pickedEntityName) && !this.lstEntities.Items.Contains(pickedEntityName))
            {
                // If the picked item's data is not an EntityHeaderData, AddEntity gets null and
                // returns, but OnAdd still fires.
                EntityHeaderData pickedEntity = this.picker.PickedItem.Data as EntityHeaderData;

                this.AddEntity(pickedEntity);

                this.InvokeOnAdd(null);
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // After a selection, OnRemove fires even when RemoveEntity found nothing to remove.
            if (this.lstEntities.SelectedItem != null)
            {
                this.RemoveEntity(this.lstEntities.SelectedItem as EntityHeaderData);

                InvokeOnRemove(null);
            }
        }
    }
}
