/*
 * Reads a line-based info file in which a line starting with a colon opens a section, and hands
 * the content to a subclass. Load reads all the text, splits it on newlines, trims each line and
 * passes it to ProcessLine. ProcessLine handles :DATE and :VERSION itself and sends every other
 * line to HandleLine together with the current section. The set of sections seen and a success
 * flag then go to the subclass's Validate, and its code becomes Load's result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Drasavo.Data.ENC
{
	abstract public class InfoFile
	{
		/// <summary>
		/// Returns false when the subclass rejects a line; section is the last colon header seen,
		/// or empty for lines before any header.
		/// </summary>
		protected abstract bool HandleLine(string section, string content);
		protected abstract S63ErrorCode Validate(HashSet<string> sectionsProcessed, bool errorsEncountered);

		const string cDATEMarker = @":DATE";
		const string cVERSIONMarker = @":VERSION";

		/// <summary>
		/// DATE starts at tick zero in UTC, so a file without a :DATE line still leaves a defined
		/// value; NAME stays null unless the path overload is used.
		/// </summary>
		public InfoFile()
		{
			DATE = new DateTime(0, DateTimeKind.Utc);
			VERSION = "";
		}

		public DateTime DATE { get; private set; }
		public string VERSION { get; private set; }
		public string NAME { get; private set; }

		public S63ErrorCode Load(string path)
		{
			// Only the file name is kept, not the directory.
			NAME = Path.GetFileName(path);

			using (var stream = File.OpenRead(path))
			using (var reader = new StreamReader(stream))
				return Load(reader);
		}

		public S63ErrorCode Load(TextReader reader)
		{
			var processed = new HashSet<string>();
			// The flag starts true and drops to false once any line returns false or throws, so
			// Validate receives true only when every line was handled.
			bool errorsEncountered = true;

			// Removing empty entries skips blank lines; a carriage return left before each newline
			// is stripped later by Trim.
			var lines = reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			string currentSection = "";
			foreach (var line in lines)
				try
				{
					errorsEncountered &= ProcessLine(ref currentSection, line.Trim());
					// The section is recorded after the line is processed, so a header line
					// registers its own section, and a line that throws adds nothing.
					processed.Add(currentSection);
				}
				catch { errorsEncountered = false; } //just catch the exception here in case string index is missing, pos is a string, etc.

			return Validate(processed, errorsEncountered);
		}

		bool ProcessLine(ref string section, string line)
		{
			if (line.Length > 0 && line[0] == ':')
			{
				// The header is split only at the first space, so a value containing spaces, such
				// as a date with a time, stays in one piece.
				string[] split = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);

				section = split[0];

				if (section == cDATEMarker)
				{
					DateTime date;
					// The format with minutes is tried first, then the one with seconds; if both
					// fail, DATE is unchanged and the line is rejected. A :DATE header with no
					// value throws on split[1], and Load catches that as a failed line.
					if (split.Length != 0 && DateTime.TryParseExact(split[1], "yyyyMMdd HH:mm", null, DateTimeStyles.AssumeLocal, out date))
					{
						DATE = date;
						return true;
					}

					if (split.Length != 0 && DateTime.TryParseExact(split[1], "yyyyMMdd HH:mm:ss", null, DateTimeStyles.AssumeLocal, out date)) //accounting for inconsistency with the standard
					{
						DATE = date;
						return true;
					}

					return false;
				}

				if (section == cVERSIONMarker)
				{
					// As with :DATE, a :VERSION header with no value throws here.
					VERSION = split[1];
					return true;
				}

				// Other headers reach the subclass with empty content when no value follows the
				// name.
				return HandleLine(section, split.Length > 1 ? split[1] : "");
			}

			// must be in section...
			return HandleLine(section, line);
		}
	}
}
