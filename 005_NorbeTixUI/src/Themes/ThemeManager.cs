using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// Applies the current theme to elements. An element names the theme resources it wants through
	/// the attached StyleKey, TemplateKey and ImageKey properties, and the background it sits on
	/// through Flavour; whenever a theme is loaded, every keyed element still alive gets its
	/// resources again from ThemeDefinition. The theme in use is one for the whole application:
	/// Instance, and any ThemeManager placed in markup around themed content, read and set it.
	/// </summary>
	public sealed class ThemeManager : System.Windows.Controls.ContentControl
	{
		private static readonly object instanceLock = new object();
		private static ThemeManager instance;
		private static readonly List<WeakReference> keyedElements = new List<WeakReference>();
		private static string currentTheme;

		static ThemeManager()
		{
			// ThemeDefinition may have loaded its first theme before this class is first used.
			currentTheme = ThemeDefinition.LoadedThemes.FirstOrDefault();
			ThemeDefinition.ThemesInitalized += OnThemeLoaded;
			ThemeDefinition.ThemeLoaded += OnThemeLoaded;
		}

		public ThemeManager()
		{
		}

		public static ThemeManager Instance
		{
			get
			{
				lock (instanceLock)
					return instance ?? (instance = new ThemeManager());
			}
		}

		/// <summary>
		/// The name of the theme in use; null until ThemeDefinition has loaded one. A theme not
		/// loaded yet is loaded first, and is in use once ThemeDefinition reports it loaded.
		/// </summary>
		public string CurrentTheme
		{
			get { return currentTheme; }
			set { SetCurrentTheme(value); }
		}

		private static void SetCurrentTheme(string value)
		{
			if (currentTheme == value)
				return;
			if (value != null && !ThemeDefinition.LoadedThemes.Contains(value))
			{
				ThemeDefinition.LoadThemeDefinition(value);
				return;
			}
			currentTheme = value;
			ApplyToKeyedElements();
			if (ThemeChanged != null)
				ThemeChanged(instance, EventArgs.Empty);
		}

		/// <summary>
		/// Raised after the theme in use changed and the keyed elements were themed again.
		/// </summary>
		public static event EventHandler ThemeChanged;

		private static void OnThemeLoaded(string themeName)
		{
			SetCurrentTheme(themeName);
		}

		#region Attached properties

		public static readonly DependencyProperty StyleKeyProperty = DependencyProperty.RegisterAttached("StyleKey", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnKeyChanged));
		public static readonly DependencyProperty TemplateKeyProperty = DependencyProperty.RegisterAttached("TemplateKey", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnKeyChanged));
		public static readonly DependencyProperty ImageKeyProperty = DependencyProperty.RegisterAttached("ImageKey", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnKeyChanged));
		public static readonly DependencyProperty FlavourProperty = DependencyProperty.RegisterAttached("Flavour", typeof(Background), typeof(ThemeManager), new PropertyMetadata(Themes.Background.Unset, OnKeyChanged));

		public static void SetStyleKey(DependencyObject element, string key) { element.SetValue(StyleKeyProperty, key); }
		public static string GetStyleKey(DependencyObject element) { return (string)element.GetValue(StyleKeyProperty); }
		public static void SetTemplateKey(DependencyObject element, string key) { element.SetValue(TemplateKeyProperty, key); }
		public static string GetTemplateKey(DependencyObject element) { return (string)element.GetValue(TemplateKeyProperty); }
		public static void SetImageKey(DependencyObject element, string key) { element.SetValue(ImageKeyProperty, key); }
		public static string GetImageKey(DependencyObject element) { return (string)element.GetValue(ImageKeyProperty); }
		public static void SetFlavour(DependencyObject element, Background flavour) { element.SetValue(FlavourProperty, flavour); }
		public static Background GetFlavour(DependencyObject element) { return (Background)element.GetValue(FlavourProperty); }

		private static void OnKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Track(d);
			Apply(d);
		}

		#endregion

		private static void Track(DependencyObject element)
		{
			lock (keyedElements)
			{
				keyedElements.RemoveAll(w => !w.IsAlive);
				if (!keyedElements.Any(w => w.Target == element))
					keyedElements.Add(new WeakReference(element));
			}
		}

		private static void ApplyToKeyedElements()
		{
			DependencyObject[] elements;
			lock (keyedElements)
			{
				keyedElements.RemoveAll(w => !w.IsAlive);
				elements = keyedElements.Select(w => w.Target as DependencyObject).Where(o => o != null).ToArray();
			}
			foreach (DependencyObject element in elements)
			{
				if (element.CheckAccess())
					Apply(element);
				else
					element.Dispatcher.BeginInvoke(new Action<DependencyObject>(Apply), element);
			}
		}

		/// <summary>
		/// Puts the keyed resources of the current theme on the element. A key the theme does not
		/// define leaves the element as it is.
		/// </summary>
		private static void Apply(DependencyObject element)
		{
			Background flavour = GetFlavour(element);
			string styleKey = GetStyleKey(element);
			FrameworkElement fe = element as FrameworkElement;
			if (fe != null && !string.IsNullOrEmpty(styleKey))
			{
				Style style = GetResource<Style>(styleKey, flavour);
				if (style != null && (style.TargetType == null || style.TargetType.IsAssignableFrom(fe.GetType())))
					fe.Style = style;
			}
			string templateKey = GetTemplateKey(element);
			System.Windows.Controls.Control control = element as System.Windows.Controls.Control;
			if (control != null && !string.IsNullOrEmpty(templateKey))
			{
				System.Windows.Controls.ControlTemplate template = GetResource<System.Windows.Controls.ControlTemplate>(templateKey, flavour);
				if (template != null)
					control.Template = template;
			}
			string imageKey = GetImageKey(element);
			System.Windows.Controls.Image image = element as System.Windows.Controls.Image;
			if (image != null && !string.IsNullOrEmpty(imageKey))
			{
				string uri = GetImageUri(imageKey);
				if (!string.IsNullOrEmpty(uri))
					image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
			}
		}

		private static T GetResource<T>(string key, Background background) where T : class
		{
			if (background == Themes.Background.Unset)
				return ThemeDefinition.GetResource<T>(currentTheme, key);
			return ThemeDefinition.GetResource<T>(currentTheme, key, background);
		}

		/// <summary>
		/// The style with the key in the current theme, or null.
		/// </summary>
		public Style GetStyle(string key)
		{
			return ThemeDefinition.GetResource<Style>(this.CurrentTheme, key);
		}

		/// <summary>
		/// The URI of the image with the key in the current theme (kept as text, or as a bitmap
		/// loaded from a URI), or null.
		/// </summary>
		public string GetThemedImageByKey(string key)
		{
			return GetImageUri(key);
		}

		private static string GetImageUri(string key)
		{
			object resource = ThemeDefinition.GetResource<object>(currentTheme, key);
			if (resource is string)
				return (string)resource;
			System.Windows.Media.Imaging.BitmapImage bitmap = resource as System.Windows.Media.Imaging.BitmapImage;
			return bitmap == null || bitmap.UriSource == null ? null : bitmap.UriSource.OriginalString;
		}

		/// <summary>
		/// The brush with the key in the current theme, or null.
		/// </summary>
		public Brush GetBrushByKey(string key)
		{
			return ThemeDefinition.GetResource<Brush>(this.CurrentTheme, key);
		}

		/// <summary>
		/// The brushes collection with the key in the current theme; else the brushes whose keys
		/// start with the key, named by the rest of their key, in key order.
		/// </summary>
		public BrushesCollection GetBrushesCollectionByKey(string key)
		{
			if (this.CurrentTheme == null)
				return new BrushesCollection();
			BrushesCollection collection = ThemeDefinition.GetResource<BrushesCollection>(this.CurrentTheme, key);
			if (collection != null)
				return collection;
			collection = new BrushesCollection();
			collection.AddRange((ThemeDefinition.GetThemeBrushes(this.CurrentTheme, k => k != null && k.StartsWith(key), b => true) ?? Enumerable.Empty<Tuple<string, Brush>>())
				.OrderBy(t => t.Item1).Select(t => new BrushInfo { Key = t.Item1.Substring(key.Length), Value = t.Item2 }));
			return collection;
		}

		public double GetThemeDouble(string key)
		{
			return this.CurrentTheme == null ? double.NaN : ThemeDefinition.GetThemeDouble(this.CurrentTheme, key);
		}

		public string GetThemeString(string key)
		{
			return ThemeDefinition.GetResource<string>(this.CurrentTheme, key);
		}

		public bool IsKeyDefined(string key)
		{
			return this.CurrentTheme != null && ThemeDefinition.IsKeyDefined(this.CurrentTheme, key);
		}
	}
}
