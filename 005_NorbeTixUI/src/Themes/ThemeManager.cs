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
	/// resources again from ThemeDefinition.
	/// </summary>
	public sealed class ThemeManager
	{
		private static readonly ThemeManager instance = new ThemeManager();
		private readonly List<WeakReference> keyedElements = new List<WeakReference>();
		private string currentTheme;

		private ThemeManager()
		{
			ThemeDefinition.ThemesInitalized += this.OnThemeLoaded;
			ThemeDefinition.ThemeLoaded += this.OnThemeLoaded;
		}

		public static ThemeManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The name of the theme in use; null until ThemeDefinition has loaded one.
		/// </summary>
		public string CurrentTheme
		{
			get { return this.currentTheme; }
			set
			{
				if (this.currentTheme == value)
					return;
				this.currentTheme = value;
				this.ApplyToKeyedElements();
				if (this.ThemeChanged != null)
					this.ThemeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised after CurrentTheme changed and the keyed elements were themed again.
		/// </summary>
		public event EventHandler ThemeChanged;

		private void OnThemeLoaded(string themeName)
		{
			this.CurrentTheme = themeName;
		}

		#region Attached properties

		public static readonly DependencyProperty StyleKeyProperty = DependencyProperty.RegisterAttached("StyleKey", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnKeyChanged));
		public static readonly DependencyProperty TemplateKeyProperty = DependencyProperty.RegisterAttached("TemplateKey", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnKeyChanged));
		public static readonly DependencyProperty ImageKeyProperty = DependencyProperty.RegisterAttached("ImageKey", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnKeyChanged));
		public static readonly DependencyProperty FlavourProperty = DependencyProperty.RegisterAttached("Flavour", typeof(Background), typeof(ThemeManager), new PropertyMetadata(Background.Unset, OnKeyChanged));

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
			instance.Track(d);
			instance.Apply(d);
		}

		#endregion

		private void Track(DependencyObject element)
		{
			lock (this.keyedElements)
			{
				this.keyedElements.RemoveAll(w => !w.IsAlive);
				if (!this.keyedElements.Any(w => w.Target == element))
					this.keyedElements.Add(new WeakReference(element));
			}
		}

		private void ApplyToKeyedElements()
		{
			DependencyObject[] elements;
			lock (this.keyedElements)
			{
				this.keyedElements.RemoveAll(w => !w.IsAlive);
				elements = this.keyedElements.Select(w => w.Target as DependencyObject).Where(o => o != null).ToArray();
			}
			foreach (DependencyObject element in elements)
			{
				if (element.CheckAccess())
					this.Apply(element);
				else
					element.Dispatcher.BeginInvoke(new Action<DependencyObject>(this.Apply), element);
			}
		}

		/// <summary>
		/// Puts the keyed resources of the current theme on the element. A key the theme does not
		/// define leaves the element as it is.
		/// </summary>
		private void Apply(DependencyObject element)
		{
			Background flavour = GetFlavour(element);
			string styleKey = GetStyleKey(element);
			FrameworkElement fe = element as FrameworkElement;
			if (fe != null && !string.IsNullOrEmpty(styleKey))
			{
				Style style = this.GetResource<Style>(styleKey, flavour);
				if (style != null && (style.TargetType == null || style.TargetType.IsAssignableFrom(fe.GetType())))
					fe.Style = style;
			}
			string templateKey = GetTemplateKey(element);
			System.Windows.Controls.Control control = element as System.Windows.Controls.Control;
			if (control != null && !string.IsNullOrEmpty(templateKey))
			{
				System.Windows.Controls.ControlTemplate template = this.GetResource<System.Windows.Controls.ControlTemplate>(templateKey, flavour);
				if (template != null)
					control.Template = template;
			}
			string imageKey = GetImageKey(element);
			System.Windows.Controls.Image image = element as System.Windows.Controls.Image;
			if (image != null && !string.IsNullOrEmpty(imageKey))
			{
				string uri = this.GetThemedImageByKey(imageKey);
				if (!string.IsNullOrEmpty(uri))
					image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
			}
		}

		private T GetResource<T>(string key, Background background) where T : class
		{
			if (background == Background.Unset)
				return ThemeDefinition.GetResource<T>(this.CurrentTheme, key);
			return ThemeDefinition.GetResource<T>(this.CurrentTheme, key, background);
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
			object resource = ThemeDefinition.GetResource<object>(this.CurrentTheme, key);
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
