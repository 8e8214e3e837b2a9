using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Runtime;

/// <summary>
/// The complete extracted runtime model for an application.
/// Represents the "merged" or "effective" version of all model configurations.
/// </summary>
public sealed class ExtractedModel
{
    /// <summary>
    /// Metadata about the extracted model
    /// </summary>
    public ExtractionMetadata Metadata { get; set; } = new();

    /// <summary>
    /// All business classes in the application
    /// </summary>
    public List<ClassModel> Classes { get; set; } = [];

    /// <summary>
    /// All views in the application
    /// </summary>
    public List<ViewModel> Views { get; set; } = [];

    /// <summary>
    /// All actions
    /// </summary>
    public List<ActionModel> Actions { get; set; } = [];

    /// <summary>
    /// Navigation items
    /// </summary>
    public List<NavigationItem> NavigationItems { get; set; } = [];

    /// <summary>
    /// View controllers
    /// </summary>
    public List<ViewControllerModel>? Controllers { get; set; }

    /// <summary>
    /// Index for fast lookups
    /// </summary>
    public ModelIndex? Index { get; set; }
}

/// <summary>
/// Metadata about the model extraction
/// </summary>
public sealed class ExtractionMetadata
{
    /// <summary>
    /// When the extraction occurred
    /// </summary>
    public DateTime ExtractedAt { get; set; }

    /// <summary>
    /// Version of the extractor tool
    /// </summary>
    public string ExtractorVersion { get; set; } = "1.0.0";

    /// <summary>
    /// XAF version
    /// </summary>
    public string XafVersion { get; set; } = "";

    /// <summary>
    /// Source type (Application, Database, Combined)
    /// </summary>
    public string Source { get; set; } = "Application";

    /// <summary>
    /// Application name
    /// </summary>
    public string ApplicationName { get; set; } = "";

    /// <summary>
    /// Target platform (WinForms, Blazor, Web)
    /// </summary>
    public string? Platform { get; set; }

    /// <summary>
    /// Summary of what was extracted
    /// </summary>
    public ExtractionSummary Summary { get; set; } = new();
}

/// <summary>
/// Summary statistics of the extracted model
/// </summary>
public sealed class ExtractionSummary
{
    /// <summary>
    /// Total number of business classes
    /// </summary>
    public int TotalClasses { get; set; }

    /// <summary>
    /// Total number of persistent classes
    /// </summary>
    public int PersistentClasses { get; set; }

    /// <summary>
    /// Total number of non-persistent classes
    /// </summary>
    public int NonPersistentClasses { get; set; }

    /// <summary>
    /// Total number of views
    /// </summary>
    public int TotalViews { get; set; }

    /// <summary>
    /// Number of ListViews
    /// </summary>
    public int ListViews { get; set; }

    /// <summary>
    /// Number of DetailViews
    /// </summary>
    public int DetailViews { get; set; }

    /// <summary>
    /// Number of DashboardViews
    /// </summary>
    public int DashboardViews { get; set; }

    /// <summary>
    /// Total number of actions
    /// </summary>
    public int TotalActions { get; set; }

    /// <summary>
    /// Number of simple actions
    /// </summary>
    public int SimpleActions { get; set; }

    /// <summary>
    /// Number of single choice actions
    /// </summary>
    public int SingleChoiceActions { get; set; }

    /// <summary>
    /// Number of parameterized actions
    /// </summary>
    public int ParameterizedActions { get; set; }

    /// <summary>
    /// Total number of navigation items
    /// </summary>
    public int NavigationItems { get; set; }
}
