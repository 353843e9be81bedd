namespace IMAPI2.Interop;

/// <summary>
/// The step a burn is in, reported with its progress.
/// </summary>
public enum BURN_MEDIA_TASK
{
  BURN_MEDIA_TASK_FILE_SYSTEM,
  BURN_MEDIA_TASK_WRITING,
}

/// <summary>
/// The state of a burn: the recorder, the step, the last status message and the writer's
/// progress figures (times in seconds, positions in sectors).
/// </summary>
public class BurnData
{
  public string uniqueRecorderId;
  public string statusMessage;
  public BURN_MEDIA_TASK task;

  // ---------------------------------------------------------------------------------------------
  public int elapsedTime;
  public int remainingTime;
  public int totalTime;
  public IMAPI_FORMAT2_DATA_WRITE_ACTION currentAction;
  public int startLba;
  public int sectorCount;
  public int lastReadLba;
  public int lastWrittenLba;
  public int totalSystemBuffer;
  public int usedSystemBuffer;
  public int freeSystemBuffer;
}
