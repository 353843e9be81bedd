/// <summary>
/// Lists the states a batch can be in, with NotSet as the zero default.
/// </summary>
public enum BatchStatusEnum
{
    NotSet =0,
    Incomplete =1,
    CommitInProgress =2,
    Committed=3,
    Rolledback =4,
    Failed=5,
}
