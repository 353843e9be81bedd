namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Type byte of an area record in the .ARE file (AreaDecoder). The byte values are not documented:
    /// the letter types take their character code.
    /// </summary>
    public enum AreaType : byte
    {
        A = (byte)'A',
        B = (byte)'B',
        C = (byte)'C',
        D = (byte)'D',
        E = (byte)'E',
        L = (byte)'L',
        X = (byte)'X',
        Y = (byte)'Y',
        Z = (byte)'Z',
        DataSet = (byte)'S',
        DataSetUpdate = (byte)'U'
    }
}
