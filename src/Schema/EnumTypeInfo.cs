namespace XafModelExtractor.Core.Schema;

/// <summary>
/// Metadata about an enum type used in XAFML.
/// </summary>
public sealed class EnumTypeInfo
{
    /// <summary>Full name of the enum type.</summary>
    public required string FullName { get; init; }
    
    /// <summary>Simple name of the enum.</summary>
    public required string Name { get; init; }
    
    /// <summary>Namespace containing the enum.</summary>
    public required string Namespace { get; init; }
    
    /// <summary>Possible values in this enum.</summary>
    public required List<EnumValueInfo> Values { get; init; }
    
    /// <summary>Whether this enum is marked [Flags].</summary>
    public bool IsFlags { get; init; }
    
    /// <summary>Description from [Description] attribute or XML comments.</summary>
    public string Description { get; init; } = default!;
}

/// <summary>
/// A single value within an enum.
/// </summary>
public sealed class EnumValueInfo
{
    /// <summary>Name of the enum member.</summary>
    public required string Name { get; init; }
    
    /// <summary>Numeric value.</summary>
    public required long NumericValue { get; init; }
    
    /// <summary>Description from [Description] attribute.</summary>
    public string Description { get; init; } = default!;
}
