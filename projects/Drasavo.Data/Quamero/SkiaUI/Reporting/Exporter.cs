/*
 * Writes a sequence of objects to a comma-separated text file in the "CSV" subfolder of the root,
 * one line per item, with no header. The columns are the public properties of the first item's
 * runtime type. The constructor creates the folder; the other methods list or delete the .csv and
 * .txt files in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using Drasavo.Data.General;


namespace Quamero.SkiaUI.Reporting
{
    public class Exporter
    {
        public Exporter(string rootFolder)
        {
            this.RootFolder = rootFolder;
            AssertFolder();
        }

        /// <summary>
        /// Only the file-name part of the argument is kept and ".txt" is added, so "out/routes"
        /// becomes "routes.txt" in ExportFolder.
        /// </summary>
        public void ExportAsCSV(IEnumerable<object> items, string fileName)
        {
            //CSV 

            var csv = string.Empty;

            // The first item fixes the property set for every row; an empty sequence writes no
            // file.
            var type = items.FirstOrDefault();
            fileName = Path.GetFileName(fileName);
            var fileFullName = Path.Combine(ExportFolder, fileName + ".txt");
            List<string> rowList = new List<string>();
            try
            {
                if (type != null)
                {
                    Type tp = type.GetType();
                    foreach (var item in items)
                    {
                        StringBuilder sr = new StringBuilder();
                        foreach (PropertyInfo p in tp.GetProperties())
                        {
                            // Convert.ToString turns a null property value into an empty field.
                            var resultString = Convert.ToString(p.GetValue(item, null));
                            sr.Append( String.Format("{0},", resultString));

						}
						csv = sr.ToString();
						// TrimEnd strips every trailing comma, so empty values at the end of a row
						// drop out as well, e.g. "a,,," becomes "a".
						csv = csv.TrimEnd(",".ToCharArray());
						rowList.Add(csv);
					}

					File.WriteAllLines(fileFullName, rowList.ToArray());
				}

			}
            catch (Exception e)
            {
                var exh = new Drasavo.Data.General.ExceptionHandler(e);
            }

		}

		/// <summary>
		/// The file is named after the first item's type, e.g. StatusResult items go to
		/// "StatusResult.txt", replacing any earlier export of that type.
		/// </summary>
		public void ExportAsCSV(IEnumerable<object> items)
		{
			//CSV 

			var csv = string.Empty;

			var type = items.FirstOrDefault();
			var fileFullName = "";
			List<string> rowList = new List<string>();
			try
			{
				if (type != null)
				{
					Type tp = type.GetType();
					fileFullName = Path.Combine(ExportFolder, tp.Name +".txt");

					foreach (var item in items)
					{
						StringBuilder sr = new StringBuilder();
						foreach (PropertyInfo p in tp.GetProperties())
						{
							var resultString = Convert.ToString(p.GetValue(item, null));
							sr.Append(String.Format("{0},", resultString));

						}
						csv = sr.ToString();
						csv = csv.TrimEnd(",".ToCharArray());
						rowList.Add(csv);
					}

					File.WriteAllLines(fileFullName, rowList.ToArray());
				}

			}
			catch (Exception e)
			{
				var exh = new Drasavo.Data.General.ExceptionHandler(e);
			}

		}

		private void AssertFolder()
        {
            if (!Directory.Exists(ExportFolder))
                Directory.CreateDirectory(ExportFolder);
        }

        /// <summary>
        /// Each delete is tried separately; a file that cannot be deleted is left and the rest are
        /// still removed.
        /// </summary>
        public void DeleteOldExport()
        {
            var files = GetFileList();

            foreach (var file in files.ToArray())
            {
                try
                {
                    File.Delete(file);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Returns full paths, .csv files first and then .txt files.
        /// </summary>
        public List<string> GetFileList()
        {
            var result = new List<string>();

            var filesCSV = Directory.GetFiles(ExportFolder, "*.csv");

            foreach (var file in filesCSV)
            {
                result.Add(file);
            }

            var filesTXT = Directory.GetFiles(ExportFolder, "*.txt");

            foreach (var file in filesTXT)
            {
                result.Add(file);
            }


            return result;
        }

        /// <summary>
        /// Rebuilt from RootFolder on each read.
        /// </summary>
        public string ExportFolder { get => Path.Combine(RootFolder, "CSV"); }
        public string RootFolder { get; private set; }

    }
}
