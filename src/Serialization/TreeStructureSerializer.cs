/*
 * Turns one ExtractedModelData object into a folder tree of small JSON files with markdown index
 * pages beside them. WriteTreeStructureAsync is the only public entry point. It wipes and
 * recreates the output folder, writes the root index and project file, then calls one private
 * writer per section in a fixed sequence, passing the same cancellation token along. Each section
 * writer creates its own subfolder, builds an _index.md in a StringBuilder that links to per-item
 * files by relative path, and writes those item files through WriteJsonFileAsync using one shared
 * set of serializer options. GetSafeFileName produces both the link targets and the file names,
 * and IsBusinessEntity decides business versus framework placement everywhere, so these helpers
 * keep index links and file paths in step.
 */
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using XafModelExtractor.Core.Extraction;
using XafModelExtractor.Core.Runtime;
using XafModelExtractor.Core.Schema;
using XafModelExtractor.Core.Utils;

namespace XafModelExtractor.Core.Serialization;

/// <summary>
/// Writes extracted model data as a hierarchical folder structure optimized for LLM consumption.
/// Each entity/view/node gets its own small JSON file for easy navigation.
/// </summary>
public sealed class TreeStructureSerializer
{
    /// <summary>
    /// Built once in the constructor and used for every JSON file, so all output shares the same
    /// key casing, indentation and null handling.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions;
    /// <summary>
    /// Supplies BusinessNamespace, which both names the business entity folder and is the first
    /// test in IsBusinessEntity.
    /// </summary>
    private readonly TreeSerializerOptions _options;

    /// <summary>
    /// Falls back to a default TreeSerializerOptions so callers can omit one.
    /// </summary>
    public TreeStructureSerializer() : this(new TreeSerializerOptions()) { }

