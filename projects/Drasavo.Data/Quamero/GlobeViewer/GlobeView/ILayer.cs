/*
 * Defines a named map layer that holds point collections, lines, polygons and images, each added
 * either alone or together with a presenter, and raises Modified and LayerReset events. Callers
 * read the four collections to draw the layer, ask IsVisibleAtScale whether to draw it at the
 * current scale, and use zOrder to place it among other layers.
 */
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
	public interface ILayer
	{
		event EventHandler Modified;
		event EventHandler LayerReset;
		string Name { get; }
        IEnumerable<GlobeData.PointCollection> Points { get; }
        IEnumerable<GlobeData.Line> Lines { get; }
        IEnumerable<GlobeData.Polygon> Polygons { get; }
		IEnumerable<GlobeData.Image> Images { get; }

        void AddPoints(GlobeData.PointCollection pointCollection);
		void AddPoints(GlobeData.PointCollection pointCollection, GlobeTextPointPresenter presenter);
		void AddLine(GlobeData.Line line);
		void AddLine(GlobeData.Line line, GlobeObjectPresenter presenter);
		void AddPolygon(GlobeData.Polygon polygon);
		void AddPolygon(GlobeData.Polygon polygon, GlobeObjectPresenter presenter);
		void AddImage(GlobeData.Image image);
		void AddImage(GlobeData.Image image, GlobeImagePresenter presenter);
		bool IsVisibleAtScale(double currentScale);

		#region PROPERTIES
		int zOrder { get; set; }
		/// <summary>
		/// OnLoadData receives a RenderingContext, as the LoadData delegate requires.
		/// </summary>
		LoadData OnLoadData { get; set; }
		AsyncLoad OnAsyncLoad { get; set; }
		#endregion
	}
}
