/*
 * Models an S-100 feature catalogue in memory: items carrying code, definition, name, remarks and
 * aliases are specialised into attributes, roles, information and feature types and associations.
 * Binding, multiplicity, listed-value, unit and constraint records link these items by string
 * names. Items implement IDBItem with matching binary Read and Write, and Read must consume fields
 * in exactly the order Write emits them. Only the FC_Item fields and the roles of the two
 * association classes take part in that binary form; the other properties live only in memory.
 */
namespace Quamero.Data.S100;

using System;
using System.Collections.Generic;

public class FC_DefinitionSource : IDBItem
{
    public string ID;
    public string Source;
    public Action OnUpdate { get; set; }

    /// <summary>
    /// Calls OnUpdate if one is set; with none set it does nothing.
    /// </summary>
    public void DoUpdate()
    {
        if (OnUpdate != null) OnUpdate();
    }

    public void Read(System.IO.BinaryReader r)
    {
        ID = r.ReadString();
        Source = r.ReadString();
    }

    /// <summary>
    /// BinaryWriter writes each string with a length prefix and throws on null, so ID and Source
    /// must be set before Write.
    /// </summary>
    public void Write(System.IO.BinaryWriter w)
    {
        w.Write(ID);
        w.Write(Source);
    }
}

public class FC_DefinitionReference : IDBItem
{
    public string SourceIdentifier;
    public string DefinitionSource;

    public void Read(System.IO.BinaryReader r)
    {
        SourceIdentifier = r.ReadString();
        DefinitionSource = r.ReadString();
    }

    public void Write(System.IO.BinaryWriter w)
    {
        w.Write(SourceIdentifier);
        w.Write(DefinitionSource);
    }
    public Action OnUpdate { get; set; }

    public void DoUpdate()
    {
        if (OnUpdate != null) OnUpdate();
    }
}

public class FC_Item : IDBItem
{
    public string Code { get; set; }

    public string Definition { get; set; }

    public string Name { get; set; }

    public string Remarks { get; set; }

    public List<string> Alias => alias;

    public FC_DefinitionReference DefinitionReference { get; set; }

    private List<string> alias = new List<string>();

    public virtual void Read(System.IO.BinaryReader r)
    {
        Code = r.ReadString();
        Definition = r.ReadString();
        Name = r.ReadString();
        // Remarks is optional: an Int32 flag of 0 means it is absent and leaves Remarks as it was,
        // and any other value means a string follows.
        if (r.ReadInt32() != 0)
        {
            this.Remarks = r.ReadString();
        }
        var n = r.ReadInt32();
        // Aliases are appended, not replaced, so reading into an instance that already has aliases
        // keeps the old ones.
        for (var i = 0; i < n; i++)
        {
            Alias.Add(r.ReadString());
        }
    }

    /// <summary>
    /// Layout for Code A, Definition D, Name N, Remarks R and aliases x and y: A, D, N, Int32 1, R,
    /// Int32 2, x, y. Code, Definition and Name must be non-null because BinaryWriter rejects null
    /// strings; Remarks may be null.
    /// </summary>
    public virtual void Write(System.IO.BinaryWriter w)
    {
        w.Write(Code);
        w.Write(Definition);
        w.Write(Name);
        if (Remarks == null)
        {
            w.Write(0);
        }
        else
        {
            w.Write(1);
            w.Write(Remarks);
        }

        w.Write(Alias.Count);
        foreach (var s in Alias)
            w.Write(s);
    }
    public Action OnUpdate { get; set; }

    public void DoUpdate()
    {
        if (OnUpdate != null) OnUpdate();
    }
}

public class FC_NamedType : FC_Item
{
    public bool IsAbstract { get; set; }

    public List<FC_AttributeBinding> AttributeBindings => attributeBindings;

    private List<FC_AttributeBinding> attributeBindings = new List<FC_AttributeBinding>();
}

public class FC_ObjectType : FC_NamedType
{
    public List<FC_InformationBinding> InformationBindings => informationBindings;

    private List<FC_InformationBinding> informationBindings = new List<FC_InformationBinding>();
}

public class FC_Attribute : FC_Item
{
}

public class FC_SimpleAttribute : FC_Attribute
{
    public string ValueType { get; set; }

    public string QuantitySpecification { get; set; }

    public FC_Oum UnitOfMeasure { get; set; }

    public List<FC_Constraint> Constraints => constraints;

    /// <summary>
    /// Listed values are keyed by string; the setter replaces the whole dictionary rather than
    /// merging into it.
    /// </summary>
    public Dictionary<string, FC_ListedValue> ListedValues { get => listedValues; set => listedValues = value; }

