/*
 * Builds a child context for one property path of the parent context, using the indexed lookup
 * when an index is given. Creation failures are rethrown, or reported as a null context when
 * FailOnError is off.
 */
using System;

using DecisionsFramework.Design.Properties;
using DecisionsFramework;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class SubContextBuilder : AsyncContextBuilder
    {

				private readonly int? propertyIndex;
				private readonly string[] propertyPath;
				public SubContextBuilder(IContextProvider context, string[] propertyPath, int? propertyIndex)
            : base(context)
        {

            this.propertyPath = propertyPath;
            this.propertyIndex = propertyIndex;

            // Failures propagate unless a caller clears this after construction.
            this.FailOnError = true;
        }

        public bool FailOnError { get; set; }

				protected override void CreateContext(bool inBackground)
				{
					IContextProvider context;
            try
            {
                // A null index selects the plain lookup; any value, including zero, selects the
                // indexed overload.
                if (this.propertyIndex.HasValue == false)
                    context = ParentContext.CreateContextForProperty(this.propertyPath);
                else context = ParentContext.CreateContextForProperty(this.propertyPath, this.propertyIndex.Value);
            }
            catch (Exception)
            {
                if (FailOnError)
                    throw;

                // With FailOnError off, subscribers still receive a notification, but with no
                // context.
                context = null;
            }

            // Runs only when no exception was rethrown.
            OnContextCreated(context);
				}
    }
}
