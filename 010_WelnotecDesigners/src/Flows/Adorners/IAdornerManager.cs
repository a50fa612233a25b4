/*
 * Manages the adorners drawn for a selected object. Initialize attaches the manager to a
 * selectable object, an adorner layer, the flow designer and the selection point. RefreshAdorners
 * updates the adorners and CleanUp detaches them. NextManagerRequired is raised when another
 * manager is needed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Flows.Adorners
{
    public interface IAdornerManager
    {

        event EventHandler<AdornerManagerEventArgs> NextManagerRequired;

        void SetContextProvider(IContextProvider iContextProvider);

        void Initialize(ISelectableObject selectable, IAdornerLayer layer, FlowDesignerContent designer, GlobalPoint selectionPoint);
        void CleanUp();
        void RefreshAdorners();
    }
}
