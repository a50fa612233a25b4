/*
 * Holds the criteria of an entity search; the defaults are empty text, hidden entities excluded
 * and SearchAll on. Filter applies the criteria that are checked against each entity's header data
 * here: the hidden flag, the created and modified dates, and the account that created or last
 * modified the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Data.ORMapper;

namespace Welnotec.Host.Models
{
    public class SearchItem
    {
        public SearchItem()
        {
            this.TextToSearch = string.Empty;
            this.ExcludeHidden = true;
            this.SearchAll = true;
        }

        public string TextToSearch { get; set; }
        public string[] EntityType { get; set; }
        public bool ExcludeHidden { get; set; }
        public bool SearchDescription { get; set; }
        public DateTime? OlderThan { get; set; }
        public DateTime? NewerThan { get; set; }
        public bool CreatedByMe { get; set; }
        public bool LastUpdatedByMe { get; set; }
        /// <summary>
        /// Despite the name, this is a DateTime, not a day count; Filter compares it directly with
        /// ModifiedDate, as it does NotUpdatedWithinDays.
        /// </summary>
        public DateTime? UpdatedWithinDays { get; set; }
        public DateTime? NotUpdatedWithinDays { get; set; }
        public string[] Tags { get; set; }
        public bool SearchAll { get; set; }
        public bool SearchInCurrentFolderOnly { get; set; }
        public bool SearchInCurrentFolderAndSubFolder { get; set; }

        /// <summary>
        /// Both static properties build a new instance on every read, so changing one result never
        /// affects later reads.
        /// </summary>
        public static SearchItem Empty { get { return new SearchItem(); } }
        /// <summary>
        /// Same defaults as Empty, plus SearchDescription.
        /// </summary>
        public static SearchItem TextSearchItem { get { return new SearchItem() { SearchDescription = true }; } }

        /// <summary>
        /// The search conditions the server doesn't apply: hidden entities, creation and update
        /// dates, and the entities the user (accountId) created or last updated.
        /// </summary>
        internal IEnumerable<EntityHeaderData> Filter(IEnumerable<EntityHeaderData> entities, string accountId)
        {
            // Each clause passes when its criterion is unset, so a default instance keeps every
            // entity that is not hidden. Date bounds are strict except UpdatedWithinDays, which
            // also keeps entities modified exactly at its value. With OlderThan and NewerThan both
            // set, only entities created strictly between them pass. Account comparisons ignore
            // case.
            return entities.Where(e =>
                (!this.ExcludeHidden || !e.Hidden)
                && (!this.OlderThan.HasValue || e.CreatedOnDate < this.OlderThan.Value)
                && (!this.NewerThan.HasValue || e.CreatedOnDate > this.NewerThan.Value)
                && (!this.UpdatedWithinDays.HasValue || e.ModifiedDate >= this.UpdatedWithinDays.Value)
                && (!this.NotUpdatedWithinDays.HasValue || e.ModifiedDate < this.NotUpdatedWithinDays.Value)
                && (!this.CreatedByMe || string.Equals(e.CreatedBy, accountId, StringComparison.OrdinalIgnoreCase))
                && (!this.LastUpdatedByMe || string.Equals(e.ModifiedBy, accountId, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