    private List<FC_Constraint> constraints = new List<FC_Constraint>();

    private Dictionary<string, FC_ListedValue> listedValues = new Dictionary<string, FC_ListedValue>();
}

public class FC_ComplexAttribute : FC_Attribute
{
    /// <summary>
    /// Unlike the other list properties, SubAttributeBindings has a setter, so the whole list can
    /// be replaced.
    /// </summary>
    public List<FC_SubAttributeBinding> SubAttributeBindings { get; set; } = new List<FC_SubAttributeBinding>();
}

public class FC_FeatureTypeInfo : FC_ObjectType
{
    /// <summary>
    /// This string Alias hides the inherited alias list: through an FC_FeatureTypeInfo reference
    /// Alias is this string, while FC_Item.Read and Write, and any FC_Item reference, use the list.
    /// </summary>
    public string Alias { get; set; }

    public string FeatureUse { get; set; }

    public List<string> PermittedPrimitives => permittedPrimitives;

    public List<FC_FeatureBinding> FeatureBindings => featureBindings;

    private readonly List<string> permittedPrimitives = new List<string>();

    private List<FC_FeatureBinding> featureBindings = new List<FC_FeatureBinding>();
}

public class FC_Role : FC_Item
{
}

public class FC_InformationType : FC_NamedType
{
}

public class FC_InformationAssociation : FC_NamedType
{
    /// <summary>
    /// This overrides the base method, so the roles are read and written also when called through
    /// the base type or IDBItem.
    /// </summary>
    public override void Read(System.IO.BinaryReader r)
    {
        base.Read(r);
        // Roles follow the base fields as an Int32 count and then one string each, and they are
        // appended to any roles already held.
        var c = r.ReadInt32();
        for (var i = 0; i < c; i++)
        {
            Roles.Add(r.ReadString());
        }
    }
    public override void Write(System.IO.BinaryWriter w)
    {
        base.Write(w);
        w.Write(Roles.Count);
        foreach (var s in Roles) {
            w.Write(s);
        }
    }

    public List<string> Roles = new List<string>();
}

public class FC_FeatureAssociation : FC_NamedType
{
    /// <summary>
    /// This overrides the base method as well, so the roles are serialised whatever the static type
    /// of the reference.
    /// </summary>
    public override void Read(System.IO.BinaryReader r)
    {
        base.Read(r);
        var c = r.ReadInt32();
        for (var i = 0; i < c; i++)
        {
            Roles.Add(r.ReadString());
        }
    }
    public override void Write(System.IO.BinaryWriter w)
    {
        base.Write(w);
        w.Write(Roles.Count);
        foreach (var s in Roles)
        {
            w.Write(s);
        }
    }

    public List<string> Roles = new List<string>();
}

public class FC_Multiplicity
{
    public bool IsNil { get; set; }

    public bool IsInfinite { get; set; }

    public int Lower { get; set; }

    public int Upper { get; set; }
}

public class FC_MultiplicityBinding
{
    public FC_Multiplicity Multiplicity { get; set; }
}

public class FC_AttributeBinding : FC_MultiplicityBinding
{
    public bool IsSequential { get; set; }

    public string Attribute { get; set; }

    /// <summary>
    /// Exposes the same list as the public permittedValues field, so a change made through either
    /// one is seen by both.
    /// </summary>
    public List<int> PermittedValues => permittedValues;

    public List<int> permittedValues = new List<int>();
}

public class FC_FeatureBinding : FC_MultiplicityBinding
{
    public string Association { get; set; }

    public string Role { get; set; }

    public string RoleType { get; set; }

    public string FeatureType { get; set; }
}

public class FC_InformationBinding : FC_MultiplicityBinding
{
    public string Association { get; set; }

    public string Role { get; set; }

    public string RoleType { get; set; }

    public string InfomrationType { get; set; }
}

public class FC_SubAttributeBinding : FC_AttributeBinding
{
}

public class FC_ListedValue
{
    public int Code { get; set; }

    public string Definition { get; set; }

    public string Label { get; set; }

    public string Remarks { get; set; }

    public List<string> Alias = new List<string>();

    public FC_DefinitionReference DefinitionReference { get; set; }
}

public class FC_Oum
{
    public string Name;
    public string Definition;
    public string Symbol;
}

public class FC_Range
{
    public string LowerBound;
    public string UpperBound;
    public string Closure;
}

public class FC_Constraint
{
    public FC_Range Range { get; set; }

    public string TextPattern { get; set; }

    public int StringLength { get; set; }

    public int Precision { get; set; }
}
