/*
 * Callback signature taking a sender and merge event arguments.
 */
using DecisionsFramework.ServiceLayer.Actions.Common.Merging;

namespace Welnotec.Host.Actions.UI
{
    public delegate void SetMergeEditorValueDelegate(object sender, MergeEventArgs mergeEventArgs);
}
