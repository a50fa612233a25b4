// Stands in for Silverlight's application extension services: System.Windows.IApplicationService, ApplicationServiceContext
// and Application.ApplicationLifetimeObjects (as a C# 14 extension member). Like the Silverlight runtime, the list starts
// each service it holds when the application starts (or at once, when added after the start) and stops them on exit.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace System.Windows
{
    /// <summary>A service that lives as long as the application; it is added to Application.ApplicationLifetimeObjects.</summary>
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    /// <summary>What a starting application service is given: the application's startup parameters.</summary>
    public class ApplicationServiceContext
    {
        public ApplicationServiceContext(Dictionary<string, string> applicationInitParams)
        {
            ApplicationInitParams = applicationInitParams ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> ApplicationInitParams { get; private set; }
    }

    public static class SilverlightApplicationServicesExtensions
    {
        private sealed class LifetimeObjects : Collection<object>
        {
            private readonly Application app;
            private ApplicationServiceContext context;
            private bool started;

            public LifetimeObjects(Application app)
            {
                this.app = app;
                app.Startup += OnStartup;
                app.Exit += OnExit;
            }

            private void OnStartup(object sender, StartupEventArgs e)
            {
                context = new ApplicationServiceContext(new Dictionary<string, string>(e.InitParams));
                started = true;
                foreach (object item in this)
                    Start(item);
            }

            private void OnExit(object sender, ExitEventArgs e)
            {
                started = false;
                // Stopped in the reverse order of their start.
                for (int i = Count - 1; i >= 0; i--)
                {
                    IApplicationService service = this[i] as IApplicationService;
                    if (service != null)
                        service.StopService();
                }
            }

            private void Start(object item)
            {
                IApplicationService service = item as IApplicationService;
                if (service != null)
                    service.StartService(context);
            }

            protected override void InsertItem(int index, object item)
            {
                base.InsertItem(index, item);
                if (started)
                    Start(item);
            }
        }

        private static readonly ConditionalWeakTable<Application, LifetimeObjects> lists = new ConditionalWeakTable<Application, LifetimeObjects>();

        extension(Application app)
        {
            /// <summary>The application's lifetime objects; the IApplicationService ones among them are started and stopped with it.</summary>
            public IList<object> ApplicationLifetimeObjects
            {
                get { return lists.GetValue(app, a => new LifetimeObjects(a)); }
            }
        }
    }
}
