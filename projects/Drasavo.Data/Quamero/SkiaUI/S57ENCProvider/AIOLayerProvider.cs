/*
 * Layer provider for AIO notice data. It sorts AIO features into six globe layers, named by
 * navigational purpose 1 to 6, and decides which features to show. A cell is registered through
 * AddENCReference only after its permit validates. AcceptFeature then lets through features that
 * name a registered cell and lie within the active bounds. The Output methods copy each shape once
 * for each layer picked from the feature's cell names. Layers are created lazily, and removing or
 * clearing a reference resets all six.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class AIOLayerProvider : ENCLayerProvider
    {
        private List<ENCLayer> layerList;
        private S63Value HW_ID;
        /// <summary>
        /// Options as passed to the base constructor, cast back to AIOOptions.
        /// </summary>
        public AIOOptions AIOOptions
        {
            get
            {
                return (AIOOptions)Options;
            }
        }
        /// <summary>
        /// Throws ArgumentNullException for a null HW_ID once the base constructor has run. It then
        /// sets LookupManager to the AIO presenter factory, the "AIO" active-area table and the
        /// controller's globe presenter.
        /// </summary>
        public AIOLayerProvider(GlobeController controller, global::Drasavo.Data.IHO.Cache cache, S63Value HW_ID)
            : base((UsageBand)8, controller, cache, new AIOOptions())
        {
            if (HW_ID == null)
            {
                throw new System.ArgumentNullException("HW_ID");
            }
            LookupManager.PresenterFactory = new AIOPresenterFactory();
            LookupManager.ActiveAreaTable = "AIO";
            LookupManager.GlobePresenter = controller.GlobePresenter;
            LookupManager.GISView = controller.GlobePresenter;
            this.HW_ID = HW_ID;
        }

        /// <summary>
        /// Builds the six layers on the first call, then adds every one of them to globeData.
        /// </summary>
        public override void AddLayers()
        {
            if (layers == null)
            {
                CreateLayers();
            }
            foreach (ENCLayer layer in layers)
            {
                globeData.AddLayer(layer);
            }
        }

        /// <summary>
        /// Names of cells whose permit passed AddENCReference. AcceptFeature reads it, and
        /// RemoveENCReference and ClearENCReferences change it.
        /// </summary>
        HashSet<string> validENCs = new HashSet<string>();
        /// <summary>
        /// A cell is recorded only if the cache has a model for it, it isn't recorded yet and it
        /// has a permit. The permit must then validate against the cache's HW_ID with no error and
        /// name "GB" as data server. In any other case the call does nothing.
        /// </summary>
        public void AddENCReference(S57Cell cell)
        {
            if (cellCache.TestForModel(cell) != null && !validENCs.Contains(cell.Name) && cell.ENC.Permit != null)
            {
                ENCPermit permit = new ENCPermit(cell.ENC.Permit.PermitString);
                permit.Validate(cellCache.HW_ID);
                if (permit != null && permit.Validity == S63ErrorCode.NoError && permit.DataServer == "GB")
                {
                    validENCs.Add(cell.Name);
                }
            }
        }

        /// <summary>
        /// Resets all six layers only when the name was recorded and the layers exist; an unknown
        /// name changes nothing.
        /// </summary>
        public void RemoveENCReference(string cellName)
        {
            if (validENCs.Contains(cellName))
            {
                validENCs.Remove(cellName);
                if (layers == null)
                {
                    return;
                }
                for (int i = 0; i < 6; i++)
                {
                    layers[i].Reset();
                }
            }
        }

        /// <summary>
        /// Clears every name and, if the layers exist, resets all six.
        /// </summary>
        public void ClearENCReferences()
        {
            validENCs.Clear();
            if (layers == null)
            {
                return;
            }
            for (int i = 0; i < 6; i++)
            {
                layers[i].Reset();
            }
        }

        public void CreateLayers()
        {
            // Replaces the array on every call. Each layer takes its initial visibility from the
            // DisplayBase category, and layer i is named with purpose i + 1.
            layers = new ENCLayer[6];
            for (int i = 0; i < 6; i++)
            {
                string name = $"AIO to cover nav. purpose {i + 1}";
                ENCLayer layer = new ENCLayer(name, Options.CategoryVisibility[DisplayCategory.DisplayBase].Visible, this);
                layers[i] = layer;
            }
        }

        /// <summary>
        /// layerIndex must be 0 to 5.
        /// </summary>
        public void AddLayer(int layerIndex)
        {
            if (layers == null)
            {
                CreateLayers();
            }
            globeData.AddLayer(layers[layerIndex]);
        }
        /// <summary>
        /// AIO_AREA features pass when their summary bounds meet activeBounds. Any other feature
        /// needs at least one CellName in validENCs. It then passes if there is no active summary,
        /// or if its bounds, or the copies from Clone(-360, 0) or Clone(360, 0), meet activeBounds.
        /// An exception in any check makes the feature accepted.
        /// </summary>
        protected override bool AcceptFeature(Feature feature)
        {
            try
            {
                if ((int)feature.GeoObjectLabel == (int)DataElement.FeatureTypeCode.AIO_AREA)
                {
                    var summaryEntry = activeCellSummary.FromID(feature.Identifier);
                    return summaryEntry.bounds.Intersects(activeBounds);
                }
                else
                {
                    string[] v = feature.GetStringAttributeList(IHOAttribute.CellName);
                    // With no cell names the feature can't be tied to a validated cell, so it is
                    // rejected.
                    if (v == null)
                    {
                        return false;
                    }
                    foreach (string o in v)
                    {
                        if (validENCs.Contains(o))
                        {
                            if (activeCellSummary == null)
                            {
                                return true;
                            }
                            var summaryEntry = activeCellSummary.FromID(feature.Identifier);
                            if (summaryEntry.bounds.Intersects(activeBounds))
                            {
                                return true;
                            }
                            if (summaryEntry.bounds.Clone(-360, 0).Intersects(activeBounds))
                            {
                                return true;
                            }
                            if (summaryEntry.bounds.Clone(360, 0).Intersects(activeBounds))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }
            catch
            {
            }
            return true;
        }
        /// <summary>
        /// Each destination layer gets its own clone, tagged with that layer's position in
        /// LayerList, and the clone is also recorded in feature.GShapes. A feature with no cell
        /// names goes to no layer.
        /// </summary>
        public override void OutputPoint(Feature feature, ENCPoints points, Symbolisation symbolisation)
        {
            ApplyShapeScale(feature, points, symbolisation);
            points.DataContext = feature;
            List<ENCLayer> destinations = GetDestinations(feature);
            foreach (ENCLayer layer in destinations)
            {
                ENCPoints localPoints = (ENCPoints)points.Clone();
                localPoints.LayerIndex = LayerList.IndexOf(layer);
                layer.AddPoints(localPoints);
                feature.GShapes.Add(localPoints);
            }
        }
        /// <summary>
        /// Same steps as OutputPoint, applied to a text shape.
        /// </summary>
        public override void OutputPoints(Feature feature, ENCPoints text, Symbolisation symbolisation)
        {
            ApplyShapeScale(feature, text, symbolisation);
            text.DataContext = feature;
            List<ENCLayer> destinations = GetDestinations(feature);
            foreach (ENCLayer layer in destinations)
            {
                ENCPoints localPoints = (ENCPoints)text.Clone();
                localPoints.LayerIndex = LayerList.IndexOf(layer);
                layer.AddPoints(localPoints);
                feature.GShapes.Add(localPoints);
            }
        }
        /// <summary>
        /// Same steps as OutputPoint, with CloneLine and AddLine.
        /// </summary>
        public override void OutputLine(Feature feature, ENCLine line, Symbolisation symbolisation)
        {
            ApplyShapeScale(feature, line, symbolisation);
            line.DataContext = feature;
            List<ENCLayer> destinations = GetDestinations(feature);
            foreach (ENCLayer layer in destinations)
            {
                ENCLine localPoly = (ENCLine)line.CloneLine();
                localPoly.LayerIndex = LayerList.IndexOf(layer);
                layer.AddLine(localPoly);
                feature.GShapes.Add(localPoly);
            }
        }
        /// <summary>
        /// Built from layers on the first read and kept after that, so layers must exist by then.
        /// </summary>
        public List<ENCLayer> LayerList
        {
            get
            {
                if (layerList == null)
                {
                    layerList = layers.ToList();
                }
                return layerList;
            }
        }
        /// <summary>
        /// Same steps as OutputPoint, with polygons.
        /// </summary>
        public override void OutputArea(Feature feature, ENCPolygon polygon, Symbolisation symbolisation)
        {
            ApplyShapeScale(feature, polygon, symbolisation);
            polygon.DataContext = feature;
            List<ENCLayer> destinations = GetDestinations(feature);
            foreach (ENCLayer layer in destinations)
            {
                ENCPolygon localPoly = (ENCPolygon)polygon.Clone();
                localPoly.LayerIndex = LayerList.IndexOf(layer);
                layer.AddPolygon(localPoly);
                feature.GShapes.Add(localPoly);
            }
        }
        /// <summary>
        /// Maps each cell name to a layer by its third character: '1' to '6' give indexes 0 to 5,
        /// e.g. a name with '4' at position 2 goes to layers[3]. Each layer appears once even when
        /// several names point to it. A null name list gives an empty result.
        /// </summary>
        private List<ENCLayer> GetDestinations(Feature feature)
        {
            List<ENCLayer> dests = new List<ENCLayer>();
            string[] i = feature.GetStringAttributeList(IHOAttribute.CellName);
            if (i != null)
            {
                foreach (string m in i)
                {
                    int index = (m[2] - '1');
                    ENCLayer layer = layers[index];
                    if (!dests.Contains(layer))
                    {
                        dests.Add(layers[index]);
                    }
                }
            }
            return dests;
        }
    }
}
