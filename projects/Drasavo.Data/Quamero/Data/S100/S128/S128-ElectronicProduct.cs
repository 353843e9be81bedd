/*
 * Binary serialization for S-128 electronic product records. Each class's Read consumes fields in
 * exactly the order its Write emits them. The product nests its classification, format and
 * specification records inside its own, so any change to one side must be mirrored on the other.
 * Dates travel as invariant-culture strings. The two attribute classes reject update callbacks,
 * while the product keeps a settable one.
 */
using System;
using System.Globalization;
using System.IO;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100.S128;

/// <summary>
/// Type of product format attribute for S-128.
/// </summary>
public class TypeOfProductFormat : IDBItem
{
    public int Code { get; set;}
    public string Description { get; set;} = string.Empty;

    public Action OnUpdate { get => throw new NotSupportedException(); set => throw new NotSupportedException();}

    public void DoUpdate()
    {
        throw new NotSupportedException();
    }

    public void Read(BinaryReader r)
    {
        // An Int32 code followed by a length-prefixed string, in the same order as Write.
        Code = r.ReadInt32();
        Description = r.ReadString();
    }

    public void Write(BinaryWriter w)
    {
        w.Write(Code);
        w.Write(Description);
    }
}

/// <summary>
/// Product specification attribute for S-128.
/// </summary>
public class ProductSpecification : IDBItem
{
    public string ProductIdentifier { get; set;} = string.Empty;
    public string Version { get; set;} = string.Empty;
    public DateTime EditionDate { get; set;}

    public Action OnUpdate { get => throw new NotSupportedException(); set => throw new NotSupportedException();}

    public void DoUpdate()
    {
        throw new NotSupportedException();
    }

    public void Read(BinaryReader r)
    {
        ProductIdentifier = r.ReadString();
        Version = r.ReadString();
        // Parsed with the invariant culture to match Write. The invariant general format keeps
        // whole seconds only, so fractional seconds and DateTimeKind are lost on a round trip.
        EditionDate = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture);
    }

    public void Write(BinaryWriter w)
    {
        w.Write(ProductIdentifier);
        w.Write(Version);
        w.Write(EditionDate.ToString(CultureInfo.InvariantCulture));
    }
}


/// <summary>
/// S-128 Electronic Product feature.
/// </summary>
public class S128_ElectronicProduct : IGMLItem, ICellFeature, IDBItem, IS100Product
{
    /// <summary>
    /// Public field rather than property, serialized as one boolean after the issue date.
    /// </summary>
    public bool NotForNavigation;
    public string GMLID { get; set; }
    public int EditionNumber { get; set; }
    public string DatasetName { get; set; }
    public DateTime IssueDate { get; set; }
    public IGM_Object Geometry { get; set; }

    public Action OnUpdate { get; set; }
    public void DoUpdate()
    {
        // Does nothing when no callback is set.
        OnUpdate?.Invoke();
    }

    /// <summary>
    /// Created up front so that Read can fill the nested objects in place.
    /// </summary>
    public CatalogeClassification CatalogeClassification { get; set; } = new CatalogeClassification();

    public TypeOfProductFormat TypeOfProductFormat { get; set; } = new TypeOfProductFormat();

    public ProductSpecification ProductSpecification { get; set; } = new ProductSpecification();

    public void Read(BinaryReader r)
    {
        // Field order must stay identical to Write.
        CatalogeClassification.Read(r);
        DatasetName = r.ReadString();
        EditionNumber = r.ReadInt32();
        IssueDate = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture);
        NotForNavigation = r.ReadBoolean();
        TypeOfProductFormat.Read(r);
        ProductSpecification.Read(r);
        Geometry = GM_Object.ReadObject(r);
    }

    public void Write(BinaryWriter w)
    {
        CatalogeClassification.Write(w);
        w.Write(DatasetName);
        w.Write(EditionNumber);
        w.Write(IssueDate.ToString(CultureInfo.InvariantCulture));
        w.Write(NotForNavigation);
        TypeOfProductFormat.Write(w);
        ProductSpecification.Write(w);
        // The geometry is written as its runtime type name followed by its own data, and
        // GM_Object.ReadObject in Read must consume both. A null Geometry throws
        // NullReferenceException here.
        w.Write(Geometry.GetType().Name);
        Geometry.Write(w);
    }
}
