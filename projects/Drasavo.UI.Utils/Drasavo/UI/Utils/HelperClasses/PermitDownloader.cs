/*
 * Fetches a machine-specific listing page from the vessel data service, pulls out its href links,
 * downloads each root-relative file link into the Permits data folder, and collects the paths of
 * PERMIT.TXT files, either downloaded directly or found after unzipping archives. The static
 * FileLastModified map is cleared at the start of each call and then filled with the server's
 * last-modified time for each downloaded file. Any exception stops the work and is handed to
 * ExceptionHandler, and the paths gathered up to that point are still returned.
 */
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class PermitDownloader
    {
        //! <summary>
        //! Downloads Permits, extracts zips and returns all valid permit paths. 
        //! </summary>
        public static List<string> DownloadPermits()
        {
            // Cleared first so the map only describes files from this run.
            FileLastModified.Clear();
            var list = new List<string>();

            try
            {
                var request = (HttpWebRequest)WebRequest.Create($"{AppConfig.Current.VesselDataUri}/Permits/{MachineInfo.MachineGUID}");

                var response = (HttpWebResponse)request.GetResponse();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var stream = new StreamReader(response.GetResponseStream());

                    StringBuilder stringBuilder = new StringBuilder();
                    char[] Buffer = new char[256];
                    // Reads the body in 256-character chunks until Read returns 0.
                    int Count = stream.Read(Buffer, 0, 256);
                    while (Count > 0)
                    {
                        stringBuilder.Append(Buffer, 0, Count);
                        Count = stream.Read(Buffer, 0, 256);
                    }

                    stream.Close();
                    response.Close();

                    // Group 1 captures either a quoted value or, for an unquoted href, the next
                    // run of non-whitespace characters.
                    Regex linkParser = new Regex("href\\s*=\\s*(?:[\"'](?<1>[^\"']*)[\"']|(?<1>\\S+))",
                        RegexOptions.IgnoreCase | RegexOptions.Multiline);

                    var matches = linkParser.Matches(stringBuilder.ToString());

                    var dl = new HTTPFileDownLoader(120);

                    foreach (Match match in matches)
                    {
                        // Only the quoted part is extracted, so an unquoted href yields an empty
                        // value and fails the check below.
                        var link = Regex.Match(match.Value, @"([""""'](?<url>.*?)[""""'])",
                            RegexOptions.IgnoreCase | RegexOptions.Multiline);

                        // Only double quotes are stripped, so a single-quoted link still starts
                        // with a quote and is skipped below.
                        var value = link.Value.Replace("\"", "");

                        // Keeps root-relative links that do not end in a slash, such as
                        // "/VesselData/Permits/a.zip", and drops directory links such as
                        // "/Permits/".
                        if (value.StartsWith("/") && !value.EndsWith("/"))
                        {
                            // For "/VesselData/Permits/a.zip" this yields the base URI followed by
                            // "/Permits/a.zip", and the local file is Permits\a.zip under the root
                            // data folder.
                            var web = $"{AppConfig.Current.VesselDataUri}{value.Replace("/VesselData", "")}";
                            var file = Path.Combine(AppConfig.Current.RootDataFolder, "Permits", Path.GetFileName(web));

                            dl.GetFile(web, file);
                            // DateTime.MinValue counts as an unknown time, and only the first time
                            // recorded for a path is kept.
                            if (dl.LastModified != DateTime.MinValue && !FileLastModified.ContainsKey(file))
                            {
                                FileLastModified.Add(file, dl.LastModified);
                            }

                            if (Path.GetExtension(file) == ".zip")
                            {
                                //extract file in its own folder
                                ZipController.UnzipOnly(file, "");

                                //also check folder for new permits!
                                var folder = Path.Combine(Path.GetDirectoryName(file), "");
                                if (Directory.Exists(folder))
                                {
                                    foreach (var permit in Directory.GetFiles(folder, "PERMIT.TXT",
                                        SearchOption.AllDirectories))
                                    {
                                        list.Add(permit);
                                    }
                                }

                                //also check enc folder for new permits!
                                folder = Path.Combine(Path.GetDirectoryName(file), "AVCS Products");
                                if (Directory.Exists(folder))
                                {
                                    foreach (var permit in Directory.GetFiles(folder, "PERMIT.TXT",
                                        SearchOption.AllDirectories))
                                    {
                                        list.Add(permit);
                                    }
                                }
                            }
                            else if (Path.GetFileName(file).Equals("PERMIT.TXT", StringComparison.OrdinalIgnoreCase))
                            {
                                list.Add(file);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                new ExceptionHandler(exception);
            }

            return list;
        }

        /// <summary>
        /// Keyed by local file path.
        /// </summary>
        public static Dictionary<string, DateTime> FileLastModified = new Dictionary<string, DateTime>();
    }
}
