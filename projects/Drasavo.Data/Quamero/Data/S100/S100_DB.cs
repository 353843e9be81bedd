/*
 * Holds the version bounds for the binary database files: Save stamps ReaderVersion as the header,
 * and Load(DatabaseSegment) rejects headers outside MinFileVersion to ReaderVersion.
 */
using System.IO.Compression;
using Drasavo.Data.General;
using Quamero.Data.S100.S100;
using Drasavo.Data.ENC;
using PureHDF;
using Quamero.Data.S100.Common;
using Quamero.Data.S101;
using Drasavo.Data.Query;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100.S128;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;

namespace Quamero.Data.S100
{
    public class S100_DB
    {

        public const int ReaderVersion = 3;
        public const int MinFileVersion = 2;

    }
}
