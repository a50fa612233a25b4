/*
 * A list item container for a pinned folder whose template's edit and close buttons run the
 * EditFavorite and RemoveFromFavorites actions of the bound NavigationItem. Each template
 * application moves the click handlers from the old buttons to the new ones.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Actions;
using Welnotec.Host.NavigationData;
using NorbeTix.UI;
using DecisionsFramework.Utilities;
using DecisionsFramework.SL;

namespace Welnotec.Host.Views
{
    [TemplatePart(Name = CloseButtonPartName, Type = typeof(Button))]
    [TemplatePart(Name = EditButtonPartName, Type = typeof(Button))]
    public class PinnedFolderListBoxItem : ListBoxItem
    {
        private const string CloseButtonPartName = "CloseButton_Part";
        private const string EditButtonPartName = "EditButton_Part";

		private Button closeButton;
		private Button editButton;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			if (editButton != null)
				editButton.Click -= EditButtonClicked;

			editButton = GetTemplateChild(EditButtonPartName) as Button;
			if (editButton != null)
				editButton.Click += EditButtonClicked;

			if (closeButton != null)
				closeButton.Click -= OnCloseButtonClicked;

			closeButton = GetTemplateChild(CloseButtonPartName) as Button;
			if (closeButton != null)
				closeButton.Click += OnCloseButtonClicked;
		}

		private void EditButtonClicked(object sender, RoutedEventArgs e)
		{
			// Clicks do nothing unless the DataContext is a NavigationItem.
			if (DataContext is NavigationItem)
			{
				NavigationItem item = (NavigationItem)DataContext;
				LoadAndExecuteAction(typeof(EditFavorite), item);
			}
		}

		private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
		{
			if (DataContext is NavigationItem)
			{
				NavigationItem item = (NavigationItem)DataContext;
				LoadAndExecuteAction(typeof(RemoveFromFavorites), item);
			}
		}

		private void LoadAndExecuteAction(Type actionType, NavigationItem item)
		{
			var ActionHeaders = item.GetActionHeaders();
			
			// On the UI thread with no headers yet, the method restarts itself on a separate
			// thread and returns; there the check no longer holds, so it fetches the headers again
			// and continues even if they are still empty.
			if (SilverDispatcher.IsOnUIThread && ActionHeaders.IsEmpty())
			{
				SilverDispatcher.StartThread<Type, NavigationItem>(LoadAndExecuteAction, actionType, item);
				return;
			}

			// An action is matched by its Tp equal to the action type's full name; if none
			// matches, nothing runs.
			var ActionHeader = ActionHeaders.FirstOrDefault(a => a.Tp == actionType.FullName);
            if (ActionHeader != null)
                ActionHelper.ExecuteCommand(ActionHeader, SilverServices.Context, item.EntityClassName, item.EntityId, item.FolderId);
		}
    }
}
