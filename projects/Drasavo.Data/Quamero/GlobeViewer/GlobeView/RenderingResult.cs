/*
 * Collects the renderings that presenters produce, grouped into sets keyed by DisplayPriority.
 * AddRendering creates a group the first time a priority is used, and a rendering already in its
 * group is not stored twice.
 */
using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
    public class RenderingResult
    {
        
        public RenderingResult(bool isScaleDependent=false)
        {
            IsScaleDependent = isScaleDependent;
            Renderings = new Dictionary<int, HashSet<IRenderingBase>>();
        }

        public bool IsScaleDependent { get; set; }
        public Dictionary<int, HashSet<IRenderingBase>> Renderings { get; private set; } 

        public void AddRendering(IRenderingBase rendering)
        {
            HashSet<IRenderingBase> set;
            if (!Renderings.TryGetValue(rendering.DisplayPriority, out set))
            {
                set = new HashSet<IRenderingBase>();
                Renderings[rendering.DisplayPriority] = set;
            }

            set.Add(rendering);
        }
    }
}
