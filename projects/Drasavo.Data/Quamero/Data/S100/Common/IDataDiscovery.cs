using System;
using System.IO;

namespace Quamero.Data.S100.Common
{
    /// <summary>
    /// Creates catalogue items. When it is null, the segment cannot read datasets.
    /// </summary>
    public interface IDataItemFactory
    {
        S100_DatasetDiscovery CreateDSD();

        // use this method after factory pattern
        // implementation that require a post creation activity of dataset
        void PostCreate(IDBItem dbItem);

        S100_SupportFile CreateSupportFile();
    }

    /// <summary>
    /// Receives a progress percentage together with a message.
    /// </summary>
    public interface IProgressFeedback
    {
        void Progress(int percentageComplete, string message);
    }
}

namespace Quamero.Data.S100
{
    /// <summary>
    /// An item that serialises itself to and from the binary database. Read must consume exactly
    /// what Write produced.
    /// </summary>
    public interface IDBItem
    {
        void Write(BinaryWriter w);
        void Read(BinaryReader r);
        Action OnUpdate { get;  set; }
        void DoUpdate();
    }

    /// <summary>
    /// Implemented by items that need a further step once reading is complete.
    /// </summary>
    public interface IDBItemPostRead
    {
        void PostRead();
    }
}
