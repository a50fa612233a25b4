/*
 * Describes one grid row or column as a set of observable settings and turns them into the
 * GridLength that SilverGrid puts on its row and column definitions. Each setter stores its value
 * and raises PropertyChanged with the property's name. The column subclass overrides the three
 * sizes only to attach width labels and the WritableValue mark. In the base class, only LayoutType
 * carries that mark.
 */
using System.ComponentModel;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using Welnotec.Designers.Forms.Containers.Internals;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// A row or column of a SilverGrid: its size, size limits and how it sizes (fixed pixels,
    /// grows with its content, or takes a share of the free space).
    /// </summary>
    [Writable]
    public abstract class SilverGridLayoutEntity : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults: a share of 1, no lower limit, no upper limit, and sizing by share. A new
        /// entity therefore takes an equal share of the free space.
        /// </summary>
        private double requestedSize = 1;
        private double minSize = 0;
        private double maxSize = double.PositiveInfinity;
        private LayoutElementType layoutType = LayoutElementType.Resize;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual double RequestedSize
        {
            get { return requestedSize; }
            set { requestedSize = value; OnPropertyChanged("RequestedSize"); }
        }

        public virtual double MinSize
        {
            get { return minSize; }
            set { minSize = value; OnPropertyChanged("MinSize"); }
        }

        public virtual double MaxSize
        {
            get { return maxSize; }
            set { maxSize = value; OnPropertyChanged("MaxSize"); }
        }

        [WritableValue]
        [PropertyClassification(3, "Layout type", new string[] { "Size" })]
        public LayoutElementType LayoutType
        {
            get { return layoutType; }
            set { layoutType = value; OnPropertyChanged("LayoutType"); }
        }

        /// <summary>
        /// Fixed is RequestedSize pixels, Grow follows the content, Resize is a RequestedSize share
        /// of the free space.
        /// </summary>
        public GridLength ToGridLength()
        {
            // Example: RequestedSize 2 with Resize gives 2*, which is twice the space of a 1*
            // neighbour, and with Fixed it gives 2 pixels. Any type other than Fixed or Grow falls
            // to the share case. The minimum and maximum are not applied here; SilverGrid sets
            // them on the definition.
            switch (layoutType)
            {
                case LayoutElementType.Fixed:
                    return new GridLength(requestedSize, GridUnitType.Pixel);
                case LayoutElementType.Grow:
                    return GridLength.Auto;
                default:
                    return new GridLength(requestedSize, GridUnitType.Star);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Represents a Column in a SilverGrid
    /// </summary>
    [Writable]
    public sealed class SilverGridColumn : SilverGridLayoutEntity
    {
        /// <summary>
        /// Storage and the change notice stay in the base property. This override only adds the
        /// label and the WritableValue mark.
        /// </summary>
        [PropertyClassification(0, "Requested width", new string[] { "Size" })]
        [WritableValue]
        public override double RequestedSize
        {
            get { return base.RequestedSize; }
            set { base.RequestedSize = value; }
        }

        [PropertyClassification(1, "Minimum width", new string[] { "Size" })]
        [WritableValue]
        public override double MinSize
        {
            get { return base.MinSize; }
            set { base.MinSize = value; }
        }

        [PropertyClassification(2, "Maximum width", new string[] { "Size" })]
        [WritableValue]
        public override double MaxSize
        {
            get { return base.MaxSize; }
            set { base.MaxSize = value; }
        }
    }
}
