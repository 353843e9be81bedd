/*
 * Defines a collection of layers that can be added, inserted at a position, removed, and looked up
 * by name or index, with a LayerUpdateHandler event for each kind of change and switches for the
 * base map.
 */
using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
    public interface ILayerManager
	{
		event LayerUpdateHandler LayerAdded;
		event LayerUpdateHandler LayerModified;
		event LayerUpdateHandler LayerRemoved;
		event LayerUpdateHandler LayerReset;
		void AddLayer(ILayer layer);
		void RemoveLayer(ILayer layer);
		void InsertLayer(int i, ILayer layer);
		IEnumerable<ILayer> GetAllLayers();
		ILayer GetLayerByName(string name);
		ILayer GetLayerByIndex(int index);
		int StartIndexENC { get; set; }
		bool UseHighResBaseMap { get; set; }
		bool ShowBaseMap { get; set; }
        int LayerCount { get; }
	}
}
