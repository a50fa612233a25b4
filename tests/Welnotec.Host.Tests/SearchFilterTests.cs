/*
 * Tests SearchItem.Filter, which narrows already found entity headers by dates, the hidden flag
 * and the name of the current user, given as "me".
 */
using System;
using System.Linq;
using DecisionsFramework.Data.ORMapper;
using Welnotec.Host.Models;
using Xunit;

namespace Welnotec.Host.Tests
{
    /// <summary>
    /// The portal's search: the server finds by text, types, folder and tags; the frontend
    /// controller then drops what the dates, the hidden flag and "by me" rule out.
    /// </summary>
    public class SearchFilterTests
    {
        /// <summary>
        /// Fixed reference day, so the day offsets in Found and in the filters give exact results.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2020, 6, 15);

        private static readonly EntityHeaderData[] Found =
        {
            new EntityHeaderData { EntityName = "old-mine", CreatedBy = "ME", CreatedOnDate = Day.AddDays(-30), ModifiedBy = "other", ModifiedDate = Day.AddDays(-20) },
            new EntityHeaderData { EntityName = "new-other", CreatedBy = "other", CreatedOnDate = Day.AddDays(-1), ModifiedBy = "me", ModifiedDate = Day },
            new EntityHeaderData { EntityName = "hidden", CreatedBy = "me", CreatedOnDate = Day, ModifiedDate = Day, Hidden = true },
        };

        /// <summary>
        /// Passes "me" as the current user's name.
        /// </summary>
        private static string[] Filter(SearchItem search)
        {
            return search.Filter(Found, "me").Select(e => e.EntityName).ToArray();
        }

        [Fact]
        public void DatesHiddenAndAuthorNarrowTheServerResults()
        {
            // Empty keeps only the two visible headers, so hidden entries are excluded by default.
            Assert.Equal(new[] { "old-mine", "new-other" }, Filter(SearchItem.Empty));
            Assert.Equal(new[] { "old-mine", "new-other", "hidden" }, Filter(new SearchItem { ExcludeHidden = false }));
            // With a cutoff two days back, old-mine (created 30 and modified 20 days back) stays
            // and new-other (created 1 day back) goes.
            Assert.Equal(new[] { "old-mine" }, Filter(new SearchItem { OlderThan = Day.AddDays(-2) }));
            Assert.Equal(new[] { "new-other" }, Filter(new SearchItem { UpdatedWithinDays = Day.AddDays(-7) }));
            // CreatedBy "ME" still matches "me", so the author check ignores case.
            Assert.Equal(new[] { "old-mine" }, Filter(new SearchItem { CreatedByMe = true }));
            Assert.Equal(new[] { "new-other" }, Filter(new SearchItem { LastUpdatedByMe = true }));
        }
    }
}
