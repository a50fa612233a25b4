using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Xml.Linq;
using System.Xml;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Utilities;
using System.Windows.Resources;
using System.IO;
using System.Security.Principal;
using System.Windows.Browser;
using System.Windows.Markup;
using DecisionsFramework;
using DecisionsFramework.SL;
using System.Windows.Media;

namespace NorbeTix.UI.Themes {
	/// <summary>
	/// Static cache of loaded theme dictionaries keyed by theme name, plus the names listed by the
	/// server. Members here are not synchronized, so loads on worker threads and reads on the UI
	/// thread share the same collections.
	/// </summary>
	public static class ThemeDefinition {
		#region Constants

		#endregion

		#region Fields
		static Dictionary<string, ResourceDictionary> respository = new Dictionary<string, ResourceDictionary>( 1 );
		static List<string> availableThemes = new List<string>();
		#endregion

		#region Constructor
		#endregion

		#region Events
		internal static event ThemeDefinitionHandler ThemesInitalized;
		internal static event ThemeDefinitionHandler ThemeLoaded;
        #endregion

        #region Properties
        /// <summary>
        /// Set only at the end of a successful Initialize. Nothing here resets it, so a second
        /// Initialize call runs again, appends the server list to availableThemes a second time and
        /// throws on repository keys already present.
        /// </summary>
        internal static bool IsInitialized = false;


