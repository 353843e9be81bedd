/*
 * Turns SVG-style path data text into a list of DrawCommand objects and then into a SkiaSharp
 * path. The constructor splits the text into tokens and parses them at once; a parse error goes to
 * ExceptionHandler and keeps the commands read so far. Parse walks the tokens with the shared
 * index i. It opens a command for each letter and gives the numbers that follow to currentCommand
 * according to its type. GetGeometries later replays the commands into SKPath sub-paths and tracks
 * the current pen position.
 */
using Drasavo.Data.General;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class DrawCommandParser
    {
        /// <summary>
        /// Index of the next token to read; only GetNextToken advances it.
        /// </summary>
        private int i;
        private string[] Tokens;
        private string t1;
        private string t2;
        /// <summary>
        /// The command that numbers are added to; it is null until the first command letter.
        /// </summary>
        private DrawCommand currentCommand;
        private char[] Deliminators;
        private List<DrawCommand> Commands = new List<DrawCommand>();
        /// <summary>
        /// Position of currentCommand in Commands. It starts at -1 so the first AddCommand makes it
        /// 0.
        /// </summary>
        private int commandIndex = -1;
        public DrawCommandParser(string data)
        {
            // Tokens are split on spaces and commas; letters stuck to numbers are split apart in
            // Tokenise.
            Deliminators = " ,".ToCharArray();
            Tokenise(data);
            try
            {
                Parse();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
        /// <summary>
        /// A token longer than one character is split when it ends or starts with a command name,
        /// e.g. "M10" gives "M", "10" and "20Z" gives "20", "Z". For each name, in enum order, the
        /// end is checked before the start. Replace removes every occurrence of the name, not only
        /// the leading or trailing one. Single characters and tokens with no command name pass
        /// through unchanged.
        /// </summary>
        private void Tokenise(string data)
        {
            string[] tokens = data.Split(Deliminators, StringSplitOptions.RemoveEmptyEntries);
            List<string> tokenList = new List<string>();
            foreach (string token in tokens)
            {
                if (token.Length > 1)
                {
                    bool bCommand = false;
                    foreach (CommandType c in Enum.GetValues(typeof(CommandType)))
                    {
                        string t = c.ToString();
                        if (token.EndsWith(t))
                        {
                            string val = token.Replace(t, "");
                            tokenList.Add(val);
                            tokenList.Add(t);
                            bCommand = true;
                            break;
                        }
                        if (token.StartsWith(t))
                        {
                            tokenList.Add(t);
                            string val = token.Replace(t, "");
                            tokenList.Add(val);
                            bCommand = true;
                            break;
                        }
                    }
                    if (!bCommand)
                    {
                        tokenList.Add(token);
                    }
                }
                else
                {
                    tokenList.Add(token);
                }
            }
            Tokens = tokenList.ToArray();
        }
        /// <summary>
        /// Each letter token opens a new command, and a number is read according to the current
        /// command's type. M, L, S and C take one more token as the second half of a pair. H and V
        /// make a pair from one number and the previous command's last point. A reads seven values
        /// in a row. Any other current type, e.g. a number after Z, throws "Command not supported
        /// yet". A token that is neither a letter nor a number throws "Parse Error".
        /// </summary>
        private void Parse()
        {
            while (HasTokens())
            {
                t1 = GetNextToken();
                if (DrawCommand.IsMoveCommand(t1))
                {
                    AddCommand(t1);
                }
                else if (DrawCommand.IsDrawCommand(t1))
                {
                    AddCommand(t1);
                }
                else if (DrawCommand.IsEndDrawCommand(t1))
                {
                    AddCommand(t1);
                }
                else
                {
                    if (float.TryParse(t1, NumberStyles.Number, CultureInfo.InvariantCulture, out float val))
                    {
                        if (currentCommand.Commandtype == CommandType.M || currentCommand.Commandtype == CommandType.m)
                        {
                            t2 = GetNextToken();
                            if (DrawCommand.IsVector(t2))
                            {
                                AddVector(t1, t2);
                            }
                        }
                        else if (currentCommand.Commandtype == CommandType.L ||
                                 currentCommand.Commandtype == CommandType.l)
                        {
                            t2 = GetNextToken();
                            if (DrawCommand.IsVector(t2))
                            {
                                AddVector(t1, t2);
                            }
                        }
                        else if (currentCommand.Commandtype == CommandType.H ||
                                 currentCommand.Commandtype == CommandType.h)
                        {
                            // Takes Y from the last point of the command before this one, e.g. "M
                            // 0 0 L 10 20 H 30" gives (30, 20). If that command has no points,
                            // LastOrDefault gives (0, 0). Index commandIndex - 1 needs an earlier
                            // command to exist.
                            Vector2 v = Commands[commandIndex - 1].GetVectors().LastOrDefault();
                            AddVector(t1, v.Y.ToString(CultureInfo.InvariantCulture));
                        }
                        else if (currentCommand.Commandtype == CommandType.V ||
                                currentCommand.Commandtype == CommandType.v)
                        {
                            // Same as H, but with X, e.g. "M 0 0 L 10 20 V 5" gives (10, 5).
                            Vector2 v = Commands[commandIndex - 1].GetVectors().LastOrDefault();
                            AddVector(v.X.ToString(CultureInfo.InvariantCulture), t1);
                        }
                        else if (currentCommand.Commandtype == CommandType.A ||
                                currentCommand.Commandtype == CommandType.a)
                        {
                            // Seven numbers in a row, t1 plus six more tokens, are stored as plain
                            // values rather than pairs; GetGeometries reads them as a[0] to a[6].
                            // Running out of tokens throws from GetNextToken.
                            currentCommand.AddValue(t1);
                            t2 = GetNextToken();
                            currentCommand.AddValue(t2);
                            t2 = GetNextToken();
                            currentCommand.AddValue(t2);
                            t2 = GetNextToken();
                            currentCommand.AddValue(t2);
                            t2 = GetNextToken();
                            currentCommand.AddValue(t2);
                            t2 = GetNextToken();
                            currentCommand.AddValue(t2);
                            t2 = GetNextToken();
                            currentCommand.AddValue(t2);
                        }
                        else if (currentCommand.Commandtype == CommandType.S ||
                                currentCommand.Commandtype == CommandType.s)
                            {
                                t2 = GetNextToken();
                                if (DrawCommand.IsVector(t2))
                                {
                                    AddVector(t1, t2);
                                }
                            }
                            else if (currentCommand.Commandtype == CommandType.C ||
                                currentCommand.Commandtype == CommandType.c)
                                {
                                    t2 = GetNextToken();
                                if (DrawCommand.IsVector(t2))
                                    {
                                        AddVector(t1, t2);
                                    }
                                }
                                else
                                {
                                    throw new Exception("Command not supported yet");
                                }
                    }
                    else
                    {
                        throw new Exception("Parse Error");
                    }
                }
                }
        }
        /// <summary>
        /// Makes token the current command and keeps commandIndex equal to its position in
        /// Commands, which H and V rely on.
        /// </summary>
        private void AddCommand(string token)
        {
            currentCommand = new DrawCommand(token);
            Commands.Add(currentCommand);
            commandIndex++;
        }
        private void AddVector(string token1, string token2)
        {
            currentCommand.AddVector(token1, token2);
        }
        private bool HasTokens()
        {
            return (i < Tokens.Count());
        }
        /// <summary>
        /// Returns the token at i and advances. At the end of the tokens it throws, which ends
        /// parsing in the constructor's catch.
        /// </summary>
        private string GetNextToken()
        {
            string token = null;
            if (HasTokens())
            {
                token = Tokens[i];
                i++;
            }
            else
            {
                throw new Exception("Parse error token expected");
            }
            return token;
        }
        /// <summary>
        /// Replays Commands into one SKPath built from sub-paths. M or m starts a new sub-path and
        /// first adds any pending one; Z or z closes and adds it; unlisted types such as V, S or C
        /// add the pending sub-path without drawing their own points. pos tracks the pen in
        /// absolute terms, so relative moves, lines and arcs can update it. An error in one command
        /// is reported and the loop moves on.
        /// </summary>
        public SKPath GetGeometries()
        {
            Vector2 pos = new Vector2(0);
            SKPath geometries = new SKPath();
            SKPath pathGeometry = null;
            // newSegment is true while no sub-path is pending, so the next move does not add one a
            // second time or add one that does not exist yet.
            bool newSegment = true;
            foreach (DrawCommand command in Commands)
            {
                try
                {
                    switch (command.Commandtype)
                    {
                        case CommandType.M:
                            if (!newSegment)
                            {
                                // Adds the pending sub-path before the new one starts; any
                                // exception is caught below and the loop goes on.
                                CompletePath(geometries, pathGeometry);
                            }
                            pathGeometry = new SKPath();
                            newSegment = false;
                            // An M with no pair gives (0, 0) from FirstOrDefault.
                            Vector2 v1 = command.GetVectors().FirstOrDefault();
                            pathGeometry.MoveTo(PointAdapter.Convert(v1));
                            pos = v1;
                        break;
                        case CommandType.m:
                            if (!newSegment)
                            {
                                CompletePath(geometries, pathGeometry);
                            }
                            pathGeometry = new SKPath();
                            newSegment = false;
                            Vector2 m = command.GetVectors().FirstOrDefault();
                            // The offset is added to pos, e.g. pos (10, 10) with m 5 5 gives v =
                            // (15, 15), which becomes the new pos.
                            Vector2 v = Vector2.Add(pos, m);
                            pathGeometry.RMoveTo(PointAdapter.Convert(v));
                            if (command.Commandtype == CommandType.m)
                            {
                                pos = v;
                            }
                        break;
                        case CommandType.L:
                            // Each pair is an absolute point and becomes the new pos.
                            foreach (Vector2 vec in command.GetVectors())
                            {
                                pathGeometry.LineTo(PointAdapter.Convert(vec));
                                pos = vec;
                            }
                        break;
                        case CommandType.l:
                            foreach (Vector2 vec in command.GetVectors())
                            {
                                // pos advances by each offset so later relative commands start
                                // from the right point, e.g. pos (15, 15) with l 5 0 gives (20,
                                // 15).
                                Vector2 v2 = Vector2.Add(pos, vec);
                                pathGeometry.RLineTo(PointAdapter.Convert(vec));
                                pos = v2;
                            }
                        break;
                        case CommandType.H:
                            // Parse already filled in each pair's Y, so H draws like L.
                            foreach (Vector2 vec in command.GetVectors())
                            {
                                pathGeometry.LineTo(PointAdapter.Convert(vec));
                                pos = vec;
                            }
                        break;
                        // Closing closes the sub-path and adds it.
                        case CommandType.Z:
                        case CommandType.z:
                            pathGeometry.Close();
                            geometries.AddPath(pathGeometry);
                            newSegment = true;
                        break;
                        case CommandType.a:
                            // rx, ry, x-axis rotation, large-arc and sweep flags, then the end
                            // point relative to the current one, as for a relative line.
                            float[] a = command.GetValues();
                            // Needs seven values; with fewer, the index throws and the handler
                            // reports it. Non-zero flags choose the large arc and the clockwise
                            // sweep.
                            pathGeometry.RArcTo(a[0], a[1], a[2], a[3] != 0 ? SKPathArcSize.Large : SKPathArcSize.Small,
                                a[4] != 0 ? SKPathDirection.Clockwise : SKPathDirection.CounterClockwise, a[5], a[6]);
                            // pos moves by the end offset, e.g. pos (20, 15) with a[5] = 10 and
                            // a[6] = 0 gives (30, 15).
                            pos = Vector2.Add(pos, new Vector2(a[5], a[6]));
                        break;
                        default:
                            // Any other type ends the pending sub-path here; its own points aren't
                            // drawn.
                            CompletePath(geometries, pathGeometry);
                            newSegment = true;
                        break;
                    }
                }
                catch (Exception e1)
                {
                    new ExceptionHandler(e1);
                }
            }
            // Adds a sub-path that is still open after the last command.
            if (!newSegment)
            {
                CompletePath(geometries, pathGeometry);
            }
            newSegment = true;
            return geometries;
        }
        /// <summary>
        /// Adds one sub-path to the combined path. M, m, the default case and the end of the loop
        /// all use it.
        /// </summary>
        private void CompletePath(SKPath geometries, SKPath pathGeometry)
        {
            geometries.AddPath(pathGeometry);
        }
    }
}
