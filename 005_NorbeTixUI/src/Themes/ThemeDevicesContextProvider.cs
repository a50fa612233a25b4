/*
 * Builds one editable property tree from a theme's three device profiles and writes the edits
 * back. The constructor wraps each profile in a view model, reflects that model's properties and
 * copies its categories and properties into a top-level category of the root generator. Edits stay
 * in the view models until WriteTo copies them into a ThemeData.
 */
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Internal;
using DecisionsFramework.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// The device profiles of a theme as one editable context: the categories Desktop, Mobile and
	/// Slate each hold the properties of a ThemeDeviceProfileViewModel of that profile (a theme
	/// without the profile starts from a new one). WriteTo puts the edited profiles back.
	/// </summary>
	public sealed class ThemeDevicesContextProvider : GeneratorBasedContextProvider
	{
		private readonly ThemeDeviceProfileViewModel desktop;
		private readonly ThemeDeviceProfileViewModel mobile;
		private readonly ThemeDeviceProfileViewModel slate;

		public ThemeDevicesContextProvider(ThemeData themeData)
		{
			// A missing profile becomes an empty one, so WriteTo later stores a profile even for a
			// theme that had none.
			this.desktop = new ThemeDeviceProfileViewModel(themeData.DesktopDefaults ?? new ThemeDeviceProfile());
			this.mobile = new ThemeDeviceProfileViewModel(themeData.MobileDefaults ?? new ThemeDeviceProfile());
			this.slate = new ThemeDeviceProfileViewModel(themeData.SlateDefaults ?? new ThemeDeviceProfile());
			GenericCategoryGenerator root = new GenericCategoryGenerator(string.Empty);
			// The index gives the category order: Desktop, Mobile, then Slate.
			AddProfile(root, "Desktop", 0, this.desktop);
			AddProfile(root, "Mobile", 1, this.mobile);
			AddProfile(root, "Slate", 2, this.slate);
			this.RootGenerator = root;
		}

		public void WriteTo(ThemeData themeData)
		{
			themeData.DesktopDefaults = this.desktop.GetThemeDeviceProfile();
			themeData.MobileDefaults = this.mobile.GetThemeDeviceProfile();
			themeData.SlateDefaults = this.slate.GetThemeDeviceProfile();
		}

		private static void AddProfile(GenericCategoryGenerator root, string name, int index, ThemeDeviceProfileViewModel profile)
		{
			ReflectionContextProvider context = new ReflectionContextProvider(profile);
			// An empty path asks the reflected view model for its top-level nodes.
			AddNodes(root.EnsureGenericCategory(new[] { name }, index), context, new string[0]);
		}

		private static void AddNodes(GenericCategoryGenerator category, IContextProvider context, string[] path)
		{
			// Null children count as none; node kinds other than category and property are
			// skipped.
			foreach (ContextNode node in context.GetChildrenNodes(path) ?? new ContextNode[0])
			{
				// Each node's path is its parent's path plus its own name, so property P inside
				// category A gets [A, P].
				string[] nodePath = path.Concat(new[] { node.Name }).ToArray();
				if (node is ContextCategoryNode)
					AddNodes(category.EnsureGenericCategory(new[] { node.Name }, ((ContextCategoryNode)node).Index), context, nodePath);
				else if (node is ContextPropertyNode)
					category.AddGenerator(new WrapperPropertyGenerator(context, nodePath, (ContextPropertyNode)node));
			}
		}
	}
}
