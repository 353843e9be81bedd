/*
 * Stores tile bytes by string key, writes them through a stream callback, and builds a tile path
 * from zoom, x, y and extension.
 */
using System;
using System.IO;

namespace Quamero.SkiaUI.Utils
{
	public interface ITilesStorage
	{
		bool Exists(string key);
		byte[] Get(string key);
		byte[] Put(string key, Action<Stream> writer, Action<string> postWrite = null);

		string TilePath(int z, int x, int y, string extension);
	}
}
