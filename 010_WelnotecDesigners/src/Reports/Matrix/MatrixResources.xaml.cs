/*
 * Exposes styles from one XAML resource dictionary as static properties, so code can get a style
 * without a visual tree to look it up in. One private instance of this UserControl is built the
 * first time any static member is used. Its constructor loads the markup, which fills `Resources`.
 * Each getter looks up one fixed key and casts with `as`. If the key is absent or holds something
 * other than a `Style`, the getter returns null. The dimension config controls assign these styles
 * to `Style` in their constructors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnotec.Designers.Reports.Matrix;

namespace Welnotec.Designers.Reports.Matrix
{
    public partial class MatrixResources : UserControl
    {
        /// <summary>
        /// Created once, when the class is first touched. A WPF element stays tied to the thread
        /// that built it, so the first access should come from the UI thread.
        /// </summary>
        private static MatrixResources Instance = new MatrixResources();

        /// <summary>
        /// Internal, so outside this assembly the resources are reached only through the static
        /// getters below.
        /// </summary>
        internal MatrixResources()
        {
            // Parses the XAML. The resource lookups depend on it, because until it runs
            // `Resources` holds none of the keys used below.
            InitializeComponent();
        }

        public static Style NumberFormatStringEditor
        {
            // Every getter follows this pattern: an indexer lookup by key, then an `as Style` cast
            // that yields null instead of throwing.
            get { return Instance.Resources["NumberFormatStringEditor"] as Style; }
        }

        public static Style PercentConfig
        {
            get { return Instance.Resources["PercentConfig"] as Style; }
        }

        public static Style DimensionPlaceholder
        {
            get { return Instance.Resources["DimensionPlaceholder"] as Style; }
        }

        public static Style MatrixConfig
        {
            get { return Instance.Resources["MatrixConfig"] as Style; }
        }

        public static Style AxisConfig
        {
            get { return Instance.Resources["AxisConfig"] as Style; }
        }

        public static Style AllDimensionConfig
        {
            get { return Instance.Resources["AllDimensionConfig"] as Style; }
        }

        public static Style LabelDimensionConfig
        {
            get { return Instance.Resources["LabelDimensionConfig"] as Style; }
        }

        public static Style CalcDimensionConfig
        {
            get { return Instance.Resources["CalcDimensionConfig"] as Style; }
        }

        public static Style CalcFieldConfig
        {
            get { return Instance.Resources["CalcFieldConfig"] as Style; }
        }

        public static Style DataDimensionConfig
        {
            get { return Instance.Resources["DataDimensionConfig"] as Style; }
        }

        public static Style DateDimensionConfig
        {
            get { return Instance.Resources["DateDimensionConfig"] as Style; }
        }

        public static Style AgingDimensionConfig
        {
            get { return Instance.Resources["AgingDimensionConfig"] as Style; }
        }

        public static Style NumericRangeDimensionConfig
        {
            get { return Instance.Resources["NumericRangeDimensionConfig"] as Style; }
        }

        public static Style SummarizedValueDimensionConfig
        {
            get { return Instance.Resources["SummarizedValueDimensionConfig"] as Style; }
        }

        public static Style SummaryFieldConfig
        {
            get { return Instance.Resources["SummaryFieldConfig"] as Style; }
        }

        public static Style TotalConfig
        {
            get { return Instance.Resources["TotalConfig"] as Style; }
        }

        public static Style MatrixEditorContent
        {
            // The key strings must match the `x:Key` values in the markup exactly. A renamed key
            // makes its getter return null, and the constructors that use it would then assign a
            // null style.
            get { return Instance.Resources["MatrixEditorContent"] as Style; }
        }
    }
}
