/*
 * Supplies a toolbox tree, initialized with a function that produces its root node model.
 */
using System;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Sidebar
{
    public interface IToolboxTreeProvider
    {
        void Initialize(Func<ISilverNodeModel> rootModelFunc);
        SilverTree ToolboxTree { get; }
    }
}
