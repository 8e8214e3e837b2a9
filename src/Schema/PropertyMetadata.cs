using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Schema;

/// <summary>
/// Metadata about a property on a model node interface.
/// </summary>
public sealed record PropertyMetadata
{
    /// <summary>C# property name.</summary>
    public required string Name { get; init; }
    
    /// <summary>XML attribute name (for Xml serializer, camelCase).</summary>
    public string XmlName { get; init; } = default!;
    
    /// <summary>Type classification.</summary>
    public required PropertyTypeKind TypeKind { get; init; }
    
    /// <summary>Simple type name.</summary>
    public required string TypeName { get; init; }
    
    /// <summary>Enum type name if TypeKind is Enum.</summary>
    public string EnumTypeName { get; init; } = default!;
    
    /// <summary>Enum values if TypeKind is Enum.</summary>
    public List<string> EnumValues { get; init; } = default!;
    
    /// <summary>For ReferenceTo, the target type.</summary>
    public string ReferenceTarget { get; init; } = default!;
    
    /// <summary>Default value if specified.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public object DefaultValue { get; init; }
    
    /// <summary>Whether this property is required.</summary>
    public bool IsRequired { get; init; }
    
    /// <summary>Whether this is a read-only computed property.</summary>
    public bool IsReadOnly { get; init; }
    
    /// <summary>Whether property is localizable.</summary>
    public bool IsLocalizable { get; init; }
    
    /// <summary>Whether this is a Blazor-specific property.</summary>
    public bool IsBlazorExtension { get; init; }
    
    /// <summary>Description from XML docs.</summary>
    public string Description { get; init; } = default!;
    
    /// <summary>Category for grouping in UI.</summary>
    public string Category { get; init; } = default!;
    
    /// <summary>Whether this property is intended for direct user editing in Model Editor.</summary>
    public bool IsBrowsable { get; init; } = true;
}
