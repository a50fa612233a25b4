/*
 * Hosts a PreviewSurface, built from an element type and parameters, as the page content. It
 * exposes the surface's context data and adorner layers through ISilverContext and
 * IAdornerLayerProvider. Initialize forwards the background worker to the surface.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Workers;
using Welnotec.Core;
using Welnotec.Designers.Forms;
using Welnotec.Host;
using Welnotec.Host.NavigationData;
using DecisionsFramework.ServiceLayer.Actions;
using Welnotec.Host.Views;

namespace Welnotec.Host
{
    public partial class CustomHostContent : UserControl, ISilverContext, IAdornerLayerProvider
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. The members below then return
        /// null, false or do nothing.
        /// </summary>
        private PreviewSurface surface;

        public CustomHostContent()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has created
        /// PageContent before the surface is placed in it.
        /// </summary>
        public CustomHostContent(string elementType, IDictionary<string, string> parameters) : this()
        {
            this.surface = new PreviewSurface(elementType, parameters);
            PageContent.Content = surface;
        }

        public void Initialize(IBackgroundWorker worker)
        {
            if (this.surface != null)
                this.surface.Initialize(worker);
        }

        #region ISilverContext Members

        public Panel RootPanel
        {
            get { return this.surface != null ? this.surface.RootPanel : null; }
        }

        public bool IsDesigner
        {
            get { return this.surface != null ? this.surface.IsDesigner : false; }
        }

        public DesignerInformation DesignerInformation
        {
            get { return this.surface != null ? this.surface.DesignerInformation : null; }
        }

        #endregion

        #region IAdornerLayerProvider Members

        /// <summary>
        /// Unlike the context members above, the adorner members forward with no null check on
        /// surface. They rely on the surface-building constructor having been used.
        /// </summary>
        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new()
        {
            return this.surface.CreateAdornerLayer<T>(id);
        }

        public IAdornerLayer GetAdornerLayer(string id)
        {
            return this.surface.GetAdornerLayer(id);
        }

        #endregion
    }
}
