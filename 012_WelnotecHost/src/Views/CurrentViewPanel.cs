/*
 * Identifies which view panel is current: folders, search, recent items, actions or favorites,
 * with None meaning no panel.
 */
using DecisionsFramework.ServiceLayer.Entities;
using DecisionsFramework.ServiceLayer.Actions;
using System.Windows.Controls;
using NorbeTix.UI;
using System.Windows;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Search.Types;
using Welnotec.Core;
using Welnotec.Host.NavigationData;
using NorbeTix.UI.Controls.Layers;

namespace Welnotec.Host.Views
{
	public enum CurrentViewPanel
	{
		None,
		Folders,
		Search,
		Recent,
		Actions,
		Favorites
	}
}
