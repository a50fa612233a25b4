using System;
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Editors
{
    /// <summary>
    /// Merge fields of an open text merge session for the merge field selector: the session's
    /// inputs and, below a path, their sub fields, without the fields hidden for merge. With
    /// RestrictTypes only fields whose type is one of AllowedTypes (full type names) are offered.
    /// The service calls block, so the selector calls the loader off the UI thread.
    /// </summary>
    public sealed class TextMergeFieldSelectorDataLoader : AbstractDataDescriptionsLoader
    {
        private readonly string textMergeSessionId;

        public TextMergeFieldSelectorDataLoader(string textMergeSessionId)
        {
            if (string.IsNullOrEmpty(textMergeSessionId)) throw new ArgumentNullException("textMergeSessionId");
            this.textMergeSessionId = textMergeSessionId;
        }

        public override bool IsLoadingAsync
        {
            get { return true; }
        }

        public override DataDescription[] LoadDataDescriptions(string path)
        {
            if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method can't be called on the UI thread.");

            return (string.IsNullOrWhiteSpace(path)
                ? SilverServices.TextMergeEditService.GetInputDataDescriptions(SilverServices.Context, textMergeSessionId)
                : SilverServices.TextMergeEditService.GetInputSubDataDescriptions(SilverServices.Context, textMergeSessionId, path)) ?? new DataDescription[0];
        }

        public override string[] LoadData(string path)
        {
            var shown = LoadDataDescriptions(path).Where(dd => !dd.IsHiddenForMerge && (!RestrictTypes || (dd.Type != null && IsTypeAllowed(dd.Type.GetNativeType().FullName))));
            // Inputs are listed by display name, sub fields in their own order.
            shown = string.IsNullOrEmpty(path) ? shown.OrderBy(dd => dd.DisplayName ?? dd.Name) : shown.OrderBy(dd => dd.SortIndex);
            return shown.Select(dd => dd.Name).ToArray();
        }

        /// <summary>
        /// The field's display name, or null to let the tree show its cleaned-up name.
        /// </summary>
        public override string GetLabel(string path)
        {
            DataDescription description = SilverServices.TextMergeEditService.GetInputDataDescriptionByPath(SilverServices.Context, textMergeSessionId, path);
            return description == null || string.IsNullOrEmpty(description.DisplayName) ? null : description.DisplayName;
        }
    }
}
