/*
 * Hosts a ThemedUserControl in this control's layout root, passing it an optional user id read
 * from the host parameters. Initialize does the setup; the other members answer the context and
 * adorner-provider interfaces with fixed values, and no adorner layer is ever made.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Workers;
using DecisionsFramework.SL;

namespace Welnotec.ThemeTester {
    public partial class ThemedUI: UserControl, ISilverContext, IAdornerLayerProvider {
        private string userId;
        public ThemedUI() {
            InitializeComponent();
        }

		public void Initialize(IBackgroundWorker worker) {
			// Without a "userId" parameter the field stays null and the child is built with null.
			if ( SilverUtils.HostParameters.ContainsKey( "userId" ) ) {
				userId = SilverUtils.HostParameters[ "userId" ];
			}
			SilverDispatcher.Send( () => {
				// Clearing first means a repeated Initialize leaves only one child.
				RootPanel.Children.Clear();
				RootPanel.Children.Add( new ThemedUserControl(userId) );
			} );
		}

	    public Panel RootPanel {
		    get {
				return LayoutRoot;
		    }
        }

        public bool IsDesigner {
            get { return false; }
        }

        public DesignerInformation DesignerInformation {
            get { return null; }
        }

        /// <summary>
        /// Returns null for every id and type.
        /// </summary>
        public T CreateAdornerLayer<T>(string id) where T : FrameworkElement, IAdornerLayer, new() {
            return null;
        }

        public IAdornerLayer GetAdornerLayer(string id) {
            return null;
        }

        public IAdornerLayerProvider GetProvidedStuff() {
            return this;
        }
    }
}
