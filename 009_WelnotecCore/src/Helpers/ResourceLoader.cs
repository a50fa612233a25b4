namespace Welnotec.Core.Helpers
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Images packed as resources of the client assemblies, named "assembly;component/path" (with or
    /// without the leading slash).
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>An Image showing the resource image; no source when the name is empty.</summary>
        public static Image GetImage(string componentUri)
        {
            Image image = new Image();
            if (string.IsNullOrWhiteSpace(componentUri))
                return image;
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = GetResourceUri(componentUri);
                bitmap.EndInit();
                image.Source = bitmap;
            }
            catch (System.IO.IOException)
            {
                // No such resource: like an image that failed to load, it stays empty.
            }
            return image;
        }

        /// <summary>The application's address of the resource "assembly;component/path".</summary>
        public static Uri GetResourceUri(string componentUri)
        {
            if (Uri.IsWellFormedUriString(componentUri, UriKind.Absolute))
                return new Uri(componentUri, UriKind.Absolute);
            // Reading the scheme registers "pack:" with Uri.
            string scheme = System.IO.Packaging.PackUriHelper.UriSchemePack;
            return new Uri(scheme + "://application:,,,/" + componentUri.TrimStart('/'), UriKind.Absolute);
        }
    }
}
