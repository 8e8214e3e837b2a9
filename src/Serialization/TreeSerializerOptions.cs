/*
 * Carries serializer settings; the only one is an init-only business namespace string with a
 * preset default.
 */
namespace XafModelExtractor.Core.Serialization;

public sealed class TreeSerializerOptions
{
    public string BusinessNamespace { get; init; } = "Contoso";
}
