using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// The drop-down of a CompactTagsView listing the tags that can be added (the restricted tags
	/// of RestrictByEntityName, or all browseable tags); picking one adds it to the owner.
	/// </summary>
	public class TagSelectorDialog : ContentControl
	{
		private readonly ListBox list = new ListBox { MinWidth = 150, MaxHeight = 250 };

		public TagSelectorDialog()
		{
			this.Content = this.list;
			this.Loaded += (s, e) => this.Load();
			this.list.MouseLeftButtonUp += (s, e) => this.Pick();
			this.list.KeyUp += (s, e) =>
			{
				if (e.Key == Key.Enter)
					this.Pick();
			};
		}

		public CompactTagsView Owner { get; set; }

		public bool RestrictedTags { get; set; }

		public string RestrictByEntityName { get; set; }

		private void Load()
		{
			string entityType = this.Owner == null ? null : this.Owner.EntityTypeName;
			SilverDispatcher.StartThread(() =>
			{
				string[] tags = this.RestrictedTags ? TagsHelper.GetRestrictedTagsForEntity(this.RestrictByEntityName) : TagsHelper.GetBrowseableTagsForEntity(entityType);
				SilverDispatcher.Send(() =>
				{
					this.list.ItemsSource = (tags ?? new string[0]).OrderBy(t => t).ToArray();
					this.EnsureSelection();
				});
			});
		}

		public void SelectFirstNode()
		{
			if (this.list.Items.Count > 0)
			{
				this.list.SelectedIndex = 0;
				this.list.Focus();
			}
		}

		/// <summary>
		/// Keeps a tag selected while there are tags.
		/// </summary>
		public void EnsureSelection()
		{
			if (this.list.SelectedIndex < 0)
				this.SelectFirstNode();
		}

		private void Pick()
		{
			string tag = this.list.SelectedItem as string;
			if (tag == null || this.Owner == null)
				return;
			this.Owner.AddTag(null, tag);
			this.Owner.CloseDropDown();
		}
	}
}
