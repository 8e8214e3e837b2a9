namespace XafModelExtractor.Core.Schema;

/// <summary>
/// Metadata about a model node type (interface extending IModelNode).
/// </summary>
public sealed class NodeTypeInfo
{
    /// <summary>Interface name without "IModel" prefix (e.g., "BusinessObject").</summary>
    public required string Name { get; init; }
    
    /// <summary>The XML element name for this node in XAFML.</summary>
    public required string XmlName { get; init; }
    
    /// <summary>Full interface type name (e.g., "IModelBusinessObject").</summary>
    public required string InterfaceName { get; init; }
    
    /// <summary>Fully qualified interface type name.</summary>
    public required string InterfaceFullName { get; init; }
    
    /// <summary>The key property for merge operations.</summary>
    public string KeyProperty { get; init; } = default!;
    
    /// <summary>Description from XML documentation.</summary>
    public string Description { get; init; } = default!;
    
    /// <summary>Whether this node type represents a list (e.g., ColumnsCollectionNode).</summary>
    public bool IsListNode { get; init; }
    
    /// <summary>Item type for list nodes (property name, e.g., "Columns").</summary>
    public string ListItemType { get; init; } = default!;
    
    /// <summary>Whether this is from DevExpress.ExpressApp.Blazor (vs core XAF).</summary>
    public bool IsBlazorExtension { get; init; }
    
    /// <summary>Design-time hints for code generation and calculators.</summary>
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<string, string> DesignTimeHints { get; init; }
    
    /// <summary>Default values from IModelDefaults&lt;T&gt; implementations.</summary>
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public Dictionary<string, string> ModelDefaults { get; init; }
    
    /// <summary>Base interfaces (inheritance chain) as SHORT names (e.g., "IModelApplication").</summary>
    public List<string> BaseInterfaces { get; init; } = new();
    
    /// <summary>Properties defined on this interface.</summary>
    public List<PropertyMetadata> Properties { get; init; } = new();
    
    /// <summary>Valid child nodes (from CreateRootCollectionNode/CreateChildNode).</summary>
    public List<ChildNodeInfo> ValidChildren { get; init; } = new();
    
    /// <summary>For IWithInterfaces nodes, common parent types that contain these nodes.
    /// Used to generate complete XAFML paths (e.g., "Application/TypesInfo/PersistentTypes").</summary>
    public List<string> CommonParents { get; init; } = new();
}
