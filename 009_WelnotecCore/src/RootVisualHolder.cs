using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using Welnotec.Core.Layers;

namespace Welnotec.Core
{
	/// <summary>
	/// The application's root visual: the page (RootVisual) with the layer groups above it, in the
	/// order window (dialogs share it, stacked in the order shown, so a window opened from a dialog
	/// is above it), notification, top most, disconnect, and the lock window's group on top. It is
	/// the layer manager the layers show themselves through.
	/// </summary>
	public sealed class RootVisualHolder : Grid, ISilverLayerManager
	{
		private const string LockGroup = "reserved";

		private static readonly string[] groupOrder =
		{
			KnownSilverLayerGroups.WindowLayers,
			KnownSilverLayerGroups.NotificationLayers,
			KnownSilverLayerGroups.TopMostLayers,
			KnownSilverLayerGroups.DisconnectLayers,
			LockGroup
		};

		private readonly Dictionary<string, LayerHolder> groups = new Dictionary<string, LayerHolder>();
		private readonly Dictionary<string, SilverLayer> layers = new Dictionary<string, SilverLayer>();
		private UIElement rootVisual;
		private LockWindow lockWindow;

		public RootVisualHolder()
		{
			foreach (string group in groupOrder)
			{
				LayerHolder holder = new LayerHolder();
				this.groups.Add(group, holder);
				this.Children.Add(holder);
			}
		}

		/// <summary>
		/// The page shown under the layers.
		/// </summary>
		public UIElement RootVisual
		{
			get { return this.rootVisual; }
			set
			{
				if (this.rootVisual != null)
					this.Children.Remove(this.rootVisual);
				this.rootVisual = value;
				if (value != null)
					this.Children.Insert(0, value);
			}
		}

		private LayerHolder GetGroup(string layerGroupId)
		{
			LayerHolder holder;
			if (layerGroupId != null && this.groups.TryGetValue(layerGroupId, out holder))
				return holder;
			return this.groups[KnownSilverLayerGroups.WindowLayers];
		}

		public string AddLayer(string layerGroupId, SilverLayer layer)
		{
			if (layer == null)
				throw new ArgumentNullException("layer");
			string id = Guid.NewGuid().ToString();
			this.layers.Add(id, layer);
			this.GetGroup(layerGroupId).Children.Add(layer);
			return id;
		}

		public void RemoveLayer(string layerId)
		{
			SilverLayer layer;
			if (layerId == null || !this.layers.TryGetValue(layerId, out layer))
				return;
			this.layers.Remove(layerId);
			Panel parent = layer.Parent as Panel;
			if (parent != null)
				parent.Children.Remove(layer);
		}

		public SilverLayer[] GetLayers(string layerGroupId)
		{
			return this.layers.Values.Where(l => l.LayerGroupId == layerGroupId).ToArray();
		}

		/// <summary>
		/// Moves the layer above the others of its group.
		/// </summary>
		public void BringLayerToFront(string layerId)
		{
			SilverLayer layer;
			if (layerId == null || !this.layers.TryGetValue(layerId, out layer))
				return;
			Panel parent = layer.Parent as Panel;
			if (parent == null || parent.Children.IndexOf(layer) == parent.Children.Count - 1)
				return;
			parent.Children.Remove(layer);
			parent.Children.Add(layer);
		}

		/// <summary>
		/// True for a layer this manager shows itself (not one hosted inside another layer).
		/// </summary>
		public bool IsTopLevel(SilverLayer layer)
		{
			return layer != null && this.layers.ContainsValue(layer);
		}

		/// <summary>
		/// Covers the application with the lock window until the user signs in again.
		/// </summary>
		public void LockPortal()
		{
			if (this.lockWindow != null && this.lockWindow.IsShown)
				return;
			this.lockWindow = new LockWindow();
			this.lockWindow.Show();
		}

		/// <summary>
		/// Shows the lock window anew (with the current account and portal settings) when locked.
		/// </summary>
		public void RefreshLock()
		{
			if (this.lockWindow == null || !this.lockWindow.IsShown)
				return;
			this.CloseLockWindow();
			this.LockPortal();
		}

		public void CloseLockWindow()
		{
			if (this.lockWindow == null)
				return;
			this.lockWindow.Close();
			this.lockWindow = null;
		}

		public event EventHandler ShouldShowInlinePageDesigner;

		public void InvokeShouldShowInlinePageDesigner()
		{
			if (this.ShouldShowInlinePageDesigner != null)
				this.ShouldShowInlinePageDesigner(this, EventArgs.Empty);
		}
	}
}
