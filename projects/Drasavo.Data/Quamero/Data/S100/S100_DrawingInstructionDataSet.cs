/*
 * Defines the in-memory model of decoded drawing instructions. A base type carries the feature
 * reference, viewing group, display plane and drawing priority, all kept as text. Point, line and
 * text kinds add a symbol, a line style or a text point. Text points and line styles are built
 * from nested colour, font, pen and dash objects, and S100Feature pairs a spatial object with a
 * set of instructions.
 */
using System;
using System.Collections.Generic;

namespace Quamero.Data.S100
{
    public class S100_DrawingInstruction
    {
        public string FeatureReference {get; set;}
        public string ViewingGroup { get; set;}
        public string DisplayPlane { get; set;}
        public string DrawingPriority { get; set;}
    }
    public class S100_PointInstruction : S100_DrawingInstruction
    {
        public string Symbol { get; set;}
    }

    public class S100_LineInstruction : S100_DrawingInstruction
    {
        public S100_LineStyle LineStyle { get; set;}

        /// <summary>
        /// Starts empty. The decoder overwrites it only when no inline line style exists, and the
        /// value it assigns can be null.
        /// </summary>
        public string LineStyleReference { get; set; } = "";
    }
    public class S100_TextInstruction : S100_DrawingInstruction
    {
        public S100_TextPoint TextPoint { get; set; }
    }

    public class S100_TextPoint
    {
        public string Text { get; set; }
        public string HorizontalAlignment { get; set; }
        public string VerticalAlignment { get; set; }
        public int BodySize { get; set; }
        public List<string> Flags { get; set; } = new List<string>();
        /// <summary>
        /// Colour and font parts start as empty objects, so they are non-null even when the XML has
        /// no matching element.
        /// </summary>
        public S100_TextColour ForeGround { get; set; } = new S100_TextColour();
        public S100_TextColour BackGround { get; set; } = new S100_TextColour();
        public S100_TextFont S100_TextFont { get; set; } = new S100_TextFont();
        public float StartOffset { get; set; }
        public float EndOffset { get; set; }
        public string PlacementMode { get; set; }
    }

    public class S100_TextColour
    {
        public string Color { get; set; }
        public float Transparency { get; set; }
    }
    public class S100_TextFont
    {
        public string Reference { get; set; }
        public string Weight { get; set; }
        public string Slant { get; set; }
    }
    public class S100_LineStyle
    {
        public string IntervalLength { get; set; }
        public S100_Pen Pen { get; set; }
        public S100_Dash Dash { get; set; }
    }

    public class S100_Pen
    {
        public string Colour { get; set; }
        public float Width { get; set; }
    }

    public class S100_Dash
    {
        public float Start { get; set; }
        public float Length { get; set; }
        public float[] Intervals { get; set; }
    }

    public class S100Feature
    {
        public IGM_Object Spatial { get; set; }
        /// <summary>
        /// The instruction types do not override equality, so the set distinguishes instances by
        /// reference.
        /// </summary>
        public HashSet<S100_DrawingInstruction> S100_DrawingInstruction { get; set; } = new HashSet<S100_DrawingInstruction>();
    }
}
