/*
 * Serves as a base provider for S-100 cells. It keeps a de-duplicated set of cells waiting to load
 * and a queue of cells waiting to compile, along with the auto-load and manual-load cell bags.
 * TryQueueCell feeds both structures, and ProcessCompileQueueAsync, which does nothing here and is
 * overridable, is expected to consume the queue. The ProcessingQueue flag records whether
 * processing has been started and is switched by the start, stop and reset methods. Globe, helper
 * and database access all go through S100CellManager.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Quamero.SkiaUI.Utils.S100
{
  public class S100LayerProvider : IGlobeLayerProvider
  {
    private bool _processingQueue = false;
    private readonly List<Layer> layers;
    protected Layer s100Layer;
    /// <summary>
    /// Keyed by the cell's BaseFileName. The same key guards against queuing a cell twice.
    /// </summary>
    private ConcurrentDictionary<string, S100CellInfo> _toDo = new ConcurrentDictionary<string, S100CellInfo>();
    private ConcurrentQueue<S100CellInfo> _compileQueue = new ConcurrentQueue<S100CellInfo>();

    public S100LayerProvider(S100CellManager s100CellManager)
    {
      S100CellManager = s100CellManager;
      layers = new List<Layer>();
      AutoLoadCells = new ConcurrentBag<S100CellInfo>();
      ManualLoadCells = new ConcurrentBag<S100CellInfo>();
    }
    public ConcurrentBag<S100CellInfo> AutoLoadCells { get; private set; }
    public ConcurrentBag<S100CellInfo> ManualLoadCells { get; private set; }
    public GlobeController GlobeController
    {
      get { return S100CellManager.GlobeController; }
    }
    public SkiaHelperExtensions SkiaHelper
    {
      get { return S100CellManager.SkiaHelper; }
    }

    public List<Layer> Layers
    {
      get { return layers; }
    }
    public bool AutoLoad { get; set; }
    public S100CellManager S100CellManager { get; set; }
    public S100_DatabaseManager S100DatabaseManager
    {
      get { return S100CellManager.S100_DatabaseManager; }
    }

    /// <summary>
    /// Adds a representation layer to the glob. 
    /// </summary>
    public virtual void AddLayers()
    {
    }

    /// <summary>
    /// Tries to the queue the cell to be processed asynchronously. 
    /// </summary>
    /// <param name="cell"></param>
    public virtual void TryQueueCell(S100CellInfo cell)
    {
      // A cell whose BaseFileName is already present is ignored, so each name is enqueued at most
      // once while it stays in CellsToLoad. Entries are not removed here.
      if (!CellsToLoad.ContainsKey(cell.BaseFileName))
      {
        CellsToLoad[cell.BaseFileName] = cell;
        CompileQueue.Enqueue(cell);
      }
    }
    public bool ProcessingQueue
    {
      get { return _processingQueue; }
    }
    /// <summary>
    /// Starts processing only when the flag is clear, and sets the flag after the call. A second
    /// call therefore does not start processing again until StopCompileQueue clears it.
    /// </summary>
    public void InitializeCompileQueue()
    {
      if (!ProcessingQueue)
      {
        ProcessCompileQueueAsync();
        _processingQueue = true;
      }
    }
    public void StopCompileQueue()
    {
      _processingQueue = false;
    }
    /// <summary>
    /// Sets the flag without starting processing, which blocks InitializeCompileQueue from starting
    /// it.
    /// </summary>
    public void ReSetCompileQueue()
    {
      _processingQueue = true;
    }
    public virtual void ProcessCompileQueueAsync()
    {
    }
    public ConcurrentDictionary<string, S100CellInfo> CellsToLoad
    {
      get { return _toDo; }
    }
    public ConcurrentQueue<S100CellInfo> CompileQueue
    {
      get { return _compileQueue; }
    }
  }
}
