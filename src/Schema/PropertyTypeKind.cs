using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Schema;

/// <summary>
/// Categorizes the kind of type a property holds in XAF's model
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum PropertyTypeKind
{
    /// <summary>
    /// Simple string value (e.g., Caption, Name)
    /// </summary>
    String,

    /// <summary>
    /// Integer numeric value (e.g., VisibleIndex, RowHeight)
    /// </summary>
    Integer,

    /// <summary>
    /// Decimal/floating point value (e.g., Width, Height)
    /// </summary>
    Decimal,

    /// <summary>
    /// Boolean value (e.g., Visible, AllowEdit)
    /// </summary>
    Boolean,

    /// <summary>
    /// Enumeration type (e.g., Alignment, EditMask)
    /// </summary>
    Enum,

    /// <summary>
    /// Reference to a model node (e.g., ModelClass reference)
    /// </summary>
    Reference,

    /// <summary>
    /// System.Type value (often used for .NET type references)
    /// </summary>
    Type,

    /// <summary>
    /// Color value (specific to certain extensions)
    /// </summary>
    Color,

    /// <summary>
    /// Font configuration
    /// </summary>
    Font,

    /// <summary>
    /// Image name for icons (assets base directory may depend on platform and XAF version)
    /// </summary>
    ImageName,

    /// <summary>
    /// Criteria expression (filter criteria)
    /// </summary>
    Criteria,

    /// <summary>
    /// Complex structured value that doesn't fit other categories
    /// </summary>
    Complex
}
