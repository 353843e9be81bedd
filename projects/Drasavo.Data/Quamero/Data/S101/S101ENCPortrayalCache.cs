/*
 * Saves and restores the portrayal results held by an S101ENCDataModel: each feature's drawing
 * instruction strings and the observed-parameter sets, both keyed by string identifiers. Write
 * emits a version number, then a counted list of feature ids with their instructions, then a
 * counted list of parameter ids with their string sets. Read consumes the same order and stores
 * the results back into the model, so the model's features must already be loaded before Read
 * runs. Any exception in either direction is passed to ExceptionHandler and ends the pass, leaving
 * whatever was read or written up to that point.
 */
namespace Quamero.Data.S101
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Quamero.Data.S100;

    public class S101ENCPortrayalCache : IDBItem
    {
        public int Version { get; private set; } = 1;

        public S101ENCPortrayalCache(S101ENCDataModel s101ENCDataModel)
        {
            this.s101ENCDataModel = s101ENCDataModel;
        }

        public void Read(BinaryReader r)
        {
            try
            {
                // Observed parameters are rebuilt entirely from the stream, so existing entries
                // are dropped before reading.
                S101ENCDataModel.ObservedParameters.Clear();

                Version = r.ReadInt32();
                var n = r.ReadInt32();
                for (var i = 0; i < n; i++)
                {
                    var featureId = r.ReadString();
                    var s101Feature = S101ENCDataModel.Features[featureId];
                    var drawingInstructions = S101Feature.ReadDrawingInstructions(r);
                    // An empty list, whether from a zero count or from a read that failed inside
                    // ReadDrawingInstructions, leaves the feature's existing instructions in
                    // place.
                    if (drawingInstructions.Count > 0)
                    {
                        s101Feature.DrawingInstructions = drawingInstructions;
                    }
                }

                var m = r.ReadInt32();
                for (var i = 0; i < m; i++)
                {
                    var itemId = r.ReadString();
                    var items = new HashSet<string>();
                    var cn = r.ReadInt32();
                    for (var ci = 0; ci < cn; ci++)
                    {
                        var item = r.ReadString();
                        items.Add(item);
                    }
                    S101ENCDataModel.ObservedParameters[itemId] = items;
                }
            }
            catch (Exception ex)
            {
                new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }

        public void Write(BinaryWriter w)
        {
            try
            {
                w.Write(Version);

                w.Write(S101ENCDataModel.Features.Count);
                foreach (var f in S101ENCDataModel.Features.Keys)
                {
                    w.Write(f);
                    var s101Feature = S101ENCDataModel.Features[f];
                    // Features with no instructions are written with a count of zero, which Read
                    // then skips.
                    S101Feature.WriteDrawingInstructions(w, s101Feature.DrawingInstructions);
                }

                w.Write(S101ENCDataModel.ObservedParameters.Count);
                foreach (var param in S101ENCDataModel.ObservedParameters.Keys)
                {
                    w.Write(param);
                    var items = S101ENCDataModel.ObservedParameters[param];
                    w.Write(items.Count);
                    foreach (var item in items)
                    {
                        w.Write(item);
                    }
                }
            }
            catch (Exception ex)
            {
                new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }

        public Action OnUpdate { get; set; }
        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }

        public S101ENCDataModel S101ENCDataModel { get => s101ENCDataModel; set => s101ENCDataModel = value; }
        private S101ENCDataModel s101ENCDataModel;
    }


}
