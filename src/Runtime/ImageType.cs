namespace XafModelExtractor.Core.Runtime;

/// <summary>
/// Kind of image set used for icons
/// </summary>
public enum ImageType
{
    /// <summary>
    /// SVG images
    /// </summary>
    SvgImages,

    /// <summary>
    /// PNG images
    /// </summary>
    PngImages,

    /// <summary>
    /// Blazor images
    /// </summary>
    BlazorImages,

    /// <summary>
    /// Fluent images
    /// </summary>
    FluentImages
}
