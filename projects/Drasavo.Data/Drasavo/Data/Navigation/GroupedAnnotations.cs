/*
 * Pairs a text key with the annotation points that share it, as built by
 * Annotations.GroupedAnnotations.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.Data.Navigation
{
    public class GroupedAnnotations
    {
        public GroupedAnnotations(String key, List<AnnotationPoint> points)
        {
            this.Key = key;
            this.Annotations = points;
        }

        public string Key { get; set; }

        public List<AnnotationPoint> Annotations { get; set; }
    }
}
