namespace Drasavo.Data.S52
{
    /// <summary>
    /// The blue colours of the S52 tables that the chart view names for its own areas. PILBL1, the
    /// background of the no-data pattern, is the S52 no-data colour.
    /// </summary>
    public static class S52Blue
    {
        public const S52Brush PILBL1 = S52Brush.NODTA;
    }
}
