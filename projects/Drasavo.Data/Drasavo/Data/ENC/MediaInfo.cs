/*
 * Parses a media info text file made of a fixed-width first line, a comma-separated second line,
 * and one exchange-set record on each line after that. The constructor does all the work. A
 * missing file leaves every property at its default. Any exception, such as a first line shorter
 * than 30 characters or a file with fewer than two lines, is passed to ExceptionHandler, and the
 * properties set before it are kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Drasavo.Data.ENC {
  public class MediaInfo {
    public MediaInfo(string path) {
      this.FilePath = path;
      this.Records = new List<MediaExchangeSetRecord>();

      try {
        if (File.Exists(path)) {
          var lines = File.ReadAllLines(path);
          var line = lines[0];
          // Fixed columns: characters 0-1 are the server ID, 2-11 the week of issue, 12-19 a
          // yyyyMMdd date and 20-29 the media type.
          this.DataServerID = line.Substring(0, 2);
          this.WeekOfIssue = line.Substring(2, 10);
          DateTime d;
          // An unparsable date leaves DateOfIssue at its default.
          if (DateTime.TryParseExact(line.Substring(12, 8), @"yyyyMMdd", null, System.Globalization.DateTimeStyles.AssumeLocal, out d)) {
            this.DateOfIssue = d;
          }
          this.MediaType = line.Substring(20, 10);
          string[] l = lines[1].Split(",".ToCharArray());
          this.MediaID = l[0];
          this.MediaName = l[1];
          if (l.Count() > 2) {
            this.Regional = l[2];
          }
          // Week is characters 2-3 of WeekOfIssue and Year is characters 5-6.
          this.Week = WeekOfIssue.Substring(2, 2);
          this.Year = WeekOfIssue.Substring(5, 2);
          for (int i = 2; i < lines.Count(); i++) {
            var record = new MediaExchangeSetRecord();
            // DecodeLine returns true in every case, so each line from the third on yields a
            // record, even one that is only partly filled.
            if (record.DecodeLine(lines[i])) {
              this.Records.Add(record);
            }
          }
        }
      } catch (Exception ex){
				new Drasavo.Data.General.ExceptionHandler(ex);
			}
    }

    #region properties

    public string DataServerID { get; set; }

    public string WeekOfIssue { get; set; }

    public DateTime DateOfIssue { get; set; }

    public string MediaType { get; set; }

    public string MediaLabel { get; set; }

    public string MediaID { get; set; }

    public string MediaName { get; set; }

    public string Regional { get; set; }

    public string Week { get; private set; }

    public string Year { get; private set; }

    public List<MediaExchangeSetRecord> Records { get; private set; }

    public string FilePath { get; private set; }

    #endregion
  }

  public class MediaExchangeSetRecord {
    #region properties

    public string Location { get; set; }

    public DateTime IssueDate { get; set; }

    public string MediaSetNumber { get; set; }

    public string RegionalInformation { get; set; }

    public string Reserved { get; set; }

    public string Comments { get; set; }

    #endregion

    public bool DecodeLine(string lineStr) {
      try {
        // Fields are split on both semicolons and commas, and field 0 is not kept. A line with
        // fewer than seven fields fills the properties up to the first missing index and then
        // stops without an error.
        var lineSplit = lineStr.Split(";,".ToCharArray());
        this.Location = lineSplit[1];
        DateTime d;
        if (DateTime.TryParseExact(lineSplit[2], @"yyyyMMdd", null, System.Globalization.DateTimeStyles.AssumeLocal, out d)) {
          this.IssueDate = d;
        }
        this.MediaSetNumber = lineSplit[3];
        this.RegionalInformation = lineSplit[4];
        this.Reserved = lineSplit[5];
        this.Comments = lineSplit[6];
      }
      catch {
      }
      return true;
    }
  }
}
