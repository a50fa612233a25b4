using System;
using System.Linq;

namespace NorbeTix.UI.Controls.Layers
{
	/// <summary>
	/// Base interface for layer managers
	/// </summary>
	public interface ISilverLayerManager
	{  
		/// <summary>
		/// Adds a window layer 
		/// </summary>
		/// <param name="layer"></param>
		string AddLayer(String layerGroupId, SilverLayer layer);

		/// <summary>
		/// Removes a layer by id
		/// </summary>
		/// <param name="layerId"></param>
		void RemoveLayer(string layerId);

		/// <summary>
		/// The layers shown under the group id (the LayerGroupId they were shown with).
		/// </summary>
		SilverLayer[] GetLayers(string layerGroupId);

		/// <summary>
		/// Raises the layer with the given id above the other layers.
		/// </summary>
		void BringLayerToFront(string layerId);

		/// <summary>
		/// Is the layer on top of the Application (not hosted in another layer)
		/// </summary>
		/// <param name="layer"></param>
		/// <returns></returns>
		bool IsTopLevel(SilverLayer layer);

		/// <summary>
		/// Prevents any UI changes from being made (except for showing layers)
		/// </summary>
		void LockPortal();

		/// <summary>
		/// Raised by InvokeShouldShowInlinePageDesigner.
		/// </summary>
		event EventHandler ShouldShowInlinePageDesigner;

		void InvokeShouldShowInlinePageDesigner();
	}
}
