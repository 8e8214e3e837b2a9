using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Runtime;

/// <summary>
/// Type of view in XAF
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ViewType
{
    /// <summary>
    /// List view (IModelListView)
    /// </summary>
    ListView,

    /// <summary>
    /// Detail view (IModelDetailView)
    /// </summary>
    DetailView,

    /// <summary>
    /// Dashboard view (IModelDashboardView)
    /// </summary>
    DashboardView,

    /// <summary>
    /// List view used as lookup (IModelListView with IsLookup=true)
    /// </summary>
    LookupListView,

    /// <summary>
    /// Detail view used as lookup
    /// </summary>
    LookupDetailView
}
