using Drasavo.IO.Spatial;
using System;


namespace Drasavo.Data.API
{
    /// <summary>
    /// Do not delete any member. Needed for the native RUST lib.
    /// </summary>
    public struct LineTestQuery
    {
        public GBounds bounds;
        public GPoint pta;
        public GPoint ptb;
        public IntPtr pts;
        public UIntPtr size;
    }


    public struct LineTestResult
    {
        /// <summary>
        /// Filled in by the native side; pts holds length points.
        /// </summary>
        public ulong found;
        public ulong length;
        public IntPtr pts;
    }

    /// <summary>
    /// Do not delete
    /// </summary>
    public struct MyStruct
    {
        public int id;
        public float value;
    }
}
