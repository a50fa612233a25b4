using System;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;
using NorbeTix.UI.Controls.RichText;

namespace Welnotec.Designers.Common.Mapping
{
    /// <summary>
    /// Offers the merge text editor the data readable at the mapped step, so its fields can be
    /// inserted into the text.
    /// </summary>
    internal sealed class MergeTextEditorDataLoader : AbstractDataDescriptionsLoader
    {
        private readonly IMappingContext context;

        public MergeTextEditorDataLoader(IMappingContext context)
        {
            if (context == null) throw new ArgumentNullException("context");
            this.context = context;
        }

        /// <summary>The descriptions come from the server, so they are loaded off the UI thread.</summary>
        public override bool IsLoadingAsync
        {
            get { return true; }
        }

        public override DataDescription[] LoadDataDescriptions(string path)
        {
            return context.GetDataDescriptions(context.InitialStepId, path, DataDescriptionType.Read);
        }
    }
}
