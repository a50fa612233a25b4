/*
 * Turns a report Output into navigable chart data: each IntersectionData cell is placed under the
 * path of its row dimension (root name first) and grouped by series, in a map from path to series
 * name to items. The constructor picks one of three setup passes, which differ only in the series
 * key and in how the navigable flag is computed; every pass fills the series list last. GetItem
 * then reads one exact path and GetItems reads the level below a path, both dropping series not in
 * the filter. With a null Output nothing is filled and every query returns an empty dictionary.
 */
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Controls.Charting
{
    public class ChartSource
    {
        #region Constructors
        /// <summary>
        /// Reads every cell with its column name as series, so each column becomes one series and
        /// an item counts as having more below it when its dimension has children.
        /// </summary>
        public ChartSource(Output output)
        {
            this.series = new List<string>();
            this.data = new Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>>();
            this.source = output;
            this.SetupNavigation();
        }
        /// <summary>
        /// With useRow the series stay per column and an item is navigable when its path has more
        /// than one fragment; without it all cells go into one series named dimensionName and
        /// navigability follows child dimensions. UseRow keeps this choice for callers.
        /// </summary>
        public ChartSource(Output output, string dimensionName, bool useRow)
        {
            this.series = new List<string>();
            this.data = new Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>>();
            this.source = output;
            this.useRow = useRow;
            if (this.useRow)
                this.SetupNavigationByRow(dimensionName);
            else
                this.SetupNavigationByColumn(dimensionName);
        }
        #endregion

        #region Data Query Methods
        /// <summary>
        /// Returns the items stored at exactly this path, keyed by series, in a new dictionary with
        /// new lists; an empty path or one never stored gives an empty dictionary. Unlike GetItems
        /// it never looks at child paths.
        /// </summary>
        public Dictionary<string, List<AggregatedDataItem>> GetItem(IEnumerable<string> path)
        {
            Dictionary<string, List<AggregatedDataItem>> result = new Dictionary<string, List<AggregatedDataItem>>();
            PathInfo key = new PathInfo(path);
            if (!key.IsEmpty)
            {
                if (this.data.ContainsKey(key))
                {
                    foreach (var item in this.data[key])
                    {
                        // Only series collected during setup are returned, which keeps the result
                        // in line with GetSeries.
                        if (!this.series.Contains(item.Key))
                            continue;
                        if (!result.ContainsKey(item.Key))
                            result.Add(item.Key, new List<AggregatedDataItem>());
                        result[item.Key].AddRange(item.Value);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Uses every series found during setup as the filter.
        /// </summary>
        public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path)
        {
            return this.GetItems(path, this.series);
        }
        /// <summary>
        /// Collects items one level below path: for ["A"] that means keys like ["A","B"], not
        /// ["A","B","C"]. An empty path selects the one-fragment root keys instead. Null series
        /// means every series.
        /// </summary>
        public Dictionary<string, List<AggregatedDataItem>> GetItems(IEnumerable<string> path, IEnumerable<string> series)
        {
            // A null filter falls back to every series found during setup.
            series = series ?? this.series;
            Dictionary<string, List<AggregatedDataItem>> result = new Dictionary<string, List<AggregatedDataItem>>();
            List<PathInfo> keys = new List<PathInfo>();
            PathInfo testPath = new PathInfo(path);
            if (!testPath.IsEmpty)
            {
                // IsChildOf keeps only keys exactly one fragment longer that share every fragment
                // of the path, so for [A] the items of [A,B] and [A,C] are merged per series into
                // one list each.
                keys.AddRange(this.data.Keys.Where(item => item.IsChildOf(testPath)));
            }
            else
            {
                keys.AddRange(this.data.Keys.Where(item => item.IsRoot));
            }
            foreach (var key in keys)
            {
                foreach (var item in this.data[key])
                {
                    if (!series.Contains(item.Key))
                        continue;
                    if (!result.ContainsKey(item.Key))
                        result.Add(item.Key, new List<AggregatedDataItem>());
                    result[item.Key].AddRange(item.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the name of the Output's first column, or null when there is no Output.
        /// </summary>
        internal string GetDefaultSeries()
        {
            if (this.source == null)
                return null;
            return this.source.Columns[0].Name;
        }
        internal List<string> GetSeries()
        {
            return this.series;
        }
        internal bool UseRow
        {
            get { return this.useRow; }
        }
        #endregion

        #region Data Setup Methods
        /// <summary>
        /// Walks the cells in order, tracking per series the last row that is a data selection
        /// dimension. A selection row moves the tracker to that row; any other row moves it one
        /// step up to its parent. Example: a selection row at [A,B] is stored under [A,B]; the next
        /// non-selection row in that series is stored under [A] with dimension name A; another goes
        /// to A's parent, which is null, so that cell is dropped.
        /// </summary>
        private void SetupNavigation()
        {
            if (this.source == null)
                return;
            bool hasOtherSeries = false;
            Dictionary<string, DataDimension> trackedDimensions = new Dictionary<string, DataDimension>();
            foreach (var value in this.source.IntersectionData)
            {
                String seriesKey = value.Column.Name;
                // The tracker starts at null, so cells before the first selection row of a series
                // are dropped.
                if (!trackedDimensions.ContainsKey(seriesKey))
                    trackedDimensions.Add(seriesKey, null);
                if (value.Row.IsDataSelectionDimension)
                {
                    trackedDimensions[seriesKey] = value.Row;
                }
                else if (trackedDimensions[seriesKey] != null)
                {
                    trackedDimensions[seriesKey] = trackedDimensions[seriesKey].Parent;
                }
                DataDimension dimension = trackedDimensions[seriesKey];
                if (dimension != null)
                {
                    PathInfo pathInfo = BuildDataDimensionPath(dimension);
                    // A null Children list counts as no children.
                    hasOtherSeries = dimension.Children != null ? dimension.Children.Count > 0 : false;
                    AggregatedDataItem dataItem = new AggregatedDataItem(value, dimension.Name, value.ComputedValue.GetValueOrDefault(), value.Column.CellValueFormat, hasOtherSeries);
                    // Buckets are created on first use, so cells sharing a path and series
                    // accumulate in one list in cell order.
                    if (!this.data.ContainsKey(pathInfo))
                        this.data.Add(pathInfo, new Dictionary<string, List<AggregatedDataItem>>());
                    if (!this.data[pathInfo].ContainsKey(seriesKey))
                        this.data[pathInfo].Add(seriesKey, new List<AggregatedDataItem>());
                    this.data[pathInfo][seriesKey].Add(dataItem);
                }
            }
            // Every column seen in any cell becomes a series, even when all its cells were dropped
            // for lack of a selection row.
            this.series.AddRange(trackedDimensions.Keys);
        }
        private void SetupNavigationByColumn(string dimensionName)
        {
            if (this.source == null)
                return;
            bool hasOtherSeries = false;
            Dictionary<string, DataDimension> trackedDimensions = new Dictionary<string, DataDimension>();
            foreach (var value in this.source.IntersectionData)
            {
                // Every cell shares the one series dimensionName, so a single tracker spans all
                // columns: a non-selection row climbs from whichever selection row came last in
                // any column.
                String seriesKey = dimensionName;
                if (!trackedDimensions.ContainsKey(seriesKey))
                    trackedDimensions.Add(seriesKey, null);
                if (value.Row.IsDataSelectionDimension)
                {
                    trackedDimensions[seriesKey] = value.Row;
                }
                else if (trackedDimensions[seriesKey] != null)
                {
                    trackedDimensions[seriesKey] = trackedDimensions[seriesKey].Parent;
                }
                DataDimension dimension = trackedDimensions[seriesKey];
                if (dimension != null)
                {
                    PathInfo pathInfo = BuildDataDimensionPath(dimension);
                    hasOtherSeries = dimension.Children != null ? dimension.Children.Count > 0 : false;
                    AggregatedDataItem dataItem = new AggregatedDataItem(value, dimension.Name, value.ComputedValue.GetValueOrDefault(), value.Column.CellValueFormat, hasOtherSeries);
                    if (!this.data.ContainsKey(pathInfo))
                        this.data.Add(pathInfo, new Dictionary<string, List<AggregatedDataItem>>());
                    if (!this.data[pathInfo].ContainsKey(seriesKey))
                        this.data[pathInfo].Add(seriesKey, new List<AggregatedDataItem>());
                    this.data[pathInfo][seriesKey].Add(dataItem);
                }
            }
            this.series.AddRange(trackedDimensions.Keys);
        }
        private void SetupNavigationByRow(string dimensionName)
        {
            if (this.source == null)
                return;
            bool hasOtherSeries = false;
            Dictionary<string, DataDimension> trackedDimensions = new Dictionary<string, DataDimension>();
            foreach (var value in this.source.IntersectionData)
            {
                String seriesKey = value.Column.Name;
                if (!trackedDimensions.ContainsKey(seriesKey))
                    trackedDimensions.Add(seriesKey, null);
                if (value.Row.IsDataSelectionDimension)
                {
                    trackedDimensions[seriesKey] = value.Row;
                }
                else if (trackedDimensions[seriesKey] != null)
                {
                    trackedDimensions[seriesKey] = trackedDimensions[seriesKey].Parent;
                }
                DataDimension dimension = trackedDimensions[seriesKey];
                if (dimension != null)
                {
                    PathInfo pathInfo = BuildDataDimensionPath(dimension);
                    // Here navigability depends on depth instead of children: an item at [A] is
                    // not marked, while one at [A,B] is marked even if B has no children.
                    hasOtherSeries = pathInfo.Fragments.Length > 1;
                    AggregatedDataItem dataItem = new AggregatedDataItem(value, dimension.Name, value.ComputedValue.GetValueOrDefault(), value.Column.CellValueFormat, hasOtherSeries);
                    if (!this.data.ContainsKey(pathInfo))
                        this.data.Add(pathInfo, new Dictionary<string, List<AggregatedDataItem>>());
                    if (!this.data[pathInfo].ContainsKey(seriesKey))
                        this.data[pathInfo].Add(seriesKey, new List<AggregatedDataItem>());
                    this.data[pathInfo][seriesKey].Add(dataItem);
                }
            }
            this.series.AddRange(trackedDimensions.Keys);
        }

        /// <summary>
        /// Builds the path from the root down: for C under B under A the loop prepends B, then A,
        /// giving [A,B,C]. A null dimension yields an empty path.
        /// </summary>
        private static PathInfo BuildDataDimensionPath(DataDimension dimension)
        {
            if (dimension == null)
                return new PathInfo();
            List<String> fragments = new List<string>();
            fragments.Add(dimension.Name);
            while (dimension.Parent != null)
            {
                fragments.Insert(0, dimension.Parent.Name);
                dimension = dimension.Parent;
            }
            return new PathInfo(fragments);
        }
        #endregion

        #region PathInfo Class
        /// <summary>
        /// Key type for the data map: an ordered list of dimension names from root to leaf.
        /// </summary>
        class PathInfo
        {
            public const char PATH_SEPARATOR = '\\';

            public PathInfo()
            {
                this.Fragments = new string[0];
            }
            public PathInfo(IEnumerable<String> fragments)
            {
                // Copies the sequence into a new array, so later changes to the caller's
                // collection do not alter a key already stored in the map.
                this.Fragments = new List<string>(fragments).ToArray();
            }

            public String[] Fragments { get; private set; }

            public bool IsEmpty
            {
                get { return this.Fragments.Length == 0; }
            }
            public bool IsRoot
            {
                get { return this.Fragments.Length == 1; }
            }
            /// <summary>
            /// True only when this path is exactly one fragment longer and starts with every
            /// fragment of pathInfo, compared with ordinal string equality; [A,B] is a child of [A]
            /// but [A,B,C] is not. An empty parent matches only an empty path.
            /// </summary>
            public bool IsChildOf(PathInfo pathInfo)
            {
                if (pathInfo.IsEmpty)
                    return this.IsEmpty;
                if (pathInfo.Fragments.Length != this.Fragments.Length - 1)
                    return false;
                for (int k = 0; k < pathInfo.Fragments.Length; k++)
                {
                    if (this.Fragments[k] != pathInfo.Fragments[k])
                        return false;
                }
                return true;
            }
            /// <summary>
            /// XOR of the fragment hashes ignores order and cancels repeated names, so [A,B] and
            /// [B,A] hash alike and [A,A] hashes to 0; Equals then tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;
                foreach (var item in this.Fragments ?? new string[0])
                {
                    hash ^= item.GetHashCode();
                }
                return hash;
            }
            public override bool Equals(object obj)
            {
                if (obj == null || this.GetType() != obj.GetType())
                    return false;
                // Compares the fragments joined with '/' using an invariant-culture string
                // comparison rather than an ordinal one.
                return 0 == string.Compare(GetFullPath(), ((PathInfo)obj).GetFullPath(), StringComparison.InvariantCulture);
            }
            public override string ToString()
            {
                return GetFullPath();
            }
            private string GetFullPath()
            {
                return String.Join("/", this.Fragments ?? new string[0]);
            }
        }
        #endregion

        /// <summary>
        /// Set only by the three-argument constructor; false otherwise.
        /// </summary>
        private Boolean useRow;
        private Output source;
        /// <summary>
        /// Series names collected during setup; GetItem and the one-argument GetItems drop any
        /// series not listed here, and GetSeries hands out this same list.
        /// </summary>
        private List<String> series;
        //            Path            Series          DataItems
        private Dictionary<PathInfo, Dictionary<string, List<AggregatedDataItem>>> data;
    }
}
