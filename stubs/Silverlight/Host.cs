// Stands in for Silverlight's plug-in host classes that WPF lacks: System.Windows.Interop.SilverlightHost (with its
// Content and Settings), System.Windows.Deployment and System.Windows.AssemblyPart. They hold the values the
// page or the starter gives them; Deployment.Current.Parts lists the assemblies the package was given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Threading;

namespace System.Windows.Interop
{
    public partial class SilverlightHost
    {
        private readonly Content content = new Content();
        private readonly Settings settings = new Settings();
        private readonly Dictionary<string, string> initParams = new Dictionary<string, string>();

        public SilverlightHost()
        {
            // The portal serves the client package under its "slui" folder, which the client reads its site root from.
            Source = new Uri("http://localhost/slui/ClientBin/");
        }

        /// <summary>The address the application package was loaded from; set it to point the client at its server.</summary>
        public Uri Source { get; set; }

        public Content Content
        {
            get { return content; }
        }

        public Settings Settings
        {
            get { return settings; }
        }

        /// <summary>The startup parameters the hosting page passes (key=value pairs).</summary>
        public IDictionary<string, string> InitParams
        {
            get { return initParams; }
        }
    }

    public class Content
    {
        private double actualWidth;
        private double actualHeight;

        public Content()
        {
            ZoomFactor = 1.0;
        }

        public double ActualWidth
        {
            get { return actualWidth; }
        }

        public double ActualHeight
        {
            get { return actualHeight; }
        }

        public double ZoomFactor { get; set; }

        public bool IsFullScreen { get; set; }

        public event EventHandler Resized;

        /// <summary>Sets the size of the plug-in's area, as the page does when it is resized, and raises Resized.</summary>
        public void Resize(double width, double height)
        {
            actualWidth = width;
            actualHeight = height;
            if (Resized != null)
                Resized(this, EventArgs.Empty);
        }
    }

    public class Settings
    {
        public bool EnableAutoZoom { get; set; }

        public bool EnableFrameRateCounter { get; set; }

        public bool EnableRedrawRegions { get; set; }

        public int MaxFrameRate { get; set; }
    }
}

namespace System.Windows
{
    public class AssemblyPart
    {
        /// <summary>The file name of the assembly inside the application package.</summary>
        public string Source { get; set; }

        public Assembly Load(Stream assemblyStream)
        {
            if (assemblyStream == null)
                throw new ArgumentNullException("assemblyStream");
            using (MemoryStream copy = new MemoryStream())
            {
                assemblyStream.CopyTo(copy);
                return Assembly.Load(copy.ToArray());
            }
        }
    }

    public class Deployment
    {
        private static readonly Deployment current = new Deployment();
        private readonly List<AssemblyPart> parts = new List<AssemblyPart>();

        public static Deployment Current
        {
            get { return current; }
        }

        /// <summary>The assemblies of the application package.</summary>
        public List<AssemblyPart> Parts
        {
            get { return parts; }
        }

        /// <summary>The UI thread's dispatcher: the application's, or else the calling thread's.</summary>
        public Dispatcher Dispatcher
        {
            get { return Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher; }
        }
    }
}
