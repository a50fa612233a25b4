/*
 * Exposes portal settings to the host UI as static read-only properties. Most getters first call
 * AreConditionsMeet and return a fixed fallback when the settings are unavailable: null for
 * strings, false for the logo and folder tree flags, true for the home folder and 10 for the
 * search limit. The logo is decoded from the setup info's byte array into a bitmap. The slogan
 * style is taken from the theme and, when configured, rebuilt without its effect setter.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Workers;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Configuration;
using DecisionsFramework.ServiceLayer.Services.ContentRepository;

namespace Welnotec.Host.LocalServices {
	internal static class PortalSettingsServiceHelper {
		/// <summary>
		/// Both the service and its PortalSettings object must be non-null before a guarded getter
		/// reads a setting; otherwise that getter returns its default.
		/// </summary>
		private static bool AreConditionsMeet() {
			if (LocalServicesHelper.PortalSettingsService == null)
				return false;
			if (LocalServicesHelper.PortalSettingsService.PortalSettings == null)
				return false;
			return true;
		}
		internal static string DefaultFolderId {
			get {
				if (!AreConditionsMeet())
					return null;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.DefaultFolderId;
			}
		}
		internal static string PinnedFolderId {
			get {
				if (!AreConditionsMeet())
					return null;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.PinnedFolderId;
			}
		}
		/// <summary>
		/// False when the service or settings are missing, because DefaultFolderId then returns
		/// null; an empty id also counts as no default page.
		/// </summary>
		internal static bool HasDefaultPage {
			get{
				return !string.IsNullOrEmpty(DefaultFolderId);
			}
		}
		internal static string NavigateDefaultPageId {
			get {
				if (!AreConditionsMeet())
					return null;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.NavigateDefaultPageId;
			}
		}
		internal static string NavigateDefaultPageName {
			get {
				if (!AreConditionsMeet())
					return null;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.NavigateDefaultPageName;
			}
		}
		internal static string BrowsePageName {
			get {
				return LocalServicesHelper.PortalSettingsService.PortalSettings.BrowsePageName;
			}
		}
		/// <summary>
		/// Nullable so callers can tell missing settings (null) from an explicit true or false.
		/// </summary>
		internal static bool? ShowBrowseView {
			get {
				if (!AreConditionsMeet())
					return null;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.ShowBrowseView;
			}
		}
		internal static bool HasLogo {
			get {
				if (!AreConditionsMeet())
					return false;
				return LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo().Logo != null;
			}
		}
		/// <summary>
		/// Fetches the setup info again after HasLogo has checked it, then decodes the bytes; any
		/// exception while decoding yields null instead of throwing.
		/// </summary>
		internal static ImageSource LogoSource {
			get {
				if (!HasLogo)
					return null;
				BitmapImage imgLoader = null;
				try {
					byte[] folderBlob = LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo().Logo;
					imgLoader = new BitmapImage();
					imgLoader.SetSource(new MemoryStream(folderBlob));
				}
				catch {
					imgLoader = null;
				}
				return imgLoader;
			}
		}
		/// <summary>
		/// When the slogan should not show in shadow, builds a new TextBlock style. It copies only
		/// the plain Setter entries of the theme style, skipping the one for
		/// UIElement.EffectProperty so the shadow effect is dropped; other setter kinds are not
		/// copied.
		/// </summary>
		internal static Style GetSloganStyle {
			get{
				Style result=	NorbeTix.UI.Themes.ThemeManager.Instance.GetStyle("Slogan");
				if ( ! LocalServicesHelper.PortalSettingsService.PortalSettings.ShowSloganInShadow){
					Style noShadowStyle=new Style();
					//copy setters
					foreach (SetterBase swSetter in result.Setters) {
						Setter s = swSetter as Setter;
						if(s!=null && s.Property!=UIElement.EffectProperty){
							Setter copy=new Setter(s.Property, s.Value);
							noShadowStyle.Setters.Add(copy);
						}
					}
					noShadowStyle.TargetType=typeof(TextBlock);
					return noShadowStyle;
				}
				return result;
			}
		}
		internal static bool ShowHomeFolder {
			get {
				if (!AreConditionsMeet())
					return true;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.ShowHomeFolder;
			}
		}
		internal static int InlineSearchResultLimit {
			get {
				if (!AreConditionsMeet())
					return 10;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.InlineSearchResultLimit;
			}
		}
		internal static string ProductTitle {
			get {
				if (!AreConditionsMeet())
					return null;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.ProductTitle;
			}
		}
		internal static bool ShowFolderTreeAtStartup {
			get {
				if (!AreConditionsMeet())
					return false;
				return LocalServicesHelper.PortalSettingsService.PortalSettings.ShowFolderTreeAtStartup;
			}
		}
	}
}
