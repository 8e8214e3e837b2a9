using XafModelExtractor.Core.Schema;
using XafModelExtractor.Core.Runtime;

namespace XafModelExtractor.Core.Extraction;

/// <summary>
/// The complete extracted model data containing both schema and runtime information.
/// </summary>
public sealed class ExtractedModelData
{
    /// <summary>Project metadata.</summary>
    public required ProjectInfo ProjectInfo { get; init; }

    /// <summary>Static type schema extracted via reflection.</summary>
    public required XafModelSchema Schema { get; init; }

    /// <summary>Runtime model data extracted from running application.</summary>
    public required ExtractedModel Runtime { get; init; }

    /// <summary>XAFML example documents from XAF source code.</summary>
    public Dictionary<string, string> XafmlExamples { get; init; } = new();
}

/// <summary>
/// Metadata about the XAF project.
/// </summary>
public sealed class ProjectInfo
{
    /// <summary>Project name.</summary>
    public required string Name { get; init; }

    /// <summary>UI platform (Blazor, WinForms, etc.).</summary>
    public required string Platform { get; init; }

    /// <summary>XAF version (e.g., "25.2.3").</summary>
    public required string XafVersion { get; init; }

    /// <summary>Date/time when extraction was performed.</summary>
    public DateTimeOffset ExtractedAt { get; init; } = DateTimeOffset.UtcNow;

    /// <summary>List of XAF modules in the project.</summary>
    public List<string> Modules { get; init; } = new();
}
