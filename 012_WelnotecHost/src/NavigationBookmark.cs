namespace Welnotec.Host
{
    /// <summary>
    /// Stores information about the bookmark (e.g. folder id, page).
    /// </summary>
    internal class NavigationBookmark
    {
        #region Public Properties

        /// <summary>
        /// Current folder's unique id
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Current page name
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// A value indicating whether the designer is currently show.
        /// This is to keep from attempting to navigate when the user navigates away.
        /// </summary>
        public bool IsDesignerShown { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Return true if this instance does not contain any bookmark info.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Empty when both folder and page name are null or empty; designer state is not
                // considered.
                return string.IsNullOrEmpty(this.FolderId) && string.IsNullOrEmpty(this.PageName);
            }
        }

        #endregion

        #region Object Member Overrides

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Null and empty hash the same way, in line with Equals.
            return (this.FolderId ?? string.Empty).GetHashCode() ^ (this.PageName ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance;
        /// otherwise, <c>false</c>
        /// </returns>
        public override bool Equals(object obj)
        {
            NavigationBookmark other = obj as NavigationBookmark;

            if (other == null)
                return false;

            // Ordinal, case-sensitive comparison; null and empty are treated as equal, and
            // IsDesignerShown is ignored.
            return (this.FolderId ?? string.Empty).Equals(other.FolderId ?? string.Empty)
                && (this.PageName ?? string.Empty).Equals(other.PageName ?? string.Empty);
        }

        #endregion
    }
}
