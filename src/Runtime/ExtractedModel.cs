using System.Text.Json.Serialization;

namespace XafModelExtractor.Core.Runtime;

/// <summary>
/// Complete extracted XAF application model from runtime.
/// </summary>
public sealed class ExtractedModel
{
    /// <summary>All persistent entities discovered from type system.</summary>
    public List<EntityInfo> Entities { get; init; } = new();
    
    /// <summary>Business views from XafTypesInfo (ListView and DetailView derived from entities).</summary>
    public List<ViewInfo> Views { get; init; } = new();
    
    /// <summary>Navigation structure from ApplicationNavigation.</summary>
    public NavigationInfo Navigation { get; set; } = new();
    
    /// <summary>Available property editors registered in the framework.</summary>
    public List<PropertyEditorInfo> PropertyEditors { get; init; } = new();
    
    /// <summary>Available list editors registered in the framework.</summary>
    public List<ListEditorInfo> ListEditors { get; init; } = new();
    
    /// <summary>Actions registered for the application.</summary>
    public List<ActionInfo> Actions { get; init; } = new();

    /// <summary>Image sources registered in ImageLoader at runtime.</summary>
    public List<ImageSourceInfo> Images { get; init; } = new();
    
    /// <summary>Get entity by type name.</summary>
    public EntityInfo GetEntity(string id) =>
        Entities.FirstOrDefault(e => e.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
    
    /// <summary>Get view by ID.</summary>
    public ViewInfo GetView(string id) =>
        Views.FirstOrDefault(v => v.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
    
    /// <summary>Get all views for an entity.</summary>
    public IEnumerable<ViewInfo> GetViewsForEntity(string entityId) =>
        Views.Where(v => v.EntityId?.Equals(entityId, StringComparison.OrdinalIgnoreCase) == true);
    
    /// <summary>Get all list views.</summary>
    public IEnumerable<ListViewInfo> GetListViews() =>
        Views.OfType<ListViewInfo>();
    
    /// <summary>Get all detail views.</summary>
    public IEnumerable<DetailViewInfo> GetDetailViews() =>
        Views.OfType<DetailViewInfo>();
}

/// <summary>
/// An image source registered in XAF's ImageLoader, with its category and collection.
/// </summary>
public sealed class ImageSourceInfo
{
    /// <summary>Image name (e.g., "Action_Save", "BO_Employee").</summary>
    public required string Name { get; init; }

    /// <summary>Source type: Embedded, Xaf, or Instance.</summary>
    public ImageType ImageType { get; init; }

    /// <summary>Image library category (e.g., "Actions", "BusinessObjects").</summary>
    public string Category { get; init; }

    /// <summary>Instance image collection for grouping in design-time image picker.</summary>
    public string Collection { get; init; }

    /// <summary>Source path: resource URI for Embedded, assembly name for Xaf.</summary>
    public string Source { get; init; }
}

/// <summary>
/// Navigation structure of the application.
/// </summary>
public sealed class NavigationInfo
{
    /// <summary>Navigation groups.</summary>
    public List<NavigationGroupInfo> Groups { get; init; } = new();
    
    /// <summary>Default item ID.</summary>
    public string DefaultItemId { get; init; }
    
    /// <summary>Default child items display style.</summary>
    public string DefaultChildItemsDisplayStyle { get; init; }
    
    /// <summary>Whether navigation is auto-generated from views.</summary>
    public bool IsGenerated { get; init; }
}

/// <summary>
/// A group in the navigation.
/// </summary>
public sealed class NavigationGroupInfo
{
    /// <summary>Unique identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
    
    /// <summary>Whether this group is visible.</summary>
    public bool IsVisible { get; init; } = true;
    
    /// <summary>Image name.</summary>
    public string ImageName { get; init; }
    
    /// <summary>Index for ordering.</summary>
    public int? Index { get; init; }
    
    /// <summary>Items in this group.</summary>
    public List<NavigationItemInfo> Items { get; init; } = new();
}

/// <summary>
/// An item in the navigation.
/// </summary>
public sealed class NavigationItemInfo
{
    /// <summary>Unique identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
    
    /// <summary>Whether this item is visible.</summary>
    public bool IsVisible { get; init; } = true;
    
    /// <summary>ID of the view to navigate to.</summary>
    public string ViewId { get; init; }
    
    /// <summary>Object key to navigate to.</summary>
    public string ObjectKey { get; init; }
    
    /// <summary>Image name.</summary>
    public string ImageName { get; init; }
    
    /// <summary>Index for ordering.</summary>
    public int? Index { get; init; }
    
    /// <summary>Child items.</summary>
    public List<NavigationItemInfo> Items { get; init; } = new();
}

/// <summary>
/// A property editor registered in the framework.
/// </summary>
public sealed class PropertyEditorInfo
{
    /// <summary>Editor alias (e.g., "BlazorDateTimeEditor").</summary>
    public required string Alias { get; init; }
    
    /// <summary>Type this editor is registered for.</summary>
    public required string ForType { get; init; }
    
    /// <summary>Editor class name.</summary>
    public required string EditorType { get; init; }
    
    /// <summary>Whether this is the default editor for its type.</summary>
    public bool IsDefault { get; init; }
    
    /// <summary>Description.</summary>
    public string Description { get; init; }
    
    /// <summary>Platform (Win, Blazor, etc.).</summary>
    public string Platform { get; init; }
}

/// <summary>
/// A list editor registered in the framework.
/// </summary>
public sealed class ListEditorInfo
{
    /// <summary>Editor alias (e.g., "DxGrid").</summary>
    public required string Alias { get; init; }
    
    /// <summary>Editor class name.</summary>
    public required string EditorType { get; init; }
    
    /// <summary>Whether this is the default list editor.</summary>
    public bool IsDefault { get; init; }
    
    /// <summary>Description.</summary>
    public string Description { get; init; }
    
    /// <summary>Supported features.</summary>
    public List<string> SupportedFeatures { get; init; } = new();
    
    /// <summary>Platform (Win, Blazor, etc.).</summary>
    public string Platform { get; init; }
}

/// <summary>
/// An action registered in the application.
/// </summary>
public sealed class ActionInfo
{
    /// <summary>Action ID.</summary>
    public required string Id { get; init; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
    
    /// <summary>Target object type (e.g., System.Object, Employee).</summary>
    public string TargetObjectType { get; init; }
    
    /// <summary>Target view type or ID.</summary>
    public string TargetViewType { get; init; }
    
    /// <summary>Specific target view ID.</summary>
    public string TargetViewId { get; init; }
    
    /// <summary>Whether this is a system action.</summary>
    public bool IsSystem { get; init; }
    
    /// <summary>Image name.</summary>
    public string ImageName { get; init; }
    
    /// <summary>Keyboard shortcut.</summary>
    public string Shortcut { get; init; }
    
    /// <summary>Category (View, Edit, Export, etc.).</summary>
    public string Category { get; init; }
    
    /// <summary>Container ID (toolbar, menu, etc.).</summary>
    public string ContainerId { get; init; }
    
    /// <summary>Selection dependency type.</summary>
    public string SelectionDependencyType { get; init; }
}

/// <summary>
/// A view (ListView or DetailView) derived from type system.
/// </summary>
[JsonDerivedType(typeof(ListViewInfo))]
[JsonDerivedType(typeof(DetailViewInfo))]
[JsonDerivedType(typeof(DashboardViewInfo))]
public abstract class ViewInfo
{
    /// <summary>Unique view identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>The entity (persistent type) this view displays.</summary>
    public string EntityId { get; init; }
    
    /// <summary>Type of view (ListView or DetailView).</summary>
    public abstract ViewType Type { get; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
    
    /// <summary>Image name.</summary>
    public string ImageName { get; init; }
    
    /// <summary>Whether this is the default view for its entity.</summary>
    public bool IsDefault { get; init; }
    
    /// <summary>Whether editing is allowed.</summary>
    public bool AllowEdit { get; init; } = true;
    
    /// <summary>Whether creating new instances is allowed.</summary>
    public bool AllowNew { get; init; } = true;
    
    /// <summary>Whether deleting is allowed.</summary>
    public bool AllowDelete { get; init; } = true;
}

/// <summary>
/// A ListView showing a collection of entities.
/// </summary>
public sealed class ListViewInfo : ViewInfo
{
    /// <inheritdoc />
    public override ViewType Type => ViewType.ListView;
    
    /// <summary>Columns displayed in the list.</summary>
    public List<ColumnInfo> Columns { get; init; } = new();
    
    /// <summary>Whether the footer is visible.</summary>
    public bool? IsFooterVisible { get; init; }
    
    /// <summary>Whether the auto-filter row is visible.</summary>
    public bool? IsAutoFilterRowVisible { get; init; }
    
    /// <summary>Filter criteria.</summary>
    public string Criteria { get; init; }
    
    /// <summary>Editor type (e.g., "DxGridListEditor").</summary>
    public string EditorType { get; init; }
    
    /// <summary>Master-detail mode.</summary>
    public string MasterDetailMode { get; init; }
    
    /// <summary>Detail view ID for master-detail.</summary>
    public string DetailViewId { get; init; }
    
    /// <summary>Page size.</summary>
    public int? PageSize { get; init; }
    
    /// <summary>Inline edit mode (Adaptive, InplaceOnly, DialogOnly, PopupOnly).</summary>
    public string InlineEditMode { get; init; }
    
    /// <summary>Whether virtual scrolling is enabled (Blazor-specific).</summary>
    public bool? VirtualScrollingEnabled { get; init; }
}

/// <summary>
/// A DetailView showing a single entity.
/// </summary>
public sealed class DetailViewInfo : ViewInfo
{
    /// <inheritdoc />
    public override ViewType Type => ViewType.DetailView;
    
    /// <summary>Layout structure.</summary>
    public LayoutGroupInfo Layout { get; init; }
    
    /// <summary>All view items (properties, groups, etc.).</summary>
    public List<ViewItemInfo> Items { get; init; } = new();
    
    /// <summary>Default focused item.</summary>
    public string DefaultFocusedItem { get; init; }
}

/// <summary>
/// A DashboardView showing composite content.
/// </summary>
public sealed class DashboardViewInfo : ViewInfo
{
    /// <inheritdoc />
    public override ViewType Type => ViewType.DashboardView;
    
    /// <summary>Dashboard items.</summary>
    public List<DashboardItemInfo> Items { get; init; } = new();
}

/// <summary>
/// A column in a ListView.
/// </summary>
public sealed class ColumnInfo
{
    /// <summary>Column identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>The property name this column displays.</summary>
    public required string PropertyName { get; init; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
    
    /// <summary>Index for ordering.</summary>
    public int? Index { get; init; }
    
    /// <summary>Display width in pixels.</summary>
    public int? Width { get; init; }
    
    /// <summary>Sort index for multi-column sort.</summary>
    public int? SortIndex { get; init; }
    
    /// <summary>Sort order (Ascending, Descending).</summary>
    public string SortOrder { get; init; }
    
    /// <summary>Group index for grouping.</summary>
    public int? GroupIndex { get; init; }
    
    /// <summary>Whether editing is allowed in this column.</summary>
    public bool? AllowEdit { get; init; }
    
    /// <summary>Property editor type.</summary>
    public string PropertyEditorType { get; init; }
    
    /// <summary>Display format string.</summary>
    public string DisplayFormat { get; init; }
}

/// <summary>
/// An item in a DetailView layout.
/// </summary>
public sealed class ViewItemInfo
{
    /// <summary>View item identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>Type of item (PropertyEditor, FilterEditor, etc.).</summary>
    public required string ItemType { get; init; }
    
    /// <summary>The property name this item displays/edits.</summary>
    public string PropertyName { get; init; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
    
    /// <summary>Index for ordering.</summary>
    public int? Index { get; init; }
    
    /// <summary>Property editor type.</summary>
    public string PropertyEditorType { get; init; }
    
    /// <summary>Whether the item is visible.</summary>
    public bool? IsVisible { get; init; }
}

/// <summary>
/// A layout group in a DetailView.
/// </summary>
public sealed class LayoutGroupInfo
{
    /// <summary>Group identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>Caption for the group header.</summary>
    public string Caption { get; init; }
    
    /// <summary>Layout direction (Horizontal or Vertical).</summary>
    public string Direction { get; init; }
    
    /// <summary>Items in this group.</summary>
    public List<LayoutItemInfo> Items { get; init; } = new();
    
    /// <summary>Nested groups.</summary>
    public List<LayoutGroupInfo> Groups { get; init; } = new();
}

/// <summary>
/// An item within a layout group.
/// </summary>
public sealed class LayoutItemInfo
{
    /// <summary>Layout item identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>Reference to the view item ID.</summary>
    public string ViewItemId { get; init; }
    
    /// <summary>Index for ordering.</summary>
    public int? Index { get; init; }
    
    /// <summary>Relative size within the group.</summary>
    public double? RelativeSize { get; init; }
}

/// <summary>
/// An item in a DashboardView.
/// </summary>
public sealed class DashboardItemInfo
{
    /// <summary>Dashboard item identifier.</summary>
    public required string Id { get; init; }
    
    /// <summary>Reference to the view ID.</summary>
    public string ViewId { get; init; }
    
    /// <summary>Display caption.</summary>
    public string Caption { get; init; }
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
