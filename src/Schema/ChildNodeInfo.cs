namespace XafModelExtractor.Core.Schema;

/// <summary>
/// Metadata about a valid child node within a model node.
/// </summary>
public sealed class ChildNodeInfo
{
    /// <summary>Name of the child node property.</summary>
    public required string Name { get; init; }
    
    /// <summary>XML element name for this child.</summary>
    public string XmlName { get; init; } = default!;
    
    /// <summary>Type of the child node.</summary>
    public required string NodeType { get; init; }
    
    /// <summary>Whether this is a collection of nodes.</summary>
    public bool IsList { get; init; }
    
    /// <summary>Minimum number of items (for lists).</summary>
    public int MinCount { get; init; }
    
    /// <summary>Maximum number of items (for lists, null = unlimited).</summary>
    public int? MaxCount { get; init; }
    
    /// <summary>Description of the child node.</summary>
    public string Description { get; init; } = default!;
    
    /// <summary>Whether this child is inherited from a base model.</summary>
    public bool IsInherited { get; init; }
    
    /// <summary>Key property for list items (for merge semantics).</summary>
    public string KeyProperty { get; init; } = default!;
}
