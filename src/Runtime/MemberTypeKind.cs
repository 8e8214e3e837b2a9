using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Runtime;

/// <summary>
/// Type of member in a business class
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum MemberTypeKind
{
    /// <summary>
    /// Primitive value type (string, int, decimal, bool, DateTime, etc.)
    /// </summary>
    Value,

    /// <summary>
    /// Reference to another persistent class
    /// </summary>
    Reference,

    /// <summary>
    /// Collection of references
    /// </summary>
    Collection,

    /// <summary>
    /// Calculated/computed property
    /// </summary>
    Calculated,

    /// <summary>
    /// Enum type
    /// </summary>
    Enum,

    /// <summary>
    /// Complex object (not a persistent class reference)
    /// </summary>
    Complex
}
