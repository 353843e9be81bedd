/*
 * Binds the native spatial library by one name: a lazy check tries to load it and keeps whether
 * that worked, while the extern queries resolve against the same name when first called. Each
 * query takes a LineTestQuery, a proximity and six flags, and returns a LineTestResult;
 * drop_point_pair releases the point pairs a query returned.
 */
using System;
using System.Runtime.InteropServices;

namespace Drasavo.Data.API
{
    /// <summary>
    /// The optional native (Rust) fast path of the line and point proximity tests. The library is
    /// not shipped: IsAvailable is false when it cannot be loaded, and LineTester then runs its
    /// managed tests.
    /// </summary>
    public static class RustSpatialTester
    {
        /// <summary>
        /// The TryLoad check and every DllImport use this name, so they look for the same library.
        /// </summary>
        const string cLibrary = "rust_spatial";

        /// <summary>
        /// Lazy defers the load attempt to the first read of IsAvailable rather than type
        /// initialisation, and the result is cached after that.
        /// </summary>
        static readonly Lazy<bool> available = new Lazy<bool>(() =>
        {
            IntPtr handle;
            // TryLoad returns false instead of throwing when the library is missing; the handle is
            // not kept, and the null search path means the default search.
            return NativeLibrary.TryLoad(cLibrary, typeof(RustSpatialTester).Assembly, null, out handle);
        });

        /// <summary>
        /// When this is false, calling any of the externs below fails with DllNotFoundException.
        /// </summary>
        public static bool IsAvailable => available.Value;

        /// <summary>
        /// U1 marshals each flag as one byte rather than the four-byte default for bool, so the
        /// native side gets single-byte booleans.
        /// </summary>
        [DllImport(cLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern LineTestResult run_point_is_near_to_query(LineTestQuery query, double proximity,
            [MarshalAs(UnmanagedType.U1)] bool angular, [MarshalAs(UnmanagedType.U1)] bool mercator,
            [MarshalAs(UnmanagedType.U1)] bool internalOnly, [MarshalAs(UnmanagedType.U1)] bool detectOnly,
            [MarshalAs(UnmanagedType.U1)] bool internalTestToRefLine, [MarshalAs(UnmanagedType.U1)] bool acceptEndPoints);

        /// <summary>
        /// Same arguments and result as the point query.
        /// </summary>
        [DllImport(cLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern LineTestResult run_line_intersects_query(LineTestQuery query, double proximity,
            [MarshalAs(UnmanagedType.U1)] bool angular, [MarshalAs(UnmanagedType.U1)] bool mercator,
            [MarshalAs(UnmanagedType.U1)] bool internalOnly, [MarshalAs(UnmanagedType.U1)] bool detectOnly,
            [MarshalAs(UnmanagedType.U1)] bool internalTestToRefLine, [MarshalAs(UnmanagedType.U1)] bool acceptEndPoints);

        [DllImport(cLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern LineTestResult run_line_is_near_to_query(LineTestQuery query, double proximity,
            [MarshalAs(UnmanagedType.U1)] bool angular, [MarshalAs(UnmanagedType.U1)] bool mercator,
            [MarshalAs(UnmanagedType.U1)] bool internalOnly, [MarshalAs(UnmanagedType.U1)] bool detectOnly,
            [MarshalAs(UnmanagedType.U1)] bool internalTestToRefLine, [MarshalAs(UnmanagedType.U1)] bool acceptEndPoints);

        /// <summary>
        /// Frees the point pairs a query returned.
        /// </summary>
        [DllImport(cLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void drop_point_pair(IntPtr pairs);
    }
}
