/*
 * Groups the results of one import. The summary holds the media info and serial ENC data, the
 * lists of cells to ignore or update, and per-cell results keyed by string, each of which holds
 * per-file results. Every constructor creates empty collections, so callers can add to them
 * straight away.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Drasavo.Data.ENC.SQLDB;

namespace Drasavo.Data.ENC {
  public class FileUpdate {
    /// <summary>
    /// Set by the constructor and not read anywhere in this class.
    /// </summary>
    private string FileReference;
    public List<S63ImportResult> S63ImportResults;

    public FileUpdate(string fileReference) {
      this.FileReference = fileReference;
      this.S63ImportResults = new List<S63ImportResult>();
    }
  }

  public class CellUpdateResults {
    public CellUpdateResults(IS57ENC enc) {
      this.Enc = enc;
      this.FileUpdates = new Dictionary<string, FileUpdate>();
      this.ImportResults = new List<S63ImportResult>();
    }

    public IS57ENC Enc;
    public Dictionary<string, FileUpdate> FileUpdates;
    public List<S63ImportResult> ImportResults;
  }

  public class S63ImportSummary {
    public S63ImportSummary(MediaInfo mediaInfo, SerialENC serialENC) {
      this.MediaInfo = mediaInfo;
      this.SerialENC = serialENC;
      this.CellsUpdateResultsDictionary = new Dictionary<string, CellUpdateResults>();
      this.S63ImportResults = new List<S63ImportResult>();
      this.CellsToIgnore = new List<IS57ENC>();
      this.CellsToUpdate = new List<IS57ENC>();
      // Created stopped; nothing in this class starts it.
      this.Stopwatch = new Stopwatch();
    }

    public MediaInfo MediaInfo { get; private set; }

    public SerialENC SerialENC { get; private set; }

    public List<IS57ENC> CellsToIgnore { get; private set; }

    public List<IS57ENC> CellsToUpdate { get; private set; }

    public Stopwatch Stopwatch;
    public Dictionary<string, CellUpdateResults> CellsUpdateResultsDictionary;
    public List<S63ImportResult> S63ImportResults;
  }
}
