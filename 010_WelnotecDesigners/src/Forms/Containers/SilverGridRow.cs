/*
 * Exposes a grid row's requested, minimum and maximum sizes, all held by SilverGridLayoutEntity,
 * under height labels. Each override forwards its get and set straight to the base member, adding
 * only the WritableValue and PropertyClassification attributes (order 0, 1, 2 in the "Size"
 * group).
 */
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Represents a Row in a SilverGrid
    /// </summary>
    [Writable]
    public sealed class SilverGridRow : SilverGridLayoutEntity
    {
        /// <inheritdoc/>
        [PropertyClassification(0, "Requested height", new string[] { "Size" })]
        [WritableValue]
        public override double RequestedSize
        {
            get
            {
                // Returns the base value unchanged, so rows and the base share one stored size.
                return base.RequestedSize;
            }
            set
            {
                // Writes through to the base, so its setter logic still runs.
                base.RequestedSize = value;
            }
        }

        /// <inheritdoc/>
        [PropertyClassification(1, "Minimum height", new string[] { "Size" })]
        [WritableValue]
        public override double MinSize
        {
            get
            {
                return base.MinSize;
            }
            set
            {
                // Forwarded like RequestedSize.
                base.MinSize = value;
            }
        }

        /// <inheritdoc/>
        [WritableValue]
        [PropertyClassification(2, "Maximum height", new string[] { "Size" })]
        public override double MaxSize
        {
            get
            {
                return base.MaxSize;
            }
            set
            {
                // Forwarded like RequestedSize.
                base.MaxSize = value;
            }
        }
    }
}
