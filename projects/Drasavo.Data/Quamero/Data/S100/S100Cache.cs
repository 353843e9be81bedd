/*
 * Caches decoded S-100 cell models by cell name and ages them, so a periodic sweep can drop the
 * ones not used since the last sweep. GetModel turns a dataset discovery into a file path, picks a
 * decoder from the product type string and stores the result through EnsureCacheEntry. A later
 * call whose discovery cell name finds an entry returns the stored model instead of decoding
 * again. Each use sets an entry's age to -1, and Clean adds one to every age and removes any entry
 * that does not land on 0.
 */
namespace Quamero.Data.S100;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using IHO.Model;
using Quamero.Data.S101;
using S102;
using S104;
using Quamero.Data.S111;

public class S100Cache : IS100Cache, ICellDataModelLoader
{
    private S100_DatabaseManager s100_DatabaseManager;
    /// <summary>
    /// Keyed by cell name; public, so callers can add or remove entries directly without going
    /// through the age handling.
    /// </summary>
    public ConcurrentDictionary<string, S100CacheEntry> CacheEntries = [];

    public S100Cache()
    {
    }

    public S100Cache(S100_DatabaseManager s100_DatabaseManager)
    {
        Set_S100_DatabaseManager(s100_DatabaseManager);
    }

    /// <summary>
    /// Creates the entry the first time a cell name is seen and, new or existing, marks it as just
    /// used by setting its age to -1, so the next Clean moves it to 0 and keeps it.
    /// </summary>
    public S100CacheEntry EnsureCacheEntry(S100CellInfo cell)
    {
        string name = cell.Name;
        S100CacheEntry retEntry;
        if (!CacheEntries.ContainsKey(name))
        {
            S100CacheEntry entry = new(cell);
            CacheEntries[name] = entry;
        }

        retEntry = null;
        if (CacheEntries.TryGetValue(name, out retEntry))
        {
            retEntry.age = -1;
        }

        return retEntry;
    }

    public void Set_S100_DatabaseManager(S100_DatabaseManager s100_DatabaseManager)
    {
        this.s100_DatabaseManager = s100_DatabaseManager;
    }

    public S100_DatabaseManager S100_DatabaseManager => s100_DatabaseManager;

    public virtual void Clear()
    {
        CacheEntries.Clear();
    }

    public void Clean()
    {
        /*  Age all entries      */
        foreach (var entry in CacheEntries.Values)
        {
            entry.age++;
        }

        List<S100CacheEntry> entryList = CacheEntries.Values.ToList();
        entryList.Sort(S100CacheEntry.Compare);
        var removeSet = new HashSet<S100CacheEntry>();
        foreach (S100CacheEntry entry in entryList)
        {
            // Worked example: an entry used since the previous sweep goes from -1 to 0 and stays;
            // an entry left untouched goes from 0 to 1, is removed, and has its cell model cleared
            // as it leaves.
            if (entry.age != 0)
            {
                removeSet.Add(entry);
            }
        }

        foreach (var entry in removeSet)
        {
            if (CacheEntries.TryRemove(entry.CellInfo.Name, out S100CacheEntry removed))
            {
                removed.S100Cell?.Clear();
            }
        }
    }

    /// <summary>
    /// Returns null when the discovery is not an S-100 one, when the file is missing, or when the
    /// product type is none of the four handled.
    /// </summary>
    public ICellDataModel GetModel(IDataSetDiscovery dataSetDiscovery)
    {
        ICellDataModel cell = null;
        S100CellInfo cellInfo = null;
        S100CacheEntry cacheEntry = null;
        if (dataSetDiscovery is S100_DatasetDiscovery s100DataSetDiscovery)
        {
            string filePath = S100_DatabaseManager.GetBaseFilePath(s100DataSetDiscovery);
            if (!CacheEntries.TryGetValue(s100DataSetDiscovery.CellName, out cacheEntry))
            {
                if (File.Exists(filePath))
                {
                    if (s100DataSetDiscovery.ProductTypeString == "S-102")
                    {
                        cellInfo = new S102CellInfo(s100DataSetDiscovery, filePath);
                        S102Decoder S102Decoder = new S102Decoder();
                        cell = S102Decoder.LoadFile(cellInfo.BaseFileName);
                    }
                    else if (s100DataSetDiscovery.ProductTypeString == "S-104")
                    {
                        cellInfo = new S104CellInfo(s100DataSetDiscovery, filePath);
                        S104Decoder S104Decoder = new S104Decoder();
                        cell = S104Decoder.LoadFromFile(cellInfo.BaseFileName);
                    }
                    else if (s100DataSetDiscovery.ProductTypeString == "S-111")
                    {
                        cellInfo = new S111CellInfo(s100DataSetDiscovery, filePath);
                        cell = S111Decoder.LoadFromFile(cellInfo.BaseFileName);
                    }
                    else if (s100DataSetDiscovery.ProductTypeString == "S-101")
                    {
                        // S-101 goes through the virtual GetModel overload, which returns null in
                        // this class, so the entry is created without a model unless a derived
                        // class supplies one.
                        cellInfo = new S101CellInfo(s100DataSetDiscovery, filePath);
                        if (cellInfo is S101CellInfo s101CellInfo)
                        {
                            cell = GetModel(s101CellInfo);
                        }
                    }

                    // An entry is stored even when decoding gave null; later calls then take the
                    // cached branch and return that null instead of decoding again.
                    if (cellInfo is not null)
                    {
                        cacheEntry = EnsureCacheEntry(cellInfo);
                        if (cell is not null)
                        {
                            cacheEntry.S100Cell = cell;
                        }
                    }

                }
            }
            else
            {
                // Reusing an entry here resets its age, so the next Clean keeps it.
                cacheEntry.age = -1;
                cell = cacheEntry.S100Cell;
            }
        }

        return cell;
    }

    public ICellStaticData GetStaticData(Quamero.Data.IHO.Model.IDataSetDiscovery aDataSetDiscovery)
    {
        return null;
    }

    public virtual S101ENCDataModel GetModel(S101CellInfo cell, bool tryLoadFromSENC = true)
    {
        return null;
    }
}
