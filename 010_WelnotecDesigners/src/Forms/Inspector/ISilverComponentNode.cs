/*
 * Disposable inspector tree node that wraps a single form designer component.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Inspector
{
    public interface ISilverComponentNode : ISilverNodeModel, IDisposable
    {
        ISilverFormComponent Component { get; }
    }
}
