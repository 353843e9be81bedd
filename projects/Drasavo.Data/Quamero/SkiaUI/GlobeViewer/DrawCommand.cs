/*
 * Holds one parsed path-data command: its letter as a CommandType, and the numbers that follow it,
 * stored either as coordinate pairs or as single values. The static helpers sort a raw token into
 * move, draw, close or number. The parser uses them to decide whether a token starts a new command
 * or feeds the current one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class DrawCommand
    {
        public CommandType Commandtype { get; private set; }
        private List<Vector2> VectorList = new List<Vector2>();
        private List<float> ValueList = new List<float>();

        /// <summary>
        /// Takes the enum member whose name equals t exactly, so "m" and "M" differ. With no match,
        /// Commandtype keeps the enum's default value.
        /// </summary>
        public DrawCommand(string t)
        {
            foreach (CommandType c in Enum.GetValues(typeof(CommandType)))
            {
                if (c.ToString().Equals(t))
                {
                    Commandtype = c;
                    return;
                }
            }
        }
        public static bool IsMoveCommand(string cmd)
        {
            if (string.Equals(cmd, "m", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The match ignores case. "m" and "z" are not in this set; IsMoveCommand and
        /// IsEndDrawCommand handle them.
        /// </summary>
        public static bool IsDrawCommand(string t)
        {
            if (string.Equals(t, "l", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(t, "h", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(t, "v", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(t, "a", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(t, "s", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(t, "c", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
        public static bool IsEndDrawCommand(string t)
        {
            if (string.Equals(t, "z", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True for any token that isn't a command letter, whether or not it parses as a number.
        /// AddVector then throws on a non-number.
        /// </summary>
        public static bool IsVector(string t)
        {
            return !(IsMoveCommand(t) || IsDrawCommand(t) || IsEndDrawCommand(t));
        }
        /// <summary>
        /// Both strings must parse as invariant-culture numbers, e.g. "3.5" and "-2" give (3.5,
        /// -2). Otherwise it throws and nothing is added.
        /// </summary>
        public void AddVector(string t1, string t2)
        {
            if (float.TryParse(t1, NumberStyles.Number, CultureInfo.InvariantCulture, out float v1))
            {
                if (float.TryParse(t2, NumberStyles.Number, CultureInfo.InvariantCulture, out float v2))
                {
                    Vector2 v = new Vector2(v1, v2);
                    VectorList.Add(v);
                    return;
                }
                throw new Exception("Syntax error float expected.");
            }
            throw new Exception("Syntax error float expected.");
        }
        public Vector2[] GetVectors()
        {
            return VectorList.ToArray();
        }
        /// <summary>
        /// Unlike AddVector, a token that doesn't parse is skipped silently, so the list can end up
        /// shorter than the command needs.
        /// </summary>
        public void AddValue(string t)
        {
            if (float.TryParse(t, NumberStyles.Number, CultureInfo.InvariantCulture, out float v))
            {
                ValueList.Add(v);
            }
        }
        public float[] GetValues()
        {
            return ValueList.ToArray();
        }
    }
}
