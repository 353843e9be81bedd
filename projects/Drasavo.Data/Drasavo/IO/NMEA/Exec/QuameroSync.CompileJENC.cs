namespace Drasavo.IO.NMEA.Exec
{
	using System;
	using System.IO;
	using System.Linq;
	using Drasavo.Data.General;

	public partial class QuameroSync
	{
		// --- compile a synchronised cell

		/// <summary>
		/// Queues the cell named by a received .jeix file for compiling, once all its source files
		/// are on board. Returns false when the cell is unknown or a source file is missing (the
		/// caller then requests the missing files).
		/// </summary>
		/// <param name="jeixPath">path of the received .jeix file</param>
		private bool CompileJENC(string jeixPath)
		{
			try
			{
				var cellName = Path.GetFileNameWithoutExtension(jeixPath);
				var enc = encDB.MyENCs.FirstOrDefault(c => string.Equals(c.CellName, cellName, StringComparison.OrdinalIgnoreCase));
				if (enc != null && encDB.GetFileReferences(enc).All(f => File.Exists(f.FilePath)))
				{
					encDB.SencCompiler.AddExchangeSetENCToCompileQueue(enc);
					return true;
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
			return false;
		}
	}
}
