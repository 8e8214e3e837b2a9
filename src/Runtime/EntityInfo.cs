namespace XafModelExtractor.Core.Runtime;

/// <summary>
/// Persistent entity discovered from XafTypesInfo at runtime.
/// </summary>
public sealed class EntityInfo
{
    /// <summary>The unique identifier for this type (typically same as TypeName).</summary>
    public required string Id { get; init; }
    
    /// <summary>The fully qualified type name (e.g., "MyApp.Module.BusinessObjects.DepartmentBudget").</summary>
    public required string FullTypeName { get; init; }
    
    /// <summary>The simple class name (e.g., "DepartmentBudget").</summary>
    public required string TypeName { get; init; }

    /// <summary>Caption from ModelDefault or custom attribute.</summary>
    public string Caption { get; init; }
    
    /// <summary>Whether this type is visible in the model.</summary>
    public bool IsVisible { get; init; } = true;
    
    /// <summary>Whether creating new instances is allowed.</summary>
    public bool IsCreatableItem { get; init; } = true;
    
    /// <summary>Image name for icons.</summary>
    public string ImageName { get; init; }
    
    /// <summary>The key property name (the object identity "handle").</summary>
    public string KeyProperty { get; init; }
    
    /// <summary>The default property for display.</summary>
    public string DefaultProperty { get; init; }
    
    /// <summary>Whether this type is persistent.</summary>
    public bool IsPersistent { get; init; }
    
    /// <summary>Whether this type is aggregated within another.</summary>
    public bool IsAggregated { get; init; }
    
    /// <summary>Base type name if inherited.</summary>
    public string BaseClass { get; init; }
    
    /// <summary>All members (properties) of this entity.</summary>
    public List<EntityMemberInfo> Members { get; init; } = new();
}

/// <summary>
/// A member (property) of a persistent entity.
/// </summary>
public sealed class EntityMemberInfo
{
    /// <summary>Property name.</summary>
    public required string Name { get; init; }
    
    /// <summary>Caption for display.</summary>
    public string Caption { get; init; }
    
    /// <summary>The .NET type name (e.g., "System.String", "Int32").</summary>
    public required string TypeName { get; init; }
    
    /// <summary>Whether this is a key member.</summary>
    public bool IsKey { get; init; }
    
    /// <summary>Kind of member (value, association, aggregation).</summary>
    public required MemberTypeKind TypeKind { get; init; }
    
    /// <summary>For collections, the element type name.</summary>
    public string ElementType { get; init; }
    
    /// <summary>Whether the member is visible.</summary>
    public bool IsVisible { get; init; } = true;
    
    /// <summary>Whether the member is editable.</summary>
    public bool IsReadOnly { get; init; }
    
    /// <summary>Whether null is allowed.</summary>
    public bool AllowNull { get; init; } = true;
    
    /// <summary>Property editor type alias.</summary>
    public string PropertyEditorType { get; init; }
    
    /// <summary>Display format string.</summary>
    public string DisplayFormat { get; init; }
    
    /// <summary>Edit mask for input validation.</summary>
    public string EditMask { get; init; }
    
    /// <summary>Index for ordering.</summary>
    public int? Index { get; init; }
    
    /// <summary>Display width in pixels.</summary>
    public int? Size { get; init; }
    
    /// <summary>Maximum length for strings.</summary>
    public int? MaxLength { get; init; }
}
