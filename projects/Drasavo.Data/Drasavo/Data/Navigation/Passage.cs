namespace Drasavo.Data.Navigation
{
    #region Passage Namespace
    #endregion
}
