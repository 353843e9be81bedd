using System;
using Drasavo.Data.General;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Connects the IHODataModel to itself.  All updates should be applied before this linker is instaniated. 
    /// </summary>
    public class IHOModelLinker : global::Quamero.Data.IHO.Model.IHOModelVisitor
    {
        /// <summary>
        /// The cell whose features and spatial records are being connected; the linker keeps no
        /// other state.
        /// </summary>
        private IHOENCDataModel model;

        /// <summary>
        /// All the linking runs here, in the constructor. Creating the object is enough, and the
        /// model must be fully read and updated first.
        /// </summary>
        public IHOModelLinker(IHOENCDataModel model, int fileVersion)
        {
            this.model = model;
            FileVersion = fileVersion;
            // link the features with the spatial 
            foreach (Feature feature in model.Features)
            {
                // Each feature calls back into Visit, which resolves its child features and its
                // spatial references.
                feature.Accept(this);
            }

            // and connect feature data using the update history
            try
            {
                int soundingCount = 0;
                foreach (ulong featureID in model.AutomaticUpdatesHashtable)
                {
                    model.AutoUpdateFeatures.Add(model.FindFeatureObject(featureID));
                    soundingCount++;
                }

                foreach (ulong featureID in model.ManualUpdatesHashtable)
                {
                    model.FindFeatureObject(featureID);
                    model.ManualFeatures.Add(model.FindFeatureObject(featureID));
                    soundingCount++;
                }
            }
            catch (System.Exception e )
            {


            }
           

        }

        /// <summary>
        /// Only Feature objects are linked. Every other IHOObject passes through unchanged.
        /// </summary>
        public void Visit(global::Quamero.Data.IHO.Data.IHOObject o)
        {
            Feature element;
            if (o is Feature)
            {
                element = (Feature)o;
                foreach (ulong childID in element.ChildFeatureID)
                {
                    element.Children.Add(model.FindFeatureObject(childID));
                }

                // hook up the references to the spatial
                foreach (SpatialLink link in element.SpatialLinks)
                {
                    try
                    {
                        Spatial spatial = model.SpatialDictionary[link.spatialID];
                        element.AddSpatialReference(spatial, link.isForward, link.isMasked, link.usage);


                        // Edges store only their node IDs on disk, so the node objects are
                        // attached here. Both IDs must point to connected nodes, or the cast
                        // throws.
                        if (spatial is Edge)
                        {
                            Edge edge = (Edge)spatial;
                            // hook up the start and end nodes
                            edge.StartNode = (ConnectedNode)model.SpatialDictionary[edge.StartNodeID];
                            edge.EndNode = (ConnectedNode)model.SpatialDictionary[edge.EndNodeID];
                        }
                    }
                    catch
                    {
                        // occurs when a relationship record is refering to an internal spatial object that does not exist.
                    }
                }
            }
        }

        public int FileVersion { get; private set; }
    }
}
