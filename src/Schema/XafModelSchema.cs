using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Schema;

/// <summary>
/// Complete schema representing all model node types extracted via reflection.
/// </summary>
public sealed class XafModelSchema
{
    /// <summary>Schema version for forward compatibility.</summary>
    public string SchemaVersion { get; init; } = "1.0";
    
    /// <summary>Date/time when schema was extracted.</summary>
    public DateTimeOffset ExtractedAt { get; init; } = DateTimeOffset.UtcNow;
    
    /// <summary>Source XAF version (e.g., "25.2.3").</summary>
    public required string XafVersion { get; init; }
    
    /// <summary>Blazor or WinForms.</summary>
    public required string Platform { get; init; }
    
    /// <summary>All discovered node types indexed by name.</summary>
    public Dictionary<string, NodeTypeInfo> NodeTypes { get; init; } = new();
    
    /// <summary>All enum types referenced.</summary>
    public Dictionary<string, EnumTypeInfo> EnumTypes { get; init; } = new();
    
    /// <summary>The root node type for XAFML documents.</summary>
    public string RootNodeType { get; init; } = "Application";
    
    /// <summary>Quick reference lists for common node types (for fast agent lookup).</summary>
    public ModelNodeQuickReference QuickReference { get; init; } = new();
    
    /// <summary>Look up a node type by name (supports short name, interface name, or full interface name).</summary>
    public NodeTypeInfo GetNodeType(string nameOrInterface) =>
        NodeTypes.TryGetValue(nameOrInterface, out var node) ? node :
        NodeTypes.Values.FirstOrDefault(n => 
            n.InterfaceName.Equals(nameOrInterface, StringComparison.OrdinalIgnoreCase) ||
            n.InterfaceFullName.Equals(nameOrInterface, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// Quick reference organized by concern for agents to quickly navigate.
/// </summary>
public sealed class ModelNodeQuickReference
{
    /// <summary>
    /// These lists have no initializer, so each stays null unless set at construction, unlike the
    /// collections on XafModelSchema that default to empty.
    /// </summary>
    public List<string> BusinessObjects { get; init; }
    /// <summary>
    /// Null when unset; check before enumerating.
    /// </summary>
    public List<string> Views { get; init; }
    /// <summary>
    /// Null when unset; check before enumerating.
    /// </summary>
    public List<string> ViewItems { get; init; }
    /// <summary>
    /// Null when unset; check before enumerating.
    /// </summary>
    public List<string> Navigation { get; init; }
    /// <summary>
    /// Null when unset; check before enumerating.
    /// </summary>
    public List<string> Actions { get; init; }
    /// <summary>
    /// Null when unset; check before enumerating.
    /// </summary>
    public List<string> BlazorSpecific { get; init; }
}
