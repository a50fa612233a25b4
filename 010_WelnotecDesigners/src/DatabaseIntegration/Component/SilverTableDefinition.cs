/*
 * Adds insert, update, insert-or-update and delete switches to the shared table fields of the base
 * class. The constructor seeds the switches from a DatabaseTableDefinition and keeps that object.
 * GetTableDefinition runs InitDefinition on it, or on a new one, then copies the switches back.
 * Clearing the keys turns off every operation switch.
 */
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using System.ComponentModel;

namespace Welnotec.Designers.DatabaseIntegration.Component
{
    public class SilverTableDefinition : SilverBaseTableDefinition
    {
        /// <summary>
        /// Private to the class
        /// </summary>
        DatabaseTableDefinition tableDefinition;
        /// <summary>
        /// Operation switches; each setter raises a change only when the value actually flips.
        /// </summary>
        bool insert = false;
        bool update = false;
        bool insertOrUpdate = false;
        bool delete = false;

        public SilverTableDefinition()
        {
        }


        public SilverTableDefinition( DatabaseTableDefinition table )
            :base( table )
        {
            // Goes through the setters, so each switch loaded as true raises its change during
            // construction.
            this.Insert = table.Insert;
            this.Update = table.Update;
            this.InsertOrUpdate = table.InsertOrUpdate;
            this.Delete = table.Delete;

            tableDefinition = table;
        }

        /// <summary>
        /// We want to override that keys setter to make sure that when a table has no key
        /// defined that all other things are turned off.
        /// </summary>
        public override string[] Keys
        {
            get { return keys; }
            set
            {
                // This is a reference comparison. Reassigning the same array instance does nothing
                // even if its contents changed, while a new array with equal contents is still
                // applied.
                if (keys == value) return;

                keys = value;

                // A table without keys cannot support key-based operations, so the chained
                // assignment also clears GetById and Exists.
                if (keys == null || keys.Length == 0)
                    this.GetById = this.Exists = this.Delete = this.Insert = this.Update = this.InsertOrUpdate = false;



                // KeysString and IsKeyDefined are announced together with Keys, so bindings on
                // them refresh.
                this.OnPropertyChanged( "Keys" );
                this.OnPropertyChanged( "KeysString" );
                this.OnPropertyChanged( "IsKeyDefined" );
            }
        }

        public bool Insert
        {
            get { return insert; }
            set
            {
                if (insert == value) return;
                insert = value;
                this.OnPropertyChanged( "Insert" );
            }
        }

        public bool Update
        {
            get { return update; }
            set
            {
                if (update == value ) return;
                update = value;
                this.OnPropertyChanged( "Update" );
            }
        }

        public bool InsertOrUpdate
        {
            get { return insertOrUpdate; }
            set
            {
                if (insertOrUpdate == value ) return;
                insertOrUpdate = value;
                this.OnPropertyChanged( "InsertOrUpdate" );
            }
        }

        public bool Delete
        {
            get { return delete; }
            set
            {
                if (delete == value ) return;
                delete = value;
                this.OnPropertyChanged( "Delete" );
            }
        }


        internal DatabaseTableDefinition GetTableDefinition()
        {
            if (tableDefinition == null) tableDefinition = new DatabaseTableDefinition();
            // Base fields are written first, then the four switches on top.
            this.InitDefinition( tableDefinition );
            tableDefinition.Insert = this.Insert;
            tableDefinition.Update = this.Update;
            tableDefinition.InsertOrUpdate = this.InsertOrUpdate;
            tableDefinition.Delete = delete;
            return tableDefinition;
        }
    }
}
