/*
 * Fetches theme data over HTTP from the handler URI, keeps downloaded theme packages in local
 * storage, and turns theme XAML into ResourceDictionary objects. Initialize must store the handler
 * URI first, because every request string is built from it. Each request starts a WebClient
 * download and then blocks the calling thread on an AutoResetEvent until the completion callback
 * signals. LoadTheme compares a local copy's timestamp with the server's, downloads the package
 * when they differ, and parses the XAML on the dispatcher. The device's chosen theme name is kept
 * in local settings as a DeviceThemeInfo.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Net;
using System.IO;
using System.Windows.Resources;
using System.Xml;
using NorbeTix.UI.Controls;
using DecisionsFramework;
using System.Threading;
using NorbeTix.UI.LocalServices;
using System.Diagnostics;
using NorbeTix.UI.Themes;
using System.Windows.Markup;
using System.Windows.Browser;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Themes {
	public static class ThemesHelper {

		#region Constants
		const string DEVICE_THEME_SETTINGS = "theme.bin";
		const string THEME_FILE_SETTINGS = "theme-{0}.xml";
		#endregion

		#region Fields
		static Log log = new Log("ThemesHelper");
		static string handlerUri = null;
		#endregion
		#region Constructor
		#endregion

		#region Properties
		#endregion

		#region Public Methods
		/// <summary>
		/// Sets the URI of the themes handler
		/// </summary>
		/// <param name="themesHandlerUri">URI of the themes handler</param>
		internal static void Initialize(string themesHandlerUri) {
            handlerUri = themesHandlerUri;
		}
        /// <summary>
        /// Load all the theme definition in XML format describing all theme supported in service side
        /// </summary>
        /// <returns>An XML document containing the details for all Themes</returns>
		public static XElement Load() {
			return Load(handlerUri);
		}

		/// <summary>
		/// Asks the handler to reset its cached copy of the theme; it waits for the request to
		/// finish but ignores the response.
		/// </summary>
		public static void RemoveCachedTheme(string themeName) {
			string requestUri = string.Format("{0}?reset={1}", handlerUri, themeName);
			ResetCachedTheme(requestUri);
		}

		static string GetUserTheme(string userId) {
			string requestUri = string.Format("{0}?userId={1}", handlerUri, HttpUtility.UrlEncode(userId));
			XElement result = Load(requestUri);

			// Returns null when the request failed, since Load then yields null, or when the
			// returned root has no Name attribute.
			if ((null != result) && (null != result.Attribute("Name")))
				return result.Attribute("Name").Value;
			else
				return null;
		}

		/// <summary>
		/// Load a ResourceDictionary for a given Theme
		/// </summary>
		/// <param name="themeName">The name of the Theme to be loaded</param>
		/// <returns>A ResourceDictionary related to the given Theme</returns>
		internal static ResourceDictionary LoadTheme(string themeName) {
			// The compressed request returns a package that holds theme.xml; the timestamp request
			// returns the server's current timestamp as plain text.
			string requestUri = String.Format("{0}?theme={1}&compress=true", handlerUri, themeName);
			string timestampUrl = String.Format("{0}?theme={1}&timestamp=true", handlerUri, themeName);


			XElement xml = LoadThemeFromLocal(themeName, "theme.xml");
			if (null != xml) {
				// Get remote theme timestamp
				string remoteThemeTimestamp = LoadThemeTimestamp(timestampUrl);

				// Starting equal to the remote value means a local copy with no timestamp marker
				// counts as current and is kept.
				string localThemeTimestamp = remoteThemeTimestamp;

				XElement firstChild = xml.Elements().FirstOrDefault();

				// A timestamp is read only when the first child has exactly one attribute whose
				// value is "Timestamp". Example: local "5" and remote "7" differ, so xml becomes
				// null and the theme is downloaded. If the timestamp request fails, the remote
				// value is empty, which mismatches any non-empty local value and also forces a
				// download.
				if (null != firstChild && firstChild.Attributes().Where(attribute => attribute.Value == "Timestamp").Count() == 1)
					localThemeTimestamp = firstChild.Value;

				if (localThemeTimestamp != remoteThemeTimestamp)
					xml = null;
			}


			if (null == xml) {
				// A download failure leaves xml null, and no theme is returned.
				xml = Load(requestUri, true, "theme.xml", themeName);
			}

			if (null == xml)
				return null;

			// The XML is written back to text without a declaration, and XamlReader.Load parses
			// that string.
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings ws = new XmlWriterSettings();
			ws.OmitXmlDeclaration = true;
			ws.Indent = true;
			ws.NamespaceHandling = NamespaceHandling.OmitDuplicates;

			using (XmlWriter w = XmlWriter.Create(sb, ws))
				xml.WriteTo(w);

            ResourceDictionary result = null;
            // Parsing XAML creates UI objects, which Silverlight allows only on the UI thread. The
            // result is captured by the lambda and read after Send returns.
            SilverDispatcher.Send<string>(s => {
				try {
					Uri uri = new Uri(Application.Current.Host.Source, "../styles/themes/common/");
					// Each "file:" in the XAML is rewritten to the common themes folder, resolved
					// relative to the application's host source.
					s = s.Replace("file:", uri.ToString());
					result = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(s);


				} catch (XamlParseException ex) {
					// On a parse failure the rewritten XAML is stored under the theme name, an
					// error popup is shown, and result stays null.
					SaveThemeContent(themeName, s);

					InvalidProgramException newEx = new InvalidProgramException(string.Format("Error loading theme {0}", themeName), ex);
					Debug.WriteLine(newEx);

					SilverErrorPopup.ShowExceptionSafely(newEx);
				}
			}, sb.ToString());

			return result;
		}

		/// <summary>
		/// Load a definition for a Theme
		/// </summary>
		/// <param name="themeName">The name of the Theme locate its definition</param>
		/// <returns>The Definition log for a Theme</returns>
		/// <exception cref="InvalidProgramException"></exception>
		internal static XElement LoadThemeDefinition(string themeName) {
			
			string requestUri = string.Format("{0}?themeDefinition={1}", handlerUri, themeName);
			XElement definiton = null;

			// If the download fails, Load returns null and WriteTo throws; the catch below wraps
			// that in an InvalidProgramException.
			try {
				XElement xml = Load(requestUri);

				StringBuilder sb = new StringBuilder();
				XmlWriterSettings ws = new XmlWriterSettings();
				ws.OmitXmlDeclaration = true;
				ws.Indent = true;
				ws.NamespaceHandling = NamespaceHandling.OmitDuplicates;

				using (XmlWriter w = XmlWriter.Create(sb, ws))
					xml.WriteTo(w);

				// Serializing and parsing again returns a new element built from the text.
				definiton = XElement.Parse(sb.ToString());

			} catch (Exception ex) {
				InvalidProgramException newEx = new InvalidProgramException(string.Format("Error loading definition for {0}", themeName), ex);
				Debug.WriteLine(newEx);
				throw newEx;
			}

			return definiton;
		}

		/// <summary>
		/// Checks whether a key is referenced in a Theme
		/// </summary>
		/// <param name="themeName">The name of the Theme to check</param>
		/// <returns>An element holding whether the key is referenced</returns>
		/// <exception cref="InvalidProgramException"></exception>
		internal static XElement IsKeyReferenced(string themeName, string key) {

			string requestUri = string.Format("{0}?themeName={1}&key={2}", handlerUri, themeName, key);
			XElement isReferenced = null;

			try {
				XElement xml = Load(requestUri);

				StringBuilder sb = new StringBuilder();
				XmlWriterSettings ws = new XmlWriterSettings();
				ws.OmitXmlDeclaration = true;
				ws.Indent = true;
				ws.NamespaceHandling = NamespaceHandling.OmitDuplicates;

				using (XmlWriter w = XmlWriter.Create(sb, ws))
					xml.WriteTo(w);

				isReferenced = XElement.Parse(sb.ToString());
			}
			catch (Exception ex) {
				InvalidProgramException newEx = new InvalidProgramException(string.Format("Error loading definition for {0}", themeName), ex);
				Debug.WriteLine(newEx);
				throw newEx;
			}

			return isReferenced;
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		/// <summary>
		/// With fromZip, the response is opened as a package and the resourceName entry inside it
		/// is read; otherwise the whole response is parsed as XML. A failed parse yields null.
		/// </summary>
		static XElement Load(string uri, bool fromZip = false, string resourceName = null, string localFileName = null) {
			XElement result = null;

			WebClient wc = new WebClient();
			AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);
			wc.OpenReadCompleted += (sender, e) => {
				if (!(e.Cancelled) && (e.Error == null) && (e.Result != null)) {

					// The raw response is stored under localFileName only when the stream can
					// seek, so it can be rewound for parsing afterwards.
					if (null != localFileName && e.Result.CanSeek) {
						if (null != LocalServicesHelper.LocalStorageService) {
							LocalServicesHelper.LocalStorageService.Store(localFileName, e.Result, true);
							// Rewinds so parsing starts at the first byte, whatever position Store
							// left the stream in.
							e.Result.Seek(0, SeekOrigin.Begin);
						}
					}

					if (fromZip) {
						try {
							StreamResourceInfo stream = new StreamResourceInfo(e.Result, null);
							if (null != stream) {
								StreamResourceInfo info = Application.GetResourceStream(stream, new Uri(resourceName, UriKind.Relative));
								if (null != info && null != info.Stream) {
									result = XElement.Load(new StreamReader(info.Stream));
								}
							}
						}
						catch { result = null; }
					}
					else {
						//try catch because throws an exception if themes.xml doesn't exist
						try {
							result = XElement.Load(XmlReader.Create(e.Result));
						}
						catch { result = null; }
					}
				}

				// Every path reaches Set, because parse errors are caught; without it, WaitOne
				// below would block forever.
				asyncActiveEvent.Set();
			};
			// The download starts only after the handler is attached, so the completion callback
			// cannot be missed.
			wc.OpenReadAsync(new Uri(uri));

			asyncActiveEvent.WaitOne();

			return result;
		}

		static string LoadThemeTimestamp(string uri) {
			string result = null;

			WebClient wc = new WebClient();
			AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);
			wc.OpenReadCompleted += (sender, e) => {
				// A null e.Result is skipped, so Set is still reached and an empty timestamp is returned.
				if (!(e.Cancelled) && (e.Error == null) && (e.Result != null)) {
					using (StreamReader sr = new StreamReader(e.Result))
						result = sr.ReadToEnd();
				}

				asyncActiveEvent.Set();
			};
			wc.OpenReadAsync(new Uri(uri));

			asyncActiveEvent.WaitOne();

			return result ?? String.Empty;
		}

		static void ResetCachedTheme(string uri) {
			WebClient wc = new WebClient();
			AutoResetEvent asyncActiveEvent = new AutoResetEvent(false);
			wc.OpenReadCompleted += (sender, e) => {
				asyncActiveEvent.Set();
			};
			wc.OpenReadAsync(new Uri(uri));

			asyncActiveEvent.WaitOne();
		}

		/// <summary>
		/// When an application manifest exists, the theme is read from the application package, and
		/// only if the manifest's theme name matches. Local storage is not consulted in that case.
		/// Otherwise the bytes stored under the theme name are opened as a package and resourceName
		/// is read from it.
		/// </summary>
		static XElement LoadThemeFromLocal(string themeName, string resourceName = null) {
			XElement result = null;

			if(null != LocalServicesHelper.ApplicationManifest) {
				var theme = LocalServicesHelper.ApplicationManifest.Theme;
				if(null != theme){
					if(theme.Name == themeName) {
						var info = Application.GetResourceStream(new Uri(resourceName, UriKind.Relative));
						if(null != info && null != info.Stream) {
							result = XElement.Load(new StreamReader(info.Stream));
						}
					}
				}
			}
			else {
				byte[] bin = null;
				if (null != LocalServicesHelper.LocalStorageService)
					bin = LocalServicesHelper.LocalStorageService.Load(themeName);

				if (null != bin) {
					using (MemoryStream ms = new MemoryStream(bin)) {
						StreamResourceInfo stream = new StreamResourceInfo(ms, null);
						if (null != stream) {
							var info = Application.GetResourceStream(stream, new Uri(resourceName, UriKind.Relative));
							if (null != info && null != info.Stream) {
								result = XElement.Load(new StreamReader(info.Stream));
							}
						}
					}
				}
			}

			return result;
		}

		public static void DeleteLocalTheme(string themeName) {
			if (null != LocalServicesHelper.LocalSettingsService)
				LocalServicesHelper.LocalStorageService.RemoveMappedFile(themeName);
		}

		/// <summary>
		/// Returns null when there is no settings service or no saved DeviceThemeInfo.
		/// </summary>
		public static string GetDeviceTheme() {
			DeviceThemeInfo themeInfo = null;
			if (null != LocalServicesHelper.LocalSettingsService)
				themeInfo = LocalServicesHelper.LocalSettingsService.LoadSettings<DeviceThemeInfo>();

			return themeInfo != null ? themeInfo.ThemeName : null;
		}

		/// <summary>
		/// Does nothing when no settings service is available, so the choice is not persisted.
		/// </summary>
		public static void SaveDeviceTheme(string themeName) {
			if (null != LocalServicesHelper.LocalSettingsService) {
				DeviceThemeInfo themeInfo = new DeviceThemeInfo() {
					ThemeName = themeName
				};

				LocalServicesHelper.LocalSettingsService.SaveSettings(themeInfo);
			}
		}

		public static void ClearDeviceTheme() {
			if (null != LocalServicesHelper.LocalSettingsService) {
				LocalServicesHelper.LocalSettingsService.RemoveSettings<DeviceThemeInfo>();
			}
		}

		static void SaveThemeContent(string themeName, string themeContent) {
			if (null != LocalServicesHelper.LocalSettingsService) {
				byte[] bin = Encoding.UTF8.GetBytes(themeContent);

				LocalServicesHelper.LocalStorageService.Store(themeName, bin, true);
			}
		}
		#endregion

		#region Inner Types
		/// <summary>
		/// Holds only the device's theme name and is saved, loaded and removed by type through the
		/// local settings service.
		/// </summary>
		[Writable]
		public class DeviceThemeInfo {
			string m_themeName;
			[WritableValue]
			public string ThemeName {
				get { return m_themeName; }
				set { m_themeName = value; }
			}
		}
		#endregion
	}
}
