/*
 * Tracks one chart cell from the database during update processing: the automatic and manual
 * update files queued against it, their validity, and where manual corrections are stored. The
 * name, edition and update numbers come from the wrapped IS57ENC. Callers queue updates with
 * AddAutomaticUpdate or AddManualUpdate, set each update's Validity, and then call
 * FinaliseValidity to combine them into CellValidity. NextUpdatePath numbers manual corrections
 * from LastManualUpdateNumber plus PendingCorrections, and CorrectionsApplied moves the pending
 * ones into the update list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC.SQLDB;

namespace Drasavo.Data.ENC {
  public class S57Cell : ICellInfo {
    string baseFilePath;

    public S57Cell(IS57ENC enc) {
      this.ENC = enc;

      this.UpdatesToApply = new List<UpdateToApply>();
      this.Extras = new List<String>();
      this.PendingCorrections = new List<String>();
      CellValidity = Validity.Unknown;
      LastManualUpdateNumber = 0;
    }

    #region properites

    public IS57ENC ENC { get; private set; }

    public string Name {
      get { return this.ENC.CellName; }
    }

    public int Edition {
      // A cell without a stored edition is treated as edition 1.
      get { return ENC.Edition.HasValue ? ENC.Edition.Value : 1; }
    }

    public int LatestUpdateNumber {
      get { return ENC.LastUpdateNumber ?? 0; }
    }

    public int LastManualUpdateNumber { get; set; }


    // Calculate cell validity
    public Validity CellValidity { get; set; }
    /// <summary>
    /// Skipped once the base has failed. The Validity values are ordered Unknown &lt; BaseFailed
    /// &lt; Failed &lt; Missing &lt; Valid. The result is the lowest value among non-valid
    /// automatic updates and all manual updates, which the counts can then lower to Missing or
    /// Failed. Example: a listed update number of 3 with two automatic updates, both valid, gives
    /// Missing; three automatic updates with one marked Missing gives Failed, because only two are
    /// valid.
    /// </summary>
    public void FinaliseValidity() {
      if (CellValidity != Validity.BaseFailed) {
        int valid = 0;
        int auto = 0;
        int validity = (int)Validity.Valid;
        int listedLatestUpdateNumber = ENC.LastUpdateNumber ?? 0;
        foreach (var update in UpdatesToApply) {
          if (update.UpdateType == UpdateToApply.Automatic) {
            auto++;
            if (update.Validity == Validity.Valid)
              valid++;
            else
              if ((int)update.Validity < validity) {
              validity = (int)update.Validity;
            };
          }
          else {
            if ((int)update.Validity < validity) {
              validity = (int)update.Validity;
            };
          }
        }
        if (auto < listedLatestUpdateNumber && validity == (int)Validity.Valid) {
          validity = (int)Validity.Missing;
        }
        else {
          if (valid < listedLatestUpdateNumber && validity > (int)Validity.Failed) {
            validity = (int)Validity.Failed;
          }
        }

        CellValidity = (Validity)validity;
      }
    }

    /// <summary>
    /// updates are not actually applied untill the PrintSchedule or ActivateUpdates method is called.
    /// </summary>
    public List<UpdateToApply> UpdatesToApply { get; private set; }


    /* Total number of updates that would be applied if we called UpdateAvailableAutomaticUpdatesToBeApplied */
    public int AvailableAutomaticUpdatesToApply {
      get {
        // Starts from the base cell's update number and adds one for each automatic update whose
        // file exists; reading Value throws when BaseCellUpdateNumber is null.
        var automaticUpdateNo = this.ENC.BaseCellUpdateNumber.Value;

        foreach (var update in UpdatesToApply) {
          if (File.Exists(update.FilePath) && update.UpdateType == UpdateToApply.Automatic)
            automaticUpdateNo++;
        }
        return automaticUpdateNo;
      }
    }

    public string BaseFilePath {
      get { return baseFilePath; }
      set {
        baseFilePath = value;
        // Replace changes every ".000" in the path; ManualUpdatePath is null when no matching .UPD
        // file exists.
        string manualPath = baseFilePath.Replace(".000", ".UPD");
        ManualUpdatePath = File.Exists(manualPath) ? manualPath : null;
      }
    }

    // Manual update file if it exists
    public string ManualUpdatePath { get; private set; }



    public string SignatureFilePath(string cellFilePath) {
      string dir = Path.GetDirectoryName(cellFilePath);
      string file = Path.GetFileName(cellFilePath);
      // Name[2] is used as a character code. A third character of '1' (code 49) gives n = 0 and
      // inserts 73, while '2' inserts 72. The result joins the first two characters of Name, that
      // number, and the passed file name from its fourth character on.
      int n = 49 - this.Name[2];
      string signatureFileName = this.Name.Substring(0, 2) + (73 + n).ToString() + file.Substring(3);
      return Path.Combine(dir, signatureFileName);
    }

    public List<string> Extras { get; private set; }

    public List<string> PendingCorrections { get; private set; }

    public void CorrectionsApplied() {
      foreach (var correction in this.PendingCorrections) {
        // AddManualUpdate is called without a number here, so it leaves LastManualUpdateNumber
        // alone. The count is added once after the loop and is read before Clear empties the list.
        this.AddManualUpdate(correction);
      }
      this.LastManualUpdateNumber += this.PendingCorrections.Count;
      this.PendingCorrections.Clear();
    }

    #endregion


    #region functions

    public void AddAutomaticUpdate(string cellPath, int updateNo) {

      var fileInfo = new FileInfo(cellPath);

      // An update is queued only when the file name contains the cell name and the file exists.
      if (fileInfo.Name.Contains(this.ENC.CellName)) {

        // The duplicate check is a suffix test on every queued path, manual ones included, so
        // updateNo 1 counts as present when a path ends in 011 as well as in 001.
        if (this.UpdatesToApply.Any(u => u.FilePath.EndsWith(updateNo.ToString())) == false) {
          if (File.Exists(cellPath)) {
            this.UpdatesToApply.Add(new UpdateToApply(UpdateToApply.Automatic, cellPath));
          }
        }
      }
    }


    /// <summary>
    /// Manual updates are queued without a duplicate check; a negative updateNo leaves
    /// LastManualUpdateNumber unchanged.
    /// </summary>
    public void AddManualUpdate(string cellPath, int updateNo = -1) {
      this.UpdatesToApply.Add(new UpdateToApply(UpdateToApply.Manual, cellPath));
      if (updateNo > -1) {
        this.LastManualUpdateNumber = updateNo;
      }
    }

    //  this is the correct updates numbering, not like the one to S57 spec where first manual update is always number 1
    public string NextUpdatePath() {
      // Example: with LastManualUpdateNumber 2, one pending correction and LatestUpdateNumber 4,
      // the number is 4 and the file is Name.004m004 in a ManualUpdates folder beside the base
      // file, which is created if needed.
      int no = this.LastManualUpdateNumber;
      no += this.PendingCorrections.Count;
      no++;
      string file = string.Format("{0}.{1:d3}m{2:d3}", this.Name, this.LatestUpdateNumber, no);
      string dir = Path.Combine(Path.GetDirectoryName(this.BaseFilePath), "ManualUpdates");
      if (!Directory.Exists(dir))
        Directory.CreateDirectory(dir);
      return Path.Combine(dir, file);
    }

    public void DeleteManualUpdates() {
      string dir = Path.Combine(Path.GetDirectoryName(this.BaseFilePath), "ManualUpdates");
      // Deletes every file in ManualUpdates whose name starts with the cell name;
      // LastManualUpdateNumber and PendingCorrections are left as they are.
      string pattern = string.Format("{0}*.*", this.Name);
      if (Directory.Exists(dir)) {
        foreach (var file in Directory.GetFiles(dir, pattern)) {
          File.Delete(file);
        }
      }
    }

    public IENCFileReference LookupFileReference(string path) {
      var filename = Path.GetFileName(path);
      if (this.ENC.FileReferences != null) {
        // Compares only the file name part, using an ordinal, case-sensitive match; returns null
        // when there are no references or none matches.
        return this.ENC.FileReferences.FirstOrDefault(f => string.Equals(f.FileName, filename));
      }
      return null;
    }

    /// <summary>
    /// Member order matters, because FinaliseValidity compares these values as integers.
    /// </summary>
    public enum Validity {
      Unknown, BaseFailed, Failed, Missing, Valid
    }


    #endregion

    #region inner class

    public class UpdateToApply {
      public UpdateToApply(string strType, string filePath) {
        UpdateType = strType;
        FilePath = filePath;
        // Each update starts as Unknown, which FinaliseValidity ranks below every other value.
        Validity = Validity.Unknown;
      }

      public string UpdateType { get; private set; }

      public const string Automatic = "Automatic";

      public const string Manual = "Manual";

      public string FilePath { get; private set; }

      public Validity Validity { get; set; }
    }

    #endregion
  }

}
