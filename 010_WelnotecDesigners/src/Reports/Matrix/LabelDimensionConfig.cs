/*
 * Represents a label dimension in the matrix designer as a styled WPF element whose Title
 * dependency property defaults to "Label". GetDimensionConfig creates a fresh instance, and
 * PopulateDimensionConfiguration then copies the dimension's name into Title. The static
 * DimensionType ties this config to the LabelDimension type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Report.Matrix.Dimensions;

namespace Welnotec.Designers.Reports.Matrix
{
    public class LabelDimensionConfig : DimensionConfig
    {
        private const string DefaultDimensionName = "Label";

        private static Type dimensionType = typeof(LabelDimension);
        public static Type DimensionType
        {
            get { return dimensionType; }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(LabelDimensionConfig),new PropertyMetadata(DefaultDimensionName));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            // The setter is internal, so outside this assembly Title is read-only and is set only
            // through PopulateDimensionConfiguration.
            internal set
            {
                SetValue(TitleProperty, value);
            }
        }

        public LabelDimensionConfig()
        {
            this.Style = MatrixResources.LabelDimensionConfig;
        }

        public static LabelDimensionConfig GetDimensionConfig(LabelDimension dimension)
        {
            // Returns a new config whose Title still holds the "Label" default until
            // PopulateDimensionConfiguration runs.
            return new LabelDimensionConfig();
        }

        public static void PopulateDimensionConfiguration(LabelDimension dimension, LabelDimensionConfig dimensionConfig)
        {
            // Overwrites the default title with the dimension's own name.
            dimensionConfig.Title = dimension.DimensionName;
        }
    }
}
