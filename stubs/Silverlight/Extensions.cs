// Stands in for Silverlight-only members of WPF classes, as C# 14 extension members in the namespaces the callers
// import: Application.RootVisual, Host, UnhandledException and GetResourceStream(zip, uri), StartupEventArgs.InitParams,
// BitmapImage.SetSource, RichTextBox.Blocks, Control.TabNavigation, XamlReader.Load(string) and
// FocusManager.GetFocusedElement().
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

/// <summary>
/// Silverlight-only members of System.Windows.Application. They stand in the global namespace because some callers
/// name Application fully and import no namespace at all.
/// </summary>
public static class SilverlightApplicationExtensions
{
    private sealed class HostState
    {
        public UIElement RootVisual;
        public readonly SilverlightHost Host = new SilverlightHost();
        public ApplicationUnhandledExceptionHandlers UnhandledException;
    }

    private static readonly ConditionalWeakTable<Application, HostState> states = new ConditionalWeakTable<Application, HostState>();

    extension(Application app)
    {
        /// <summary>The application's main UI element.</summary>
        public UIElement RootVisual
        {
            get { return states.GetOrCreateValue(app).RootVisual; }
            set
            {
                states.GetOrCreateValue(app).RootVisual = value;
                // The plug-in's area is the root visual's: its size changes resize the host's content.
                FrameworkElement root = value as FrameworkElement;
                if (root != null)
                {
                    SilverlightHost host = states.GetOrCreateValue(app).Host;
                    root.SizeChanged += (s, e) => host.Content.Resize(e.NewSize.Width, e.NewSize.Height);
                    if (root.ActualWidth > 0)
                        host.Content.Resize(root.ActualWidth, root.ActualHeight);
                }
            }
        }

        /// <summary>The plug-in host of the application.</summary>
        public SilverlightHost Host
        {
            get { return states.GetOrCreateValue(app).Host; }
        }

        /// <summary>
        /// Silverlight's UnhandledException event, taken with += and -=. The handlers are called for the exceptions
        /// that WPF reports through DispatcherUnhandledException; a handler that sets Handled marks it handled there.
        /// </summary>
        public ApplicationUnhandledExceptionHandlers UnhandledException
        {
            get
            {
                HostState state = states.GetOrCreateValue(app);
                if (state.UnhandledException == null)
                    state.UnhandledException = new ApplicationUnhandledExceptionHandlers(app);
                return state.UnhandledException;
            }
            set { states.GetOrCreateValue(app).UnhandledException = value; }
        }
    }

    extension(Application)
    {
        /// <summary>Reads a file out of a zip package (such as a downloaded .xap); null when the package lacks it.</summary>
        public static StreamResourceInfo GetResourceStream(StreamResourceInfo zipPackageStreamResourceInfo, Uri uriResource)
        {
            if (zipPackageStreamResourceInfo == null)
                throw new ArgumentNullException("zipPackageStreamResourceInfo");
            if (uriResource == null)
                throw new ArgumentNullException("uriResource");
            string name = uriResource.OriginalString.Replace('\\', '/').TrimStart('/');
            using (ZipArchive zip = new ZipArchive(zipPackageStreamResourceInfo.Stream, ZipArchiveMode.Read, true))
            {
                ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => string.Equals(e.FullName, name, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return null;
                MemoryStream copy = new MemoryStream();
                using (Stream stream = entry.Open())
                    stream.CopyTo(copy);
                copy.Position = 0;
                return new StreamResourceInfo(copy, null);
            }
        }
    }
}

namespace System.Windows
{
    public static class SilverlightStartupExtensions
    {
        extension(StartupEventArgs e)
        {
            /// <summary>
            /// The startup parameters: the running application's host parameters, overlaid with the command line's
            /// key=value arguments (several may be given in one argument, separated by commas, as in a page's initParams).
            /// </summary>
            public IDictionary<string, string> InitParams
            {
                get
                {
                    Dictionary<string, string> result = new Dictionary<string, string>();
                    if (Application.Current != null)
                        foreach (KeyValuePair<string, string> pair in Application.Current.Host.InitParams)
                            result[pair.Key] = pair.Value;
                    if (e.Args != null)
                        foreach (string arg in e.Args)
                            foreach (string pair in arg.Split(','))
                            {
                                int eq = pair.IndexOf('=');
                                if (eq > 0)
                                    result[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                            }
                    return result;
                }
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exceptionObject, bool handled)
        {
            ExceptionObject = exceptionObject;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>The handlers of an application's UnhandledException; + adds one and - removes one.</summary>
    public sealed class ApplicationUnhandledExceptionHandlers
    {
        private EventHandler<ApplicationUnhandledExceptionEventArgs> handlers;

        internal ApplicationUnhandledExceptionHandlers(Application app)
        {
            app.DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            EventHandler<ApplicationUnhandledExceptionEventArgs> current = handlers;
            if (current == null)
                return;
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(e.Exception, e.Handled);
            current(sender, args);
            e.Handled = args.Handled;
        }

        public static ApplicationUnhandledExceptionHandlers operator +(ApplicationUnhandledExceptionHandlers list, EventHandler<ApplicationUnhandledExceptionEventArgs> handler)
        {
            list.handlers += handler;
            return list;
        }

        public static ApplicationUnhandledExceptionHandlers operator -(ApplicationUnhandledExceptionHandlers list, EventHandler<ApplicationUnhandledExceptionEventArgs> handler)
        {
            list.handlers -= handler;
            return list;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public static class SilverlightBitmapExtensions
    {
        /// <summary>Loads the image from the stream, as Silverlight's BitmapImage.SetSource does.</summary>
        public static void SetSource(this BitmapImage image, Stream streamSource)
        {
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = streamSource;
            image.EndInit();
        }
    }
}

namespace System.Windows.Controls
{
    public static class SilverlightRichTextBoxExtensions
    {
        extension(RichTextBox box)
        {
            /// <summary>The box's blocks: Silverlight's RichTextBox holds them itself, WPF's in its document.</summary>
            public BlockCollection Blocks
            {
                get { return box.Document.Blocks; }
            }
        }
    }
}

namespace System.Windows.Controls
{
    public static class SilverlightControlExtensions
    {
        extension(Control control)
        {
            /// <summary>How Tab moves through the control's children; WPF keeps it as KeyboardNavigation's attached value.</summary>
            public KeyboardNavigationMode TabNavigation
            {
                get { return KeyboardNavigation.GetTabNavigation(control); }
                set { KeyboardNavigation.SetTabNavigation(control, value); }
            }
        }
    }
}

namespace System.Windows.Markup
{
    public static class SilverlightXamlReaderExtensions
    {
        extension(XamlReader)
        {
            /// <summary>Silverlight's XamlReader.Load of a markup string; WPF names it Parse.</summary>
            public static object Load(string xaml)
            {
                return XamlReader.Parse(xaml);
            }
        }
    }
}

namespace System.Windows.Input
{
    public static class SilverlightFocusManagerExtensions
    {
        extension(FocusManager)
        {
            /// <summary>The element that has the keyboard focus.</summary>
            public static object GetFocusedElement()
            {
                return Keyboard.FocusedElement;
            }
        }
    }
}
