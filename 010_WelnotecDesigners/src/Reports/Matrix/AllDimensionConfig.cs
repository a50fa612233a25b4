/*
 * Shows a dimension that spans all rows under one titled header, and keeps the title from before
 * an edit so Cancel can put it back.
 */
using System;
using System.Windows;
using DecisionsFramework.Design.Report.Matrix.Dimensions;

namespace Welnotec.Designers.Reports.Matrix
{
    /// <summary>
    /// Config of a dimension over all rows (AllDimension): one header with a title.
    /// </summary>
    public class AllDimensionConfig : DimensionConfig
    {
        private string previousTitle;

        public static Type DimensionType
        {
            get { return typeof(AllDimension); }
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(AllDimensionConfig), new PropertyMetadata("All"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public AllDimensionConfig()
        {
            Style = MatrixResources.AllDimensionConfig;
        }

        public static AllDimensionConfig GetDimensionConfig(AllDimension dimension)
        {
            return new AllDimensionConfig();
        }

        public static void PopulateDimensionConfiguration(AllDimension dimension, AllDimensionConfig dimensionConfig)
        {
            // A null or empty DimensionName leaves Title at its default, "All".
            if (!string.IsNullOrEmpty(dimension.DimensionName))
                dimensionConfig.Title = dimension.DimensionName;
        }

        protected override void BeforeEdit()
        {
            base.BeforeEdit();
            // Saved after the base snapshot of sort method and field, so Cancel can put back all
            // three.
            previousTitle = Title;
        }

        public override void Cancel()
        {
            // The title is restored before the base Cancel turns editing off and tells the
            // controller the edit ended.
            Title = previousTitle;
            base.Cancel();
        }
    }
}
