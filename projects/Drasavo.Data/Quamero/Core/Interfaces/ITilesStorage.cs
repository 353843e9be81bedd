/*
 * Tile store contract: check, read and write byte blobs by key, and build a tile path from z, x, y
 * and an extension.
 */
using System;
using System.IO;

namespace Quamero.Core.Interfaces
{
    public interface ITilesStorage
    {
        bool Exists(string key);
        byte[] Get(string key);
        byte[] Put(string key, Action<Stream> writer, Action<string> postWrite = null);
        string TilePath(int z, int x, int y, string extension);
    }
}
