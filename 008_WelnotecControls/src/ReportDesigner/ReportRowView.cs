/*
 * Base control for report row previews. It keeps the current row's description and actions in
 * RowActions and asks derived views to redraw through RefreshPreview. SetReportRow blanks the
 * preview, then loads entity information on a background thread from the folder service. The
 * result returns through ShowPreview, which moves itself to the UI thread before storing FolderId
 * and RowActions. Derived views fill their controls with RefreshText and RefreshActions. When the
 * view is hosted in a ReportPreviewToolTipLayer, clicking a menu item closes that layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls.ReportDesigner;

/// <summary>
/// Base for rows in a report view.
/// </summary>
public class ReportRowView : ContentControl
{
	private const string EmptyDescription = @"No entity information";
	public static readonly DependencyProperty ShowActionProperty = DependencyProperty.Register("ShowActions", typeof(bool), typeof(ReportRowView),
																								 new PropertyMetadata(true));

	/// <summary>
	/// The actions area defaults to 200; each change calls OnActionHeightChanged on the instance.
	/// </summary>
	public static readonly DependencyProperty ActionHeightProperty = DependencyProperty.Register("ActionHeight", typeof(double), typeof(ReportRowView),
																								   new PropertyMetadata(200d, OnActionHeightPropertyChanged));

	public bool ShowActions
	{
		get { return (bool)GetValue(ShowActionProperty); }
		set { SetValue(ShowActionProperty, value); }
	}

	public double ActionHeight
	{
		get { return (double)GetValue(ActionHeightProperty); }
		set { SetValue(ActionHeightProperty, value); }
	}

	private static void OnActionHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		ReportRowView reportRowView = d as ReportRowView;
		if (reportRowView != null)
		{
			reportRowView.OnActionHeightChanged();
		}
	}

	internal Action PropertiesChangedActionHandler { get; set; }
	public string FolderId { get; set; }
	internal ReportRowActions RowActions { get; set; }

	public void SetReportRow(ReportRow row, string folderId)
	{
		// Clearing RowActions and refreshing first blanks the previous row while the new one loads
		// in the background.
		RowActions = null;
		RefreshPreview();

		SilverDispatcher.StartThread(LoadEntityInformation, row, folderId);
	}

	internal void ClearPreview()
	{
		RowActions = null;
		RefreshPreview();
	}

	internal void ShowPreview(string folderId, ReportRowItem reportRowItem)
	{
		// LoadEntityInformation calls this from its worker thread. The method re-sends itself with
		// the same arguments to the UI thread and returns, so the assignments below run only on
		// the UI thread.
		if (!SilverDispatcher.IsOnUIThread)
		{
			SilverDispatcher.Send(ShowPreview, folderId, reportRowItem);
			return;
		}
		FolderId = folderId;
		RowActions = new ReportRowActions(reportRowItem);
		RefreshPreview();
	}

	internal void ShowPreview(string folderId, ReportRowActions actions)
	{
		if (!SilverDispatcher.IsOnUIThread)
		{
			SilverDispatcher.Send(ShowPreview, folderId, actions);
			return;
		}
		FolderId = folderId;
		RowActions = actions;
		RefreshPreview();
	}

	protected virtual void RefreshPreview()
	{

	}

	protected virtual void OnActionHeightChanged()
	{

	}

	protected void RefreshActions(Panel actionsHost)
	{
		// Any earlier menu is unhooked, hidden and removed before a new one is built, so refreshes
		// never stack menus or leave old tooltip handlers attached.
		ContextMenuView contextMenu = actionsHost.Children.OfType<ContextMenuView>().FirstOrDefault();
		if (contextMenu != null)
		{
			if (IsInTooltip)
				contextMenu.MenuItemClicked -= OnMenuItemClicked;
			contextMenu.Hide();
			actionsHost.Children.Remove(contextMenu);
		}
		if (ShowActions)
		{
			ContextMenuItem[] menuItems = null;
			// A menu is built only with non-empty action headers and entity info. The fallback
			// preview from LoadEntityInformation passes null headers, so only its description
			// shows.
			if (RowActions != null && ArrayUtilities.IsNotEmpty(RowActions.ActionHeaders) && RowActions.EntityInfo != null)
				menuItems = ContextMenuItemsBuilder.BuildActions(RowActions.ActionHeaders, RowActions.EntityInfo.EntityTypeName, RowActions.EntityInfo.EntityID, FolderId, false, true, this.ShouldNavigateInNewWindow());
			if (menuItems != null)
			{
				contextMenu = BuildContextMenu(menuItems);
				if (contextMenu.Parent == null)
					actionsHost.Children.Add(contextMenu);
				if (IsInTooltip)
					contextMenu.MenuItemClicked += OnMenuItemClicked;
				contextMenu.Show();
			}
		}
	}

	protected void RefreshText(RichTextBox richTextBox)
	{
		if (richTextBox == null)
		{
			return;
		}
		// Blocks are cleared even when there is no description, leaving an empty box. XML content
		// loads while the box is collapsed, and the caret is moved to the start before it is shown
		// again.
		richTextBox.Blocks.Clear();
		string text = RowActions?.Description;
		if (!string.IsNullOrEmpty(text))
		{
			richTextBox.Visibility = Visibility.Collapsed;
			RichAreaUtils.LoadBlockCollectionFromXml(richTextBox, text);
			richTextBox.Selection.Select(richTextBox.ContentStart, richTextBox.ContentStart);
			richTextBox.Visibility = Visibility.Visible;
		}
	}

	private bool IsInTooltip
	{
		get { return Parent is ReportPreviewToolTipLayer; }
	}

	private void OnMenuItemClicked(ContextMenuView arg1, ContextMenuItem arg2)
	{
		ReportPreviewToolTipLayer layer = Parent as ReportPreviewToolTipLayer;
		layer.Close();
	}

	/// <summary>
	/// Synchronized locks the instance, so overlapping SetReportRow calls run their loads one at a
	/// time.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	private void LoadEntityInformation(ReportRow row, string folderId)
	{
		string description = row?.PreviewText;
		// Only the first entity action decides which entity is described. With no row or no
		// actions, the row's preview text is shown without actions, or the fallback text if that
		// preview text is blank.
		EntityReportAction firstAction = row != null && row.EntityActions != null ? row.EntityActions.FirstOrDefault() : null;
		if (firstAction == null)
		{
			if (string.IsNullOrWhiteSpace(description))
				description = EmptyDescription;
			ShowPreview(folderId, new ReportRowActions(null, null, description, null));
			return;
		}
		string entityDescription = string.Empty;
		ActionHeader[] headers = new ActionHeader[0];
		FolderServiceClient client = new FolderServiceClient();
		EntityDescriptionAndActions descriptionsAndActions = null;
		try
		{
			descriptionsAndActions = client.GetDescriptionAndActionsForAnyEntity(SilverServices.Context,
																 new EntityActionType[1],
																 firstAction.EntityTypeName,
																 firstAction.EntityID);
			entityDescription = descriptionsAndActions.Description;
			headers = descriptionsAndActions.ActionHeaders;
			// A null description or null headers from the service are replaced by the fallback
			// text and an empty array.
			ShowPreview(folderId, new ReportRowActions(null, firstAction, entityDescription ?? ReportRowView.EmptyDescription, headers ?? new ActionHeader[0]));
		}
		catch
		{
			// Any failure of the service call, including a null result, shows an error message
			// with no actions.
			ShowPreview(folderId, new ReportRowActions(null, firstAction, @"An Error occurred. The Entity cannot be displayed.", headers ?? new ActionHeader[0]));
		}
	}

	private static ContextMenuView BuildContextMenu(IEnumerable<ContextMenuItem> menuItems)
	{
		// Unlimited height and horizontal stretch let the menu fill the actions panel instead of
		// popping up as a bounded list.
		ContextMenuView contextMenuView = new ContextMenuView(menuItems)
		{
			ContextMenuMaxHeight = double.PositiveInfinity,
			HorizontalAlignment = HorizontalAlignment.Stretch,
			VerticalAlignment = VerticalAlignment.Top,
			HasTitle = false,
			MenuCorners = Corners.None,
			Highlighted = true,
			Margin = new Thickness(0),
			HasIcons = false,
			AutoCloseMenu = true,
			Name = @"PreviewContextMenu"
		};
		return contextMenuView;
	}
}