    public TreeStructureSerializer(TreeSerializerOptions options)
    {
        _options = options;
        // The camel-case policy also applies to the anonymous projections, so Name becomes "name",
        // while names already starting lowercase, such as interface_ and default_, keep their
        // trailing underscore. Null values are dropped, so a null from SimplifyTypeName or the
        // xmlName check leaves that key out entirely. Relaxed escaping leaves characters such as <
        // and > and non-ASCII text readable, and enum-typed members are written as camel-case
        // strings rather than numbers.
        _jsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,  // Pretty for CLAUDE.md readability
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) }
        };
    }

    /// <summary>
    /// Write extracted model data as a hierarchical tree structure.
    /// </summary>
    public async Task WriteTreeStructureAsync(
        ExtractedModelData data,
        string outputDirectory,
        CancellationToken cancellationToken = default)
    {
        // Clean and create output directory
        if (Directory.Exists(outputDirectory))
            Directory.Delete(outputDirectory, recursive: true);
        // The recursive delete just above removes everything already under outputDirectory,
        // including files this class never writes, so the tree holds only this run's output.
        Directory.CreateDirectory(outputDirectory);

        // Write root files
        await WriteRootIndexAsync(data, outputDirectory, cancellationToken);
        // The root index links to this file by the name project.json, and ProjectInfo is
        // serialized whole.
        await WriteProjectInfoAsync(data.ProjectInfo, outputDirectory, cancellationToken);

        // Write each section
        await WriteSchemaTreeAsync(data.Schema, outputDirectory, cancellationToken);
        // The views are passed here as well because each business entity file embeds the views
        // whose EntityId refers to that entity.
        await WriteEntitiesTreeAsync(data.Runtime.Entities, data.Runtime.Views, outputDirectory, cancellationToken);
        // The sections run strictly one after another, and an exception or cancellation in one
        // stops the rest, leaving the earlier sections on disk and the later ones missing.
        await WriteViewsTreeAsync(data.Runtime.Views, outputDirectory, cancellationToken);
        await WriteNavigationAsync(data.Runtime.Navigation, outputDirectory, cancellationToken);
        await WriteEditorsAsync(data.Runtime, outputDirectory, cancellationToken);
        await WriteActionsAsync(data.Runtime.Actions, outputDirectory, cancellationToken);
        await WriteImagesAsync(data.Runtime.Images, outputDirectory, cancellationToken);
        await WriteExamplesAsync(data.XafmlExamples, outputDirectory, cancellationToken);
    }

    #region Root Files

    /// <summary>
    /// Builds the root markdown page from a project header, a fixed table of section links and up
    /// to 20 business entities. The hard-coded section paths must match the folder and file names
    /// the section writers create.
    /// </summary>
    private async Task WriteRootIndexAsync(ExtractedModelData data, string outputDir, CancellationToken ct)
    {
        var sb = new StringBuilder();
        sb.AppendLine("# XAF Model Reference");
        sb.AppendLine();
        sb.AppendLine($"**Project:** {data.ProjectInfo.Name}");
        sb.AppendLine($"**Platform:** {data.ProjectInfo.Platform}");
        sb.AppendLine($"**XAF Version:** {data.ProjectInfo.XafVersion}");
        // ExtractedAt is formatted down to the minute on a 24-hour clock.
        sb.AppendLine($"**Generated:** {data.ProjectInfo.ExtractedAt:yyyy-MM-dd HH:mm}");
        sb.AppendLine();
        sb.AppendLine("## Quick Navigation");
        sb.AppendLine();
        sb.AppendLine("| Section | Description |");
        sb.AppendLine("|---------|-------------|");
        sb.AppendLine("| [project.json](project.json) | Project info and loaded modules |");
        sb.AppendLine("| [schema/](schema/_index.md) | Model node types (ListView, DetailView, Column, etc.) |");
        sb.AppendLine("| [entities/](entities/_index.md) | Business objects and their properties |");
        sb.AppendLine("| [views/](views/_index.md) | ListViews, DetailViews, DashboardViews |");
        sb.AppendLine("| [navigation/](navigation/tree.json) | Navigation menu structure |");
        sb.AppendLine("| [editors/](editors/_index.md) | Property and list editors |");
        sb.AppendLine("| [actions/](actions/_index.md) | Available actions |");
        sb.AppendLine("| [images/](images/_index.md) | Available images for ImageName property |");
        sb.AppendLine("| [examples/](examples/xafml-snippets.md) | Common XAFML patterns |");
        sb.AppendLine();
        sb.AppendLine("## How to Use");
        sb.AppendLine();
        sb.AppendLine("1. Start with the section index (`_index.md`) to find what you need");
        sb.AppendLine("2. Each item has its own small JSON file with full details");
        sb.AppendLine("3. Entity files include related views for quick reference");
        sb.AppendLine();

        // List business entity summary in root
        sb.AppendLine("## Your Business Entities");
        sb.AppendLine();
        // This uses the same IsBusinessEntity filter that WriteEntitiesTreeAsync uses to choose
        // the business folder, so every link here points at a file that gets written. Sorting by
        // short type name keeps the list stable between runs.
        var businessEntities = data.Runtime.Entities
            .Where(e => IsBusinessEntity(e.FullTypeName))
            .OrderBy(e => e.TypeName)
            .ToList();

        // With 25 business entities, the first 20 by name are listed and the check after the loop
        // adds "... and 5 more".
        foreach (var e in businessEntities.Take(20))
        {
            var safeEntityName = GetSafeFileName(e.TypeName);
            // The path repeats the businessDir layout and GetSafeFileName call from
            // WriteEntitiesTreeAsync, and the two must change together.
            sb.AppendLine($"- [{e.TypeName}](entities/{_options.BusinessNamespace}/{safeEntityName}.json) - {e.Caption}");
        }
        if (businessEntities.Count > 20)
            sb.AppendLine($"- ... and {businessEntities.Count - 20} more (see [entities/](entities/_index.md))");

        // Written in full with one call, so cancellation can leave this file unwritten but never
        // half-built in the StringBuilder.
        await File.WriteAllTextAsync(Path.Combine(outputDir, "CLAUDE.md"), sb.ToString(), ct);
    }

    private async Task WriteProjectInfoAsync(ProjectInfo info, string outputDir, CancellationToken ct)
    {
        await WriteJsonFileAsync(Path.Combine(outputDir, "project.json"), info, ct);
    }

    #endregion

    #region Schema Tree

    /// <summary>
    /// Writes schema/_index.md with node type and enum tables, then one projected JSON file per
    /// node type under nodes and one file per enum type under enums.
    /// </summary>
    private async Task WriteSchemaTreeAsync(XafModelSchema schema, string outputDir, CancellationToken ct)
    {
        var schemaDir = Path.Combine(outputDir, "schema");
        var nodesDir = Path.Combine(schemaDir, "nodes");
        var enumsDir = Path.Combine(schemaDir, "enums");

        Directory.CreateDirectory(nodesDir);
        Directory.CreateDirectory(enumsDir);

        // Write schema index
        var sb = new StringBuilder();
        sb.AppendLine("# Model Schema Index");
        sb.AppendLine();
        sb.AppendLine($"XAF Version: {schema.XafVersion} | Platform: {schema.Platform}");
        sb.AppendLine();

        sb.AppendLine("## Node Types");
        sb.AppendLine();
        sb.AppendLine("| Node | XML Element | Description |");
        sb.AppendLine("|------|-------------|-------------|");

        foreach (var node in schema.NodeTypes.Values.OrderBy(n => n.Name))
        {
            // A 75-character description becomes its first 57 characters plus "...", which is 60
            // characters in total.
            var desc = TruncateDescription(node.Description, 60);
            // The link uses the raw node.Name, and the node file written later in this method is
            // named the same way, so link and file agree.
            sb.AppendLine($"| [{node.Name}](nodes/{node.Name}.json) | `<{node.XmlName}>` | {desc} |");
        }

        sb.AppendLine();
        sb.AppendLine("## Enums");
        sb.AppendLine();
        sb.AppendLine("| Enum | Values |");
        sb.AppendLine("|------|--------|");

        foreach (var enumType in schema.EnumTypes.Values.OrderBy(e => e.Name))
        {
            // Only the first five value names are shown, so an enum with seven values appears as
            // "A, B, C, D, E...".
            var values = string.Join(", ", enumType.Values.Take(5).Select(v => v.Name));
            if (enumType.Values.Count > 5) values += "...";
            sb.AppendLine($"| [{enumType.Name}](enums/{enumType.Name}.json) | {values} |");
        }

        await File.WriteAllTextAsync(Path.Combine(schemaDir, "_index.md"), sb.ToString(), ct);

        // Write each node type
        foreach (var node in schema.NodeTypes.Values)
        {
            // This projection reshapes each node for output. The trailing underscores make
            // interface_ and default_ legal C# identifiers, and the underscore carries into the
            // JSON key. xmlName is set to null when it equals the property name, so under the
            // ignore-null option it appears only when the two differ.
            var nodeData = new
            {
                name = node.Name,
                xmlElement = node.XmlName,
                interface_ = node.InterfaceName,
                keyProperty = node.KeyProperty,
                description = node.Description,
                isListNode = node.IsListNode,
                listItemType = node.ListItemType,
                properties = node.Properties.Select(p => new
                {
                    name = p.Name,
                    xmlName = p.XmlName != p.Name ? p.XmlName : null,
                    type = p.TypeKind.ToString(),
                    typeName = SimplifyTypeName(p.TypeName),
                    enumValues = p.EnumValues,
                    reference = p.ReferenceTarget,
                    default_ = p.DefaultValue,
                    isRequired = p.IsRequired,
                    isReadOnly = p.IsReadOnly,
                    isLocalizable = p.IsLocalizable,
                    description = p.Description
                }).ToList(),
                validChildren = node.ValidChildren.Select(c => new
                {
                    name = c.Name,
                    nodeType = c.NodeType,
                    isList = c.IsList,
                    keyProperty = c.KeyProperty
                }).ToList(),
                modelDefaults = node.ModelDefaults
            };

            // Node files are named by node.Name with no sanitising, matching the index links
            // above.
            await WriteJsonFileAsync(Path.Combine(nodesDir, $"{node.Name}.json"), nodeData, ct);
        }

        // Write each enum
        foreach (var enumType in schema.EnumTypes.Values)
        {
            // Enum types are serialized whole, not projected like node types, so their JSON shape
            // follows their own type.
            await WriteJsonFileAsync(Path.Combine(enumsDir, $"{enumType.Name}.json"), enumType, ct);
        }
    }

    #endregion

    #region Entities Tree

    /// <summary>
    /// IsBusinessEntity splits the entities into two sets. Business entities go flat into
    /// entities/&lt;BusinessNamespace&gt; with display and editor details plus their related views.
    /// All others go into entities/framework/&lt;first two namespace segments&gt; with fewer
    /// fields, and only a count of them appears in the index.
    /// </summary>
    private async Task WriteEntitiesTreeAsync(
        List<EntityInfo> entities,
        List<ViewInfo> views,
        string outputDir,
        CancellationToken ct)
    {
        var entitiesDir = Path.Combine(outputDir, "entities");
        var businessDir = Path.Combine(entitiesDir, _options.BusinessNamespace);
        var frameworkDir = Path.Combine(entitiesDir, "framework");

        Directory.CreateDirectory(businessDir);
        Directory.CreateDirectory(frameworkDir);

        // Separate business vs framework entities
        var businessEntities = entities
            .Where(e => IsBusinessEntity(e.FullTypeName))
            .ToList();
        // The negated test makes the two sets disjoint, and together they cover every entity, so
        // every entity is written exactly once.
        var frameworkEntities = entities
            .Where(e => !IsBusinessEntity(e.FullTypeName))
            .ToList();

        // Write entities index
        var sb = new StringBuilder();
        sb.AppendLine("# Entities Index");
        sb.AppendLine();
        sb.AppendLine($"## {_options.BusinessNamespace} (Your Business Objects)");
        sb.AppendLine();
        sb.AppendLine("| Entity | Caption | Persistent | Key Property |");
        sb.AppendLine("|--------|---------|------------|--------------|");

        foreach (var entity in businessEntities.OrderBy(e => e.TypeName))
        {
            var safeEntityName = GetSafeFileName(entity.TypeName);
            var persistent = entity.IsPersistent ? "Yes" : "No";
            // These links are relative to the entities folder, unlike the root index, which
            // prefixes entities/.
            sb.AppendLine($"| [{entity.TypeName}]({_options.BusinessNamespace}/{safeEntityName}.json) | {entity.Caption} | {persistent} | {entity.KeyProperty} |");
        }

        sb.AppendLine();
        sb.AppendLine("## Framework (DevExpress Internal)");
        sb.AppendLine();
        // Framework entities are counted but not tabled, and the folder link points at the
        // directory rather than an index file.
        sb.AppendLine($"Framework entities are in the [framework/](framework/) folder ({frameworkEntities.Count} types).");
        sb.AppendLine("These are typically not modified directly.");

        await File.WriteAllTextAsync(Path.Combine(entitiesDir, "_index.md"), sb.ToString(), ct);

        // Write each business entity with its related views
        foreach (var entity in businessEntities)
        {
            // Find related views
            var relatedViews = views
                .Where(v => v.EntityId == entity.Id || v.EntityId == entity.TypeName)
                .Select(v => new { id = v.Id, type = v.Type })
                .ToList();

            // A view counts as related when its EntityId equals either the entity's Id or its
            // short TypeName. Only each view's id and type are kept, and an entity with no views
            // gets an empty list.
            var entityData = new
            {
                id = entity.Id,
                typeName = entity.TypeName,
                caption = entity.Caption,
                isPersistent = entity.IsPersistent,
                keyProperty = entity.KeyProperty,
                defaultProperty = entity.DefaultProperty,
                imageName = entity.ImageName,
                isCreatableItem = entity.IsCreatableItem,
                members = entity.Members.Select(m => new
                {
                    name = m.Name,
                    caption = m.Caption,
                    type = m.TypeKind.ToString(),
                    typeName = SimplifyTypeName(m.TypeName),
                    isKey = m.IsKey,
                    isVisible = m.IsVisible,
                    editorType = SimplifyTypeName(m.PropertyEditorType),
                    elementType = SimplifyTypeName(m.ElementType),
                    displayFormat = m.DisplayFormat
                }).ToList(),
                relatedViews
            };

            // Two business entities whose TypeName sanitises to the same name write to the same
            // path, and File.Create lets the later one replace the earlier.
            var safeEntityName = GetSafeFileName(entity.TypeName);
            await WriteJsonFileAsync(Path.Combine(businessDir, $"{safeEntityName}.json"), entityData, ct);
        }

        // Write framework entities grouped by namespace
        var frameworkGroups = frameworkEntities.GroupBy(e => GetNamespaceGroup(e.FullTypeName));
        // Groups are keyed by the first two namespace segments, so a type named
        // DevExpress.Persistent.BaseImpl.Event lands in the folder DevExpress.Persistent.
        foreach (var group in frameworkGroups)
        {
            var groupDir = Path.Combine(frameworkDir, GetSafeFileName(group.Key));
            Directory.CreateDirectory(groupDir);

            foreach (var entity in group)
            {
                // Framework records keep only identity, caption, persistence, key and basic member
                // typing, and id is shortened through SimplifyTypeName, unlike the business
                // records.
                var entityData = new
                {
                    id = SimplifyTypeName(entity.Id),
                    typeName = entity.TypeName,
                    caption = entity.Caption,
                    isPersistent = entity.IsPersistent,
                    keyProperty = entity.KeyProperty,
                    members = entity.Members.Select(m => new
                    {
                        name = m.Name,
                        caption = m.Caption,
                        type = m.TypeKind.ToString(),
                        typeName = SimplifyTypeName(m.TypeName)
                    }).ToList()
                };

                var safeEntityName = GetSafeFileName(entity.TypeName);
                await WriteJsonFileAsync(Path.Combine(groupDir, $"{safeEntityName}.json"), entityData, ct);
            }
        }
    }

    #endregion

    #region Views Tree

    /// <summary>
    /// Splits the views by runtime type into ListView, DetailView and dashboard folders. Each list
    /// and detail view gets its own file, and the index shows only the business ones, capped per
    /// table.
    /// </summary>
    private async Task WriteViewsTreeAsync(List<ViewInfo> views, string outputDir, CancellationToken ct)
    {
        var viewsDir = Path.Combine(outputDir, "views");
        var listViewsDir = Path.Combine(viewsDir, "listviews");
        var detailViewsDir = Path.Combine(viewsDir, "detailviews");
        var dashboardsDir = Path.Combine(viewsDir, "dashboards");

        Directory.CreateDirectory(listViewsDir);
        Directory.CreateDirectory(detailViewsDir);
        Directory.CreateDirectory(dashboardsDir);

        // OfType filters by runtime type, so a view matching none of the three derived types gets
        // neither an index row nor a file.
        var listViews = views.OfType<ListViewInfo>().ToList();
        var detailViews = views.OfType<DetailViewInfo>().ToList();
        var dashboards = views.OfType<DashboardViewInfo>().ToList();

        // Write views index
        var sb = new StringBuilder();
        sb.AppendLine("# Views Index");
        sb.AppendLine();
        // The heading counts every ListView, but the table below lists at most 30 views on
        // business entities, sorted by Id, so the rows can be fewer than the count. Every ListView
        // still gets a file further down.
        sb.AppendLine($"## ListViews ({listViews.Count})");
        sb.AppendLine();
        sb.AppendLine("| View ID | Entity | Caption |");
        sb.AppendLine("|---------|--------|---------|");

        // IsBusinessView feeds EntityId through the same prefix test used for entity type names.
        foreach (var lv in listViews.Where(v => IsBusinessView(v.EntityId)).OrderBy(v => v.Id).Take(30))
        {
            var safeId = GetSafeFileName(lv.Id);
            sb.AppendLine($"| [{lv.Id}](listviews/{safeId}.json) | {lv.EntityId} | {lv.Caption} |");
        }

        sb.AppendLine();
        sb.AppendLine($"## DetailViews ({detailViews.Count})");
        sb.AppendLine();
        sb.AppendLine("| View ID | Entity | Caption |");
        sb.AppendLine("|---------|--------|---------|");

        foreach (var dv in detailViews.Where(v => IsBusinessView(v.EntityId)).OrderBy(v => v.Id).Take(30))
        {
            var safeId = GetSafeFileName(dv.Id);
            sb.AppendLine($"| [{dv.Id}](detailviews/{safeId}.json) | {dv.EntityId} | {dv.Caption} |");
        }

        // The dashboard heading appears only when dashboards exist, and dashboards are listed with
        // no business filter and no cap.
        if (dashboards.Count > 0)
        {
            sb.AppendLine();
            sb.AppendLine($"## Dashboards ({dashboards.Count})");
            sb.AppendLine();
            foreach (var dash in dashboards.OrderBy(v => v.Id))
            {
                var safeId = GetSafeFileName(dash.Id);
                sb.AppendLine($"- [{dash.Id}](dashboards/{safeId}.json) - {dash.Caption}");
            }
        }

        await File.WriteAllTextAsync(Path.Combine(viewsDir, "_index.md"), sb.ToString(), ct);

        // Write each ListView
        foreach (var lv in listViews)
        {
            var safeId = GetSafeFileName(lv.Id);
            // WriteJsonFileAsync takes object, so System.Text.Json serializes by runtime type, and
            // members specific to ListViewInfo are included.
            await WriteJsonFileAsync(Path.Combine(listViewsDir, $"{safeId}.json"), lv, ct);
        }

        // Write each DetailView
        foreach (var dv in detailViews)
        {
            var safeId = GetSafeFileName(dv.Id);
            await WriteJsonFileAsync(Path.Combine(detailViewsDir, $"{safeId}.json"), dv, ct);
        }

        // Write each DashboardView
        foreach (var dash in dashboards)
        {
            var safeId = GetSafeFileName(dash.Id);
            await WriteJsonFileAsync(Path.Combine(dashboardsDir, $"{safeId}.json"), dash, ct);
        }
    }

    #endregion

    #region Navigation

    /// <summary>
    /// Writes the navigation model twice: whole as tree.json, and as readable markdown. The
    /// markdown walks groups, their items and one level of sub-items, so any deeper nesting appears
    /// only in the JSON.
    /// </summary>
    private async Task WriteNavigationAsync(NavigationInfo navigation, string outputDir, CancellationToken ct)
    {
        var navDir = Path.Combine(outputDir, "navigation");
        Directory.CreateDirectory(navDir);

        await WriteJsonFileAsync(Path.Combine(navDir, "tree.json"), navigation, ct);

        // Create readable markdown
        var sb = new StringBuilder();
        sb.AppendLine("# Navigation Structure");
        sb.AppendLine();
        sb.AppendLine($"Default Item: {navigation.DefaultItemId}");
        sb.AppendLine();

        foreach (var group in navigation.Groups)
        {
            // A null caption falls back to the Id, so every group heading has text.
            sb.AppendLine($"## {group.Caption ?? group.Id}");
            if (!group.IsVisible) sb.AppendLine("*(Hidden)*");
            sb.AppendLine();

            foreach (var item in group.Items)
            {
                var hidden = item.IsVisible ? "" : " *(hidden)*";
                // Each item shows its target ViewId in backticks, and a hidden item gets a marker
                // appended instead of being skipped.
                sb.AppendLine($"- **{item.Caption ?? item.Id}** → `{item.ViewId}`{hidden}");

                foreach (var subItem in item.Items)
                {
                    var subHidden = subItem.IsVisible ? "" : " *(hidden)*";
                    sb.AppendLine($"  - {subItem.Caption ?? subItem.Id} → `{subItem.ViewId}`{subHidden}");
                }
            }
            sb.AppendLine();
        }

        await File.WriteAllTextAsync(Path.Combine(navDir, "_index.md"), sb.ToString(), ct);
    }

    #endregion

    #region Editors

    /// <summary>
    /// The property editor heading counts all editors, but the table lists only those with
    /// IsDefault set. List editors are all listed with a default marker, and the two JSON files
    /// hold the full lists.
    /// </summary>
    private async Task WriteEditorsAsync(ExtractedModel runtime, string outputDir, CancellationToken ct)
    {
        var editorsDir = Path.Combine(outputDir, "editors");
        Directory.CreateDirectory(editorsDir);

        var sb = new StringBuilder();
        sb.AppendLine("# Editors Index");
        sb.AppendLine();
        sb.AppendLine($"## Property Editors ({runtime.PropertyEditors.Count})");
        sb.AppendLine();
        sb.AppendLine("| Alias | For Type | Default |");
        sb.AppendLine("|-------|----------|---------|");

        foreach (var editor in runtime.PropertyEditors.Where(e => e.IsDefault).OrderBy(e => e.Alias))
        {
            // Keeps only the last dotted segment, so System.DateTime shows as DateTime.
            var shortType = editor.ForType.Split('.').Last();
            sb.AppendLine($"| {editor.Alias} | {shortType} | Yes |");
        }

        sb.AppendLine();
        sb.AppendLine($"## List Editors ({runtime.ListEditors.Count})");
        sb.AppendLine();

        foreach (var editor in runtime.ListEditors.OrderBy(e => e.Alias))
        {
            var isDefault = editor.IsDefault ? " *(default)*" : "";
            sb.AppendLine($"- {editor.Alias}{isDefault}");
        }

        await File.WriteAllTextAsync(Path.Combine(editorsDir, "_index.md"), sb.ToString(), ct);

        // Write detailed editor lists
        await WriteJsonFileAsync(Path.Combine(editorsDir, "property-editors.json"), runtime.PropertyEditors, ct);
        await WriteJsonFileAsync(Path.Combine(editorsDir, "list-editors.json"), runtime.ListEditors, ct);
    }

    #endregion

    #region Actions

    /// <summary>
    /// The index table shows the first 50 actions ordered by Category, then Id, and
    /// all-actions.json always holds every action.
    /// </summary>
    private async Task WriteActionsAsync(List<ActionInfo> actions, string outputDir, CancellationToken ct)
    {
        var actionsDir = Path.Combine(outputDir, "actions");
        Directory.CreateDirectory(actionsDir);

        var sb = new StringBuilder();
        sb.AppendLine("# Actions Index");
        sb.AppendLine();
        sb.AppendLine($"Total: {actions.Count} actions");
        sb.AppendLine();
        sb.AppendLine("| Action ID | Caption | Category | Target |");
        sb.AppendLine("|-----------|---------|----------|--------|");

        foreach (var action in actions.OrderBy(a => a.Category).ThenBy(a => a.Id).Take(50))
        {
            // TargetViewId takes precedence, then TargetObjectType, and an empty cell is written
            // when both are null.
            var target = action.TargetViewId ?? action.TargetObjectType ?? "";
            sb.AppendLine($"| {action.Id} | {action.Caption} | {action.Category} | {target} |");
        }

        if (actions.Count > 50)
        {
            sb.AppendLine();
            sb.AppendLine($"*... and {actions.Count - 50} more in [all-actions.json](all-actions.json)*");
        }

        await File.WriteAllTextAsync(Path.Combine(actionsDir, "_index.md"), sb.ToString(), ct);
        await WriteJsonFileAsync(Path.Combine(actionsDir, "all-actions.json"), actions, ct);
    }

    #endregion

    #region Images

    /// <summary>
    /// Writes the image index with type, category, collection and sample sections, then the full
    /// list, files grouped by type and by category, and a distinct name list.
    /// </summary>
    private async Task WriteImagesAsync(List<ImageSourceInfo> images, string outputDir, CancellationToken ct)
    {
        var imagesDir = Path.Combine(outputDir, "images");
        Directory.CreateDirectory(imagesDir);

        // With no images, only a short notice index is written and the method returns before
        // all-images.json and the by-type and by-category folders are created.
        if (images.Count == 0)
        {
            var emptySb = new StringBuilder();
            emptySb.AppendLine("# Images Index");
            emptySb.AppendLine();
            emptySb.AppendLine("No images were extracted. ImageLoader may not be initialized.");
            await File.WriteAllTextAsync(Path.Combine(imagesDir, "_index.md"), emptySb.ToString(), ct);
            return;
        }

        // Group by ImageType for organization
        var imagesByType = images.GroupBy(i => i.ImageType).OrderBy(g => g.Key).ToList();
        // A null Category is grouped under "Uncategorized". The same key later feeds
        // GetSafeFileName for both the link and the file name.
        var imagesByCategory = images
            .GroupBy(i => i.Category ?? "Uncategorized")
            .OrderBy(g => g.Key)
            .ToList();

        // Write images index
        var sb = new StringBuilder();
        sb.AppendLine("# Images Index");
        sb.AppendLine();
        sb.AppendLine($"Total: {images.Count} images available for `ImageName` property.");
        sb.AppendLine();

        sb.AppendLine("## By Image Type");
        sb.AppendLine();
        sb.AppendLine("| Type | Count | Description |");
        sb.AppendLine("|------|-------|-------------|");
        foreach (var group in imagesByType)
        {
            // Each ImageType value not named here is described as "Unknown" but is still listed
            // and written.
            var desc = group.Key switch
            {
                ImageType.SvgImages => "SVG vector images (scalable)",
                ImageType.PngImages => "PNG raster images",
                ImageType.BlazorImages => "Blazor-specific images",
                ImageType.FluentImages => "Fluent design images",
                _ => "Unknown"
            };
            sb.AppendLine($"| [{group.Key}](by-type/{group.Key}.json) | {group.Count()} | {desc} |");
        }

        sb.AppendLine();
        sb.AppendLine("## By Category");
        sb.AppendLine();
        sb.AppendLine("| Category | Count | Examples |");
        sb.AppendLine("|----------|-------|----------|");
        // Only the first 30 categories in alphabetical order appear here, each with at most three
        // example names, but every category still gets its own file below.
        foreach (var group in imagesByCategory.Take(30))
        {
            var examples = string.Join(", ", group.Take(3).Select(i => $"`{i.Name}`"));
            if (group.Count() > 3) examples += "...";
            sb.AppendLine($"| [{group.Key}](by-category/{GetSafeFileName(group.Key)}.json) | {group.Count()} | {examples} |");
        }
        if (imagesByCategory.Count > 30)
            sb.AppendLine($"| ... | | *{imagesByCategory.Count - 30} more categories* |");

        sb.AppendLine();
        // Empty or null collections are excluded, which makes the null-forgiving operator valid.
        // Distinct plus OrderBy gives one sorted entry per collection.
        var collections = images
            .Where(i => !string.IsNullOrEmpty(i.Collection))
            .Select(i => i.Collection!)
            .Distinct()
            .OrderBy(c => c)
            .ToList();

        if (collections.Count > 0)
        {
            sb.AppendLine("## Collections");
            sb.AppendLine();
            sb.AppendLine("Available image collections:");
            sb.AppendLine();
            foreach (var collection in collections.Take(20))
            {
                // The count rescans all images for each listed collection.
                var count = images.Count(i => i.Collection == collection);
                sb.AppendLine($"- `{collection}` ({count} images)");
            }
            if (collections.Count > 20)
                sb.AppendLine($"- *... and {collections.Count - 20} more collections*");
            sb.AppendLine();
        }

        sb.AppendLine("## Quick Reference");
        sb.AppendLine();
        sb.AppendLine("Common image names for quick use:");
        sb.AppendLine();
        sb.AppendLine("```");

        // Show a selection of commonly used images
        var commonCategories = new[] { "Actions", "Navigation", "Edit", "State", "Format" };
        foreach (var category in commonCategories)
        {
            var sample = images
                .Where(i => i.Category?.Contains(category, StringComparison.OrdinalIgnoreCase) == true)
                .Take(5)
                .ToList();
            if (sample.Count > 0)
            {
                sb.AppendLine($"# {category}");
                foreach (var img in sample)
                    sb.AppendLine($"ImageName=\"{img.Name}\"");
                sb.AppendLine();
            }
        }

        sb.AppendLine("```");
        sb.AppendLine();
        sb.AppendLine("---");
        sb.AppendLine();
        sb.AppendLine("For the complete list, see [all-images.json](all-images.json).");

        await File.WriteAllTextAsync(Path.Combine(imagesDir, "_index.md"), sb.ToString(), ct);
        // The full, unprojected image list is written whatever the index caps above.
        await WriteJsonFileAsync(Path.Combine(imagesDir, "all-images.json"), images, ct);

        // Write by-type files
        var byTypeDir = Path.Combine(imagesDir, "by-type");
        Directory.CreateDirectory(byTypeDir);
        foreach (var group in imagesByType)
        {
            // The anonymous members are serialized as name, category and collection through the
            // camel-case policy, sorted by name.
            var typeData = group.Select(i => new { i.Name, i.Category, i.Collection })
                .OrderBy(i => i.Name)
                .ToList();
            await WriteJsonFileAsync(Path.Combine(byTypeDir, $"{group.Key}.json"), typeData, ct);
        }

        // Write by-category files
        var byCategoryDir = Path.Combine(imagesDir, "by-category");
        Directory.CreateDirectory(byCategoryDir);
        foreach (var group in imagesByCategory)
        {
            var safeName = GetSafeFileName(group.Key);
            // ImageType is written as a camel-case string through the enum converter in the shared
            // options.
            var catData = group.Select(i => new { i.Name, i.ImageType, i.Collection })
                .OrderBy(i => i.Name)
                .ToList();
            await WriteJsonFileAsync(Path.Combine(byCategoryDir, $"{safeName}.json"), catData, ct);
        }

        // Write flat image names list (just names for quick lookup)
        var imageNames = images.Select(i => i.Name).Distinct().OrderBy(n => n).ToList();
        await WriteJsonFileAsync(Path.Combine(imagesDir, "image-names.json"), imageNames, ct);
    }

    #endregion

    #region Examples

    /// <summary>
    /// Static because it reads no instance state. Each dictionary entry becomes a title-cased
    /// heading followed by a fenced xml block, in the dictionary's enumeration order.
    /// </summary>
    private static async Task WriteExamplesAsync(Dictionary<string, string> examples, string outputDir, CancellationToken ct)
    {
        var examplesDir = Path.Combine(outputDir, "examples");
        Directory.CreateDirectory(examplesDir);

        // Write as markdown file (easier to read)
        var sb = new StringBuilder();
        sb.AppendLine("# XAFML Snippets");
        sb.AppendLine();
        sb.AppendLine("Common patterns for Model.xafml customization.");
        sb.AppendLine();

        foreach (var (name, xml) in examples)
        {
            sb.AppendLine($"## {FormatExampleName(name)}");
            sb.AppendLine();
            sb.AppendLine("```xml");
            // The snippet text goes in verbatim, with no escaping inside the code fence.
            sb.AppendLine(xml);
            sb.AppendLine("```");
            sb.AppendLine();
        }

        await File.WriteAllTextAsync(Path.Combine(examplesDir, "xafml-snippets.md"), sb.ToString(), ct);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// File.Create creates the file or truncates an existing one. The await using disposes the
    /// stream, flushing it, before the method returns, so each file is complete before the next
    /// writer runs.
    /// </summary>
    private async Task WriteJsonFileAsync(string path, object data, CancellationToken ct)
    {
        await using var stream = File.Create(path);
        await JsonSerializer.SerializeAsync(stream, data, _jsonOptions, ct);
    }

    /// <summary>
    /// Returns false for a null or empty name and true when the name starts with BusinessNamespace,
    /// ignoring case. Otherwise it returns true unless the name starts with one of the fixed
    /// framework prefixes. With a business namespace of MyApp, MyApp.Order and Other.Thing both
    /// count as business, while System.String does not.
    /// </summary>
    private bool IsBusinessEntity(string? fullTypeName)
    {
        if (string.IsNullOrEmpty(fullTypeName)) return false;
        if (fullTypeName.StartsWith(_options.BusinessNamespace, StringComparison.OrdinalIgnoreCase))
            return true;

        // Also consider non-DevExpress entities as business
        var frameworkPrefixes = new[] { "DevExpress.", "System.", "Microsoft.", "Atlas.DXF.", "LlamachantFramework." };
        return !frameworkPrefixes.Any(p => fullTypeName.StartsWith(p, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Applies the entity test to a view's EntityId, treating null or empty as non-business.
    /// </summary>
    private bool IsBusinessView(string? entityId)
    {
        // ViewId might be full type name or entity alias
        if (string.IsNullOrEmpty(entityId)) return false;
        return IsBusinessEntity(entityId);
    }

    /// <summary>
    /// Takes the first two dotted segments, so DevExpress.ExpressApp.Model.X gives
    /// DevExpress.ExpressApp, and a name without dots is returned unchanged.
    /// </summary>
    private static string GetNamespaceGroup(string fullTypeName)
    {
        var parts = fullTypeName.Split('.');
        if (parts.Length >= 2)
            return $"{parts[0]}.{parts[1]}"; // DevExpress.ExpressApp, etc.
        return parts[0];
    }

    /// <summary>
    /// Replaces each character the current platform forbids in file names, then brackets and
    /// backticks, with an underscore, so List`1[Item] becomes List_1_Item_. Because the mapping
    /// depends only on the input, index links and file names built from the same name always agree.
    /// </summary>
    private static string GetSafeFileName(string name)
    {
        var invalid = Path.GetInvalidFileNameChars();
        var sb = new StringBuilder(name);
        foreach (var c in invalid)
            sb.Replace(c, '_');
        // Remove any remaining problematic characters
        sb.Replace('[', '_').Replace(']', '_').Replace('`', '_');
        return sb.ToString();
    }

    /// <summary>
    /// Null or empty gives an empty cell. Longer text is cut to maxLength - 3 characters plus an
    /// ellipsis, so the result is exactly maxLength long.
    /// </summary>
    private static string TruncateDescription(string? description, int maxLength)
    {
        if (string.IsNullOrEmpty(description)) return "";
        return description.Length > maxLength
            ? description[..(maxLength - 3)] + "..."
            : description;
    }

    /// <summary>
    /// Inserts a space before every uppercase letter after the first character, then uppercases the
    /// first character, so hideColumnInListView becomes "Hide Column In List View".
    /// </summary>
    private static string FormatExampleName(string key)
    {
        // Convert camelCase to Title Case
        var sb = new StringBuilder();
        foreach (var c in key)
        {
            if (char.IsUpper(c) && sb.Length > 0)
                sb.Append(' ');
            sb.Append(c);
        }
        return char.ToUpper(sb[0]) + sb.ToString()[1..];
    }

    /// <summary>
    /// Returns null for null or empty input, which drops the key under the ignore-null option, and
    /// otherwise passes the name to TypeNameSimplifier.
    /// </summary>
    private static string? SimplifyTypeName(string? typeName)
        => string.IsNullOrEmpty(typeName) ? null : TypeNameSimplifier.Simplify(typeName);

    #endregion
}
