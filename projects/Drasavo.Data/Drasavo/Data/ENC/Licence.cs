/*
 * Reads and writes a small licence text file made of "key : value" lines, with lines starting with
 * # as comments. LoadFromFile fills MachineID, LicenceString and UserPermit by matching lowercase
 * key text. SaveToString writes the same three keys under a # header, so its output reads back
 * through LoadFromFile. Errors in either direction go to ExceptionHandler instead of being thrown,
 * and properties not yet read stay null.
 */
using System;
using System.IO;
using System.Linq;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC {
  public class Licence {
    public Licence(string filePath) {
      this.LoadFromFile(filePath);
    }

    public void LoadFromFile(string filePath) {
      try {
        var records = File.ReadAllLines(filePath);

        foreach (var record in records) {
          if (!record.StartsWith("#")) {
            // Splitting on every colon keeps only the text between the first and second colon as
            // the value, so a value that itself holds a colon is cut short.
            var lineSplit = record.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if (lineSplit.Count() >= 2) {
              // Keys are matched with Contains after lowercasing, so any key that includes the
              // word matches; the tests run in this order and the first match wins.
              if (lineSplit[0].ToLower().Contains("machineid")) {
                this.MachineID = lineSplit[1].Trim();
              }
              else if (lineSplit[0].ToLower().Contains("licence")) {
                this.LicenceString = lineSplit[1].Trim();
              }
              else if (lineSplit[0].ToLower().Contains("userpermit")) {
                this.UserPermit = lineSplit[1].Trim();
              }
            }
          }
        }
      }
      catch (Exception ex) {
        new ExceptionHandler(ex);
      }
    }

    public static void SaveToFile(string filePath, string machineID, string licenceHex, string usepermit, string vesselDetails = "") {
      try {
        var toStringResult = SaveToString(machineID, licenceHex, usepermit, vesselDetails);

        // An existing file at filePath is overwritten.
        File.WriteAllText(filePath, toStringResult);
      }
      catch (Exception ex) {
        new ExceptionHandler(ex);
      }
    }

    public static string SaveToString(string machineID, string licenceHex, string usepermit, string vesselDetails = "") {
      var stringResult = new System.Text.StringBuilder();

      try {
        // Every header line starts with #, so LoadFromFile skips it when reading the file back.
        stringResult.AppendLine("# ###################################################");
        stringResult.AppendLine("# This licence.txt file has been generated for QUAMERO.");

        if (!string.IsNullOrEmpty(vesselDetails)) {
          stringResult.AppendLine(string.Format("# {0}", vesselDetails));
        }

        stringResult.AppendLine(string.Format("# {0}", DateTime.UtcNow.ToString(@"yyyy-MM-dd hh:mm:ss")));
        stringResult.AppendLine("# ###################################################");
        // Only the machine ID is lowercased; the licence and user permit are written exactly as
        // given.
        stringResult.AppendLine(string.Format("MachineID : {0}", machineID.ToLower()));
        stringResult.AppendLine(string.Format("Licence : {0}", licenceHex));
        stringResult.AppendLine(string.Format("USERPERMIT : {0}", usepermit));
      }
      catch (Exception ex) {
        new ExceptionHandler(ex);
      }

      return stringResult.ToString();
    }


    #region properties

    public string MachineID { get; private set; }

    public string LicenceString { get; private set; }

    public string UserPermit { get; private set; }

    #endregion
  }
}
