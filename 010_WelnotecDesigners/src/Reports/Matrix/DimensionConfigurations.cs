using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// A dimension made of inner configurations (the calculations of a calc dimension, the summaries
    /// of a summary dimension). The template lists Configurations; every change of the list marks
    /// each item with its parent and lets the subclass react.
    /// </summary>
    public abstract class DimensionConfigurations : DimensionConfig
    {
        protected readonly ObservableCollection<DimensionConfig> configurations = new ObservableCollection<DimensionConfig>();

        protected DimensionConfigurations()
        {
            configurations.CollectionChanged += OnConfigurationsChanged;
        }

        /// <summary>The inner configurations, in the order of the definition.</summary>
        public ObservableCollection<DimensionConfig> Configurations
        {
            get { return configurations; }
        }

        /// <summary>The inner configurations, as the matrix searches its element tree.</summary>
        public IEnumerable<DimensionConfig> DimensionConfigs
        {
            get { return configurations; }
        }

        public bool HasManyConfigurations
        {
            get { return configurations.Count > 1; }
        }

        private void OnConfigurationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (DimensionConfig item in e.NewItems)
                {
                    item.ParentDimension = this;
                    item.Orientation = Orientation;
                    AfterConfiguringItem(item);
                }
            }
            AfterCollectionChanged();
        }

        /// <summary>A new definition brings its own inner configurations.</summary>
        protected override void BeforeDimensionIsSet()
        {
            base.BeforeDimensionIsSet();
            configurations.Clear();
        }

        protected virtual void AfterConfiguringItem(DimensionConfig item)
        {
        }

        protected virtual void AfterCollectionChanged()
        {
        }

        /// <summary>Confirming the dimension ends the editing of its inner configurations as well.</summary>
        public override void Confirm()
        {
            foreach (DimensionConfig item in configurations)
            {
                if (item.IsEditing)
                    item.Confirm();
            }
            base.Confirm();
        }
    }
}
