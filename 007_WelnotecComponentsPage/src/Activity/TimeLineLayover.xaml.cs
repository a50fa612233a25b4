/*
 * Draws a tick mark for each timeline entry on a grid split into 100 equal rows, so a row index
 * stands for a percentage of the timeline's height. SetTimelineTicks sorts the entries by
 * CreatedOnDate and places each one by its share of the time between the first and last entry. It
 * stores that share back into the entry's Percentage when the field is empty, then adds a short
 * line in column 1 of the matching row. Only one tick is drawn per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnotec.Components.Page.Activity {
    public partial class TimeLineLayover : UserControl
    {
        /// <summary>
        /// The 100 star-sized rows make row N sit at N percent of the control's height.
        /// SetTimelineTicks relies on this when it uses a percentage directly as a row index.
        /// </summary>
        public TimeLineLayover() {
            // Required to initialize variables
            InitializeComponent();
            
            // Create and set 100 rows
            for (int i = 0; i < 100; i++) {
                this.LayoutRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }
        }

        /// <summary>
        /// Drops the milliseconds before taking the ticks. For example, 10:00:00.750 and
        /// 10:00:00.000 give the same value.
        /// </summary>
        private double GetTicks(DateTime dateTime) {
            int millisecond = dateTime.Millisecond;
            return dateTime.AddMilliseconds(-1 * millisecond).Ticks;
        }

        public void SetTimelineTicks(FolderTimelineData[] timelineData, bool showInDescendingOrder) {
            // Existing ticks are removed first, so repeated calls rebuild the timeline instead of
            // stacking lines.
            LayoutRoot.Children.Clear();

            // Percentages that already have a tick
            List<int> percentageIncremental = new List<int>();

            // Fill all with 0
            int currentPercentage = 0;
            if (timelineData != null) {
                // OrderBy returns a new sorted array, leaving the caller's array order untouched.
                // The entries are the same objects, so the Percentage values written below are
                // visible to the caller.
                timelineData = timelineData.OrderBy(x => x.CreatedOnDate).ToArray();
            }
            if (timelineData == null || timelineData.Length == 0) {
                return;
            }
            // Get difference
            DateTime endDate = timelineData.Last().CreatedOnDate;
            double startTime = GetTicks(timelineData.First().CreatedOnDate);
            // The end keeps its milliseconds while the start does not, so with one entry, or all
            // entries in the same second, the divisor is 0 or under one second; a divisor of 0
            // places the entries at 0.
            double endTime = endDate.Ticks;
            double currentTime = 0;
            DateTime lastUpdatedDate = timelineData.First().CreatedOnDate;
            foreach (FolderTimelineData eachData in timelineData) {
                // Example: first entry 10:00:00, last entry 10:01:40 (a 100-second span), this
                // entry 10:00:25. The result is 25 / 100 * 100 = 25.
                if (string.IsNullOrEmpty(eachData.Percentage) == true) {
                    currentTime = GetTicks(eachData.CreatedOnDate);
                    double percentage = (endTime == startTime) ? 0 : ((currentTime - startTime) / (endTime - startTime)) * 100;
                    // Math.Round here rounds half to even, so 12.5 becomes "12" and 13.5 becomes
                    // "14".
                    eachData.Percentage = Math.Round(percentage, 0) + string.Empty;
                }
                Canvas newControl = new Canvas();
                newControl.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);

                // Splitter
                Line line = new Line();
                line.StrokeThickness = 2;
                line.X1 = 2;
                line.X2 = 10;
                line.Y1 = 0;
                line.Y2 = 0;

                #region Setting Percentages
                if (string.IsNullOrEmpty(eachData.Percentage) == false) {
                    // A preset Percentage that is not a whole number, such as "12.5", makes
                    // int.Parse throw.
                    currentPercentage = int.Parse(eachData.Percentage);

                    // Descending order?
                    if (showInDescendingOrder) {
                        // This flips the position, so 25 becomes 75 and the first entry ends up at
                        // the bottom.
                        currentPercentage = 100 - currentPercentage;
                    }
                }
                // The first entry to reach a percentage keeps that row, and later entries with the
                // same value get no tick.
                if (percentageIncremental.Contains(currentPercentage)) {
                    continue;
                }
                #endregion
                    
                // A tick at row 0 is drawn 6 units below its canvas's top edge instead of on it.
                if (currentPercentage == 0) {
                    line.Y1 = 6;
                    line.Y2 = 6;
                }

                line.Stroke = new SolidColorBrush(GetColorForItem(eachData));

                newControl.Children.Add(line);
                percentageIncremental.Add(currentPercentage);
                // Set the row
                Grid.SetRow(newControl, currentPercentage);
                Grid.SetColumn(newControl, 1);
                LayoutRoot.Children.Add(newControl);
            }
        }

        /// <summary>
        /// Every entry gets the same blue color, whatever its data.
        /// </summary>
        private System.Windows.Media.Color GetColorForItem(FolderTimelineData eachData) {
            return System.Windows.Media.Colors.Blue;
        }
    }
}
