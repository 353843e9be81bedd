/*
 * Splits command-line arguments into plain arguments and values grouped under a one-character flag
 * name, reading each flag together with the argument that follows it.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.Data.Utils
{
    public class QaDCmdLine
    {
        private Dictionary<string, List<string>> parsedArgs = new Dictionary<string, List<string>>();
        private List<string> nonFlagged = new List<string>();

        public QaDCmdLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                var arg = args[i].Trim();
                var dest = nonFlagged;
                if (IsFlag(arg))
                {
                    // A bare prefix, or a flag in last position, has no value to take and is
                    // dropped.
                    if (arg.Length == 1 || i == args.Length - 1)
                        continue;

                    // Only the character after the prefix names the flag, so -f and -file both
                    // land under f, and repeated flags append to the same list.
                    string flag = arg.Substring(1, 1);
                    if (!parsedArgs.TryGetValue(flag, out dest))
                    {
                        dest = new List<string>();
                        parsedArgs[flag] = dest;
                    }
                    // Moves to the value, which is taken even when it looks like a flag itself:
                    // for -a -b x, flag a gets -b and x is non-flagged.
                    i++;
                }

                // Stores the untrimmed argument; only the flag test used the trimmed copy.
                dest.Add(args[i]);
            }
        }

        public IEnumerable<string> Flags => parsedArgs.Keys;
        public List<string> NonFlagged => nonFlagged;

        public List<string> Flagged(string flag)
        {
            // An unknown flag yields a fresh empty list, so adding to it does not change the
            // parsed result.
            if (parsedArgs.ContainsKey(flag))
                return parsedArgs[flag];
            else
                return new List<string>();
        }

        private bool IsFlag(string arg)
        {
            return arg.StartsWith("-") || arg.StartsWith("/");
        }
    }
}
