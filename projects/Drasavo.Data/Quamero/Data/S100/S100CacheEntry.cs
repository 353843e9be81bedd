/*
 * Holds one cached cell's info and decoded model, with an age that S100Cache resets on each use
 * and raises on each Clean.
 */
namespace Quamero.Data.S100;

using System;

public class S100CacheEntry
{
    public int age = 0;

    public static int Compare(S100CacheEntry lhs, S100CacheEntry rhs)
    {
        return lhs.age.CompareTo(rhs.age);
    }

    public S100CacheEntry(S100CellInfo cellInfo)
    {
        CellInfo = cellInfo;
    }

    public IHO.Model.ICellDataModel S100Cell
    {
        get;
        set;
    }

    public S100CellInfo CellInfo
    {
        get;
        private set;
    }
}