        /// <summary>
        /// Return an array that contains all available Themes
        /// Before calling this property, ensure that the Initialize method has been called.
        /// Or subscribe to ThemeLoaded or ThemesInitialized events
        /// </summary>
        public static string[] Themes {
			get {
                return availableThemes.ToArray();
            }
		}
		public static string[] LoadedThemes {
			get {
				return respository.Keys.ToArray();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Load a default Theme from local storage
		/// </summary>
		public static void Initialize(string handlerUri) {
			// A null or blank saved theme makes the two-argument overload clear the setting and
			// fall back to the first server theme.
			string deviceThemeName = ThemesHelper.GetDeviceTheme();

			Initialize(handlerUri, deviceThemeName);
		}

		/// <summary>
		/// Load a default Theme from local storage
		/// </summary>
		/// <param name="themeName">The name of the default Theme</param>
		public static void Initialize(string handlerUri, string themeName) {
			// The requested name is stored before anything is loaded, so it is remembered even
			// when it does not appear in the server list.
			if (!string.IsNullOrWhiteSpace(themeName))
				ThemesHelper.SaveDeviceTheme(themeName);
			else
				ThemesHelper.ClearDeviceTheme();

			ThemesHelper.Initialize(handlerUri);

			XElement themesXml = ThemesHelper.Load();
			if (null == themesXml)
				throw new InvalidOperationException("Cannot load themes");

			bool setted = false;

			// Each name is added to availableThemes in server order, and only the name that
			// matches exactly (ordinal and case-sensitive) is loaded. A duplicate of that name in
			// the list would make the second Add throw.
			foreach(XElement element in themesXml.Elements("Theme")) {
				string name = element.Attribute("Name").Value;

				if (0 == string.Compare(name, themeName)) {
					ResourceDictionary resource = ThemesHelper.LoadTheme(name);
					respository.Add(name, resource);
					setted = true;
				}

				availableThemes.Add(name);
			}

			// If no requested name matched, the first server theme is loaded. If the server lists
			// none, "BaseTheme" is loaded, which means the repository always holds exactly one
			// entry after this block.
			if (!setted) {
				string name;
				if (availableThemes.Count > 0)
					name = availableThemes.First();
				else
					name = "BaseTheme";

				ResourceDictionary resource = ThemesHelper.LoadTheme(name);
				respository.Add(name, resource);
			}

			IsInitialized = true;

			if (null != ThemesInitalized) {
				// respository.First() is the only entry at this point, so the event reports the
				// theme that was actually loaded, which may differ from the one requested.
				SilverDispatcher.Send(() => ThemesInitalized(respository.First().Key));
			}
		}

		/// <summary>
		/// Load a given Theme based on its name
		/// </summary>
		/// <param name="themeName">The Theme name to be loaded</param>
		public static void LoadThemeDefinition(string themeName) {

			// ThemesHelper.LoadTheme blocks on a WaitOne until a WebClient callback fires, so this
			// call must not run on the UI thread. The method reposts itself to a worker thread and
			// returns at once; the caller only learns the result through ThemeLoaded.
			if (SilverDispatcher.IsOnUIThread) {
				//Kick off another thread while we're loading
                //this function may use a webclient so we need to make sure it's not on UI thread
				SilverDispatcher.StartSafeThread<string>(LoadThemeDefinition, themeName);
				return;
			}

			ResourceDictionary resource = ThemesHelper.LoadTheme(themeName);

			// Reloading replaces the existing dictionary rather than throwing, so a theme can be
			// refreshed after its server copy changes.
			if (respository.ContainsKey(themeName)) {
				respository[themeName] = resource;
			}
			else {
				respository.Add(themeName, resource);
			}

            if (null != ThemeLoaded) {
                SilverDispatcher.Send(() => ThemeLoaded(themeName));
            }
        }

        #region Referenced Key

		/// <summary>
		/// Queries the server on each call and parses the returned element's value as an xsd
		/// boolean. A missing element gives false, while text that is not a boolean makes
		/// XmlConvert throw.
		/// </summary>
		public static bool IsKeyReferenced(string themeName, string key) {
			var referenced = ThemesHelper.IsKeyReferenced(themeName, key);
			if (null != referenced)
				return XmlConvert.ToBoolean(referenced.Value);

			return false;
		}
		#endregion

		#region Defined Key

		public static bool IsKeyDefined(string themeName, string key) {
			if (respository.ContainsKey(themeName))
				return respository[themeName].Contains(key);

			return false;
		}
		#endregion

		#region Resource Lookup
		/// <summary>
		/// Gets a resource based on the key and proper background.
		/// </summary>
		/// <typeparam name="T">The resource type</typeparam>
		/// <param name="key">The key in the background dictionary that is being looked up.</param>
		/// <returns>The proper resource requested based on the key and background.</returns>
		public static T GetResource<T>(string themeName, string key) where T : class {
			return GetResource<T>(themeName, key, Background.Light);
		}

        /// <summary>
        /// Gets a resource based on the key and proper background.
        /// </summary>
        /// <typeparam name="T">The resource type</typeparam>
        /// <param name="themeName">The Theme name to be used for resource search.</param>
        /// <param name="key">The key in the background dictionary that is being looked up.</param>
        /// <param name="background">The themes background.</param>
        /// <returns>The proper resource requested based on the key and background.</returns>
        public static T GetResource<T>(string themeName, string key, Background background) where T : class {
			// An unknown or null theme gives null rather than throwing, so callers must check the
			// result.
			if(themeName == null)
				return null;

			if (false == respository.ContainsKey(themeName))
				return null;

			// A key that already carries a background suffix has it replaced. For example
			// "Fore_OnDark" with Light becomes "Fore_OnLight".
			string keyWithNoSuffix = StripBackgroundInformation(key);
			string keyWithSuffix = string.Format("{0}{1}{2}", keyWithNoSuffix, "_On", background);

			T value = respository[themeName][keyWithSuffix] as T;
			if (null != value) {
				return value;
            }

			// The fallback uses the key as passed, not the stripped one, so "Fore_OnDark" falls
			// back to the Dark entry when no Light variant exists.
			value = respository[themeName][key] as T;
			return value;
		}

		public static double GetThemeDouble(string themeName, string key) {
			if (false == respository.ContainsKey(themeName))
				return double.NaN;

			// The unboxing cast throws if the entry is not a boxed double. A missing entry or an
			// unknown theme yields NaN.
			if (null != respository[themeName][key])
				return ((double)respository[themeName][key]);

			return double.NaN;
		}

		/// <summary>
		/// Gets all the colors from the theme, with their keys.
		/// </summary>
		/// <returns>The enumerable list of colors from the theme.</returns>
		public static IEnumerable<Tuple<string, Color>> GetThemeColors(string themeName) {
			if (false == respository.ContainsKey(themeName))
				return null;

			var resources = new List<Tuple<string, Color>>();
			ResourceDictionary resource = respository[themeName];

			foreach (string key in resource.Keys.Cast<string>()) {
				// The exact type is compared, so a null resource value throws a
				// NullReferenceException here.
				if (resource[key].GetType() == typeof(Color))
					resources.Add(Tuple.Create(key, (Color)resource[key]));
			}

			return resources;
		}

        /// <summary>
        /// Gets all the solid brushes and gradient brushes that are selectable by the user.
        /// </summary>
        public static IEnumerable<Tuple<string, Brush>> GetThemeSelectableResources(string themeName) {
            var resources = new List<Tuple<string, Brush>>();
            resources.AddRange(GetThemeSolidBrushes(themeName) ?? Enumerable.Empty<Tuple<string, Brush>>());
            resources.AddRange(GetThemeGradientsBrushes(themeName) ?? Enumerable.Empty<Tuple<string, Brush>>());
            return resources;
        }

		/// <summary>
		/// Gets all the solid brushes for the theme
		/// </summary>
		static IEnumerable<Tuple<string, Brush>> GetThemeSolidBrushes(string themeName) {
			return GetThemeBrushes(themeName, key => key.StartsWith("S-"), null);
		}

        /// <summary>
        /// Gets all teh gradient brushes for the theme
        /// </summary>
        public static IEnumerable<Tuple<string, Brush>> GetThemeGradientsBrushes(string themeName) {
            return GetThemeBrushes(themeName, key => key.StartsWith("G-"), null);
        }

		/// <summary>
		/// Gets all the brushes from the theme, with their keys.
		/// </summary>
		/// <returns>The enumerable list of brush from the theme.</returns>
		public static IEnumerable<Tuple<string, Brush>> GetThemeBrushes(string themeName) {
			return GetThemeBrushes(themeName, null, null);
		}

		/// <summary>
		/// Gets all the brushes from the theme, with their keys.
		/// </summary>
		/// <returns>The enumerable list of brush from the theme.</returns>
		public static IEnumerable<Tuple<string, Brush>> GetThemeBrushes(string themeName, Predicate<string> keysFilter, Predicate<Brush> valuesFilter) {
			if (false == respository.ContainsKey(themeName))
				return null;

			var resources = new List<Tuple<string, Brush>>();
			ResourceDictionary resource = respository[themeName];

			foreach (string key in resource.Keys.Cast<string>()) {
				//If value is not a brush
				if (false == typeof(Brush).IsAssignableFrom(resource[key].GetType()))
					continue;

				//Check keys
				if(null != keysFilter && false == keysFilter(key))
					continue;

				//Check values
				Brush brush = (Brush)resource[key];
				if(null != valuesFilter && false == valuesFilter(brush))
					continue;


				resources.Add(Tuple.Create(key, (Brush)resource[key]));
			}

			return resources;
		}
		#endregion

		/// <summary>
		/// Returns the theme definition for a given theme
		/// </summary>
		public static XElement GetThemeDefinition(string themeName) {
			return ThemesHelper.LoadThemeDefinition(themeName);
		}

		/// <summary>
		/// Gets the available themes from the service.
		/// </summary>
		public static string[] GetAvailableThemes() {
			// A fresh server query, separate from the cached availableThemes list filled by
			// Initialize.
			List<string> availableThemes = new List<string>();

			XElement themesXml = ThemesHelper.Load();
			if (null == themesXml)
				throw new InvalidOperationException("Cannot load themes");

			foreach (XElement element in themesXml.Elements("Theme")) {
				string name = element.Attribute("Name").Value;
				availableThemes.Add(name);
			}

			return availableThemes.ToArray();
		}
		#endregion

		#region Protected Methods
		#endregion

		#region Private Methods
		static string StripBackgroundInformation(string key) {
			// Only a trailing suffix naming a Background member is stripped. For example
			// "Panel_OnTop" is returned unchanged unless Top is a Background value.
			var suffixStart = key.LastIndexOf("_On");
			if (suffixStart == -1) return key;

			var suffixRest = key.Substring(suffixStart + "_On".Length);
			var includesOtherBackgroundInfo = Extenders.GetEnumNames(typeof(Background)).Contains(suffixRest);

			if (includesOtherBackgroundInfo) {
				return key.Substring(0, suffixStart);
			}
			return key;
		}
		#endregion
	}
}
