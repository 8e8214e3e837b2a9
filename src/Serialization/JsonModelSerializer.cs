using System.Text.Json;
using System.Text.Json.Serialization;
using XafModelExtractor.Core.Extraction;

namespace XafModelExtractor.Core.Serialization
{
    /// <summary>
    /// Serializes extracted model data to JSON format.
    /// </summary>
    public sealed class JsonModelSerializer
    {
        private readonly JsonSerializerOptions _options;

        /// <summary>
        /// Initializes a new serializer with default options.
        /// </summary>
        public JsonModelSerializer()
            : this(CreateDefaultOptions())
        {
        }

        /// <summary>
        /// Initializes a new serializer with custom options.
        /// </summary>
        /// <param name="options">The JSON serializer options.</param>
        public JsonModelSerializer(JsonSerializerOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// Serializes the extracted model data to a JSON string.
        /// </summary>
        /// <param name="data">The extracted model data.</param>
        /// <returns>The JSON string representation.</returns>
        public string Serialize(ExtractedModelData data)
        {
            return JsonSerializer.Serialize(data, _options);
        }

        /// <summary>
        /// Serializes the XAFML schema to a JSON string.
        /// </summary>
        /// <param name="schema">The XAFML schema.</param>
        /// <returns>The JSON string representation.</returns>
        public string SerializeSchema(Schema.XafModelSchema schema)
        {
            return JsonSerializer.Serialize(schema, _options);
        }

        /// <summary>
        /// Serializes the runtime data to a JSON string.
        /// </summary>
        /// <param name="runtime">The runtime model data.</param>
        /// <returns>The JSON string representation.</returns>
        public string SerializeRuntimeData(Runtime.ExtractedModel runtime)
        {
            return JsonSerializer.Serialize(runtime, _options);
        }

        /// <summary>
        /// Writes the extracted model data to a file.
        /// </summary>
        /// <param name="data">The extracted model data.</param>
        /// <param name="filePath">The output file path.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task WriteToFileAsync(ExtractedModelData data, string filePath, CancellationToken cancellationToken = default)
        {
            var directory = Path.GetDirectoryName(filePath);
            // GetDirectoryName returns an empty string for a bare file name. In that case the file
            // is written to the current directory and no directory is created.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // File.Create overwrites an existing file. A cancelled or failed serialization can
            // therefore leave a truncated file at this path.
            await using var stream = File.Create(filePath);
            await JsonSerializer.SerializeAsync(stream, data, _options, cancellationToken);
        }

        /// <summary>
        /// Writes the XAFML schema to a file.
        /// </summary>
        /// <param name="schema">The XAFML schema.</param>
        /// <param name="filePath">The output file path.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task WriteSchemaToFileAsync(Schema.XafModelSchema schema, string filePath, CancellationToken cancellationToken = default)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            await using var stream = File.Create(filePath);
            await JsonSerializer.SerializeAsync(stream, schema, _options, cancellationToken);
        }

        /// <summary>
        /// Writes the runtime data to a file.
        /// </summary>
        /// <param name="runtime">The runtime model data.</param>
        /// <param name="filePath">The output file path.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task WriteRuntimeDataToFileAsync(Runtime.ExtractedModel runtime, string filePath, CancellationToken cancellationToken = default)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            await using var stream = File.Create(filePath);
            await JsonSerializer.SerializeAsync(stream, runtime, _options, cancellationToken);
        }

        /// <summary>
        /// Serializes data optimized for Claude context (smaller, focused output).
        /// </summary>
        /// <param name="data">The extracted model data.</param>
        /// <param name="options">Optional context optimization options.</param>
        /// <returns>A Claude-optimized JSON string.</returns>
        public string SerializeForClaudeContext(ExtractedModelData data, ClaudeContextOptions? options = null)
        {
            // A null options argument means the defaults defined in ClaudeContextOptions: editors
            // and images are included, and at most 20 members are kept per entity.
            options ??= new ClaudeContextOptions();

            // This is an anonymous type, so its property names are turned into JSON keys by the
            // naming policy in _options. With the default options, Project becomes "project" and
            // XafmlExamples becomes "xafmlExamples".
            var optimized = new
            {
                Project = data.ProjectInfo,
                Schema = OptimizeSchemaForClaude(data.Schema, options),
                Runtime = OptimizeRuntimeForClaude(data.Runtime, options),
                XafmlExamples = data.XafmlExamples
            };

            return JsonSerializer.Serialize(optimized, _options);
        }

        private static object OptimizeSchemaForClaude(Schema.XafModelSchema schema, ClaudeContextOptions options)
        {
            var nodeTypes = new Dictionary<string, object>();

            foreach (var node in schema.NodeTypes)
            {
                // Unless IncludeAllNodeTypes is set, a node type is kept only if its key appears
                // in one of the quick reference lists. The match ignores case.
                if (!options.IncludeAllNodeTypes && !IsImportantNodeType(node.Key, schema.QuickReference))
                    continue;

                // Read-only and non-browsable properties are dropped unless their option is set.
                // Both options default to false, so by default only properties that are both
                // writable and browsable are kept.
                var props = node.Value.Properties
                    .Where(p => options.IncludeReadOnlyProperties || !p.IsReadOnly)
                    .Where(p => options.IncludeNonBrowsableProperties || p.IsBrowsable)
                    .Select(p => new
                    {
                        n = p.Name,
                        x = p.XmlName != p.Name ? p.XmlName : null,
                        t = p.TypeKind.ToString(),
                        e = p.EnumValues,
                        r = p.ReferenceTarget,
                        d = p.DefaultValue,
                        req = p.IsRequired,
                        blazor = p.IsBlazorExtension ? true : (bool?)null,
                        desc = p.Description
                    })
                    .ToList();

                nodeTypes[node.Key] = new
                {
                    xml = node.Value.XmlName,
                    key = node.Value.KeyProperty,
                    props = props,
                    children = node.Value.ValidChildren.Select(c => new { c.Name, type = c.NodeType, list = c.IsList }).ToList()
                };
            }

            // With IncludeAllEnums the full enum objects are written unchanged. Otherwise only the
            // matching enums are kept, reduced to a name and a list of value names.
            var enums = options.IncludeAllEnums
                ? schema.EnumTypes.ToDictionary(e => e.Key, e => (object)e.Value)
                : schema.EnumTypes
                    .Where(e => IsImportantEnum(e.Key))
                    .ToDictionary(
                        e => e.Key,
                        e => (object)new
                        {
                            name = e.Value.Name,
                            values = e.Value.Values.Select(v => v.Name).ToList()
                        });

            return new
            {
                v = schema.XafVersion,
                platform = schema.Platform,
                nodes = nodeTypes,
                enums = enums,
                @ref = schema.QuickReference
            };
        }

        private static object OptimizeRuntimeForClaude(Runtime.ExtractedModel runtime, ClaudeContextOptions options)
        {
            var entities = runtime.Entities.Select(e => new
            {
                e.Id,
                e.TypeName,
                e.Caption,
                e.KeyProperty,
                e.DefaultProperty,
                members = options.IncludeAllMembers
                    ? e.Members.Select(m => new { m.Name, m.TypeKind, m.Caption }).ToList()
                    : e.Members.Where(m => m.IsKey || m.IsVisible).Take(options.MaxMembersPerEntity).Select(m => new { m.Name, m.TypeKind, m.Caption }).ToList()
            }).ToList();

            var views = runtime.Views.Select(v => new
            {
                v.Id,
                Type = v.Type.ToString(),
                v.EntityId,
                v.Caption
            }).ToList();

            var navigation = runtime.Navigation.Groups.Select(g => new
            {
                g.Id,
                g.Caption,
                items = g.Items.Select(i => new { i.Id, i.ViewId, i.Caption }).ToList()
            }).ToList();

            return new
            {
                entities,
                views,
                navigation,
                editors = options.IncludeEditorDetails
                    ? runtime.PropertyEditors.Select(e => new { e.Alias, e.ForType, isDefault = e.IsDefault }).ToList()
                    : null,
                listEditors = options.IncludeEditorDetails
                    ? runtime.ListEditors.Select(e => new { e.Alias, isDefault = e.IsDefault }).ToList()
                    : null,
                images = options.IncludeImages
                    ? runtime.Images
                        .GroupBy(i => i.Name, StringComparer.OrdinalIgnoreCase)
                        .Select(g => g.First())
                        .Select(i => new { i.Name, type = i.ImageType.ToString(), i.Category, i.Collection })
                        .OrderBy(i => i.Name)
                        .ToList()
                    : null
            };
        }

        /// <summary>
        /// The lookup set is rebuilt on every call, so the quick reference lists are merged once
        /// for each node type in the schema. Duplicates across the lists collapse because a HashSet
        /// is used.
        /// </summary>
        private static bool IsImportantNodeType(string nodeTypeName, Schema.ModelNodeQuickReference quickRef)
        {
            // Include node types referenced in Views, Navigation, Actions, BO, Blazor
            var important = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            important.UnionWith(quickRef.BusinessObjects);
            important.UnionWith(quickRef.Views);
            important.UnionWith(quickRef.ViewItems);
            important.UnionWith(quickRef.Navigation);
            important.UnionWith(quickRef.Actions);
            important.UnionWith(quickRef.BlazorSpecific);

            return important.Contains(nodeTypeName);
        }

        private static bool IsImportantEnum(string enumFullName)
        {
            var importantEnums = new[]
            {
                "InlineEditMode", "MasterDetailMode", "SortOrder", "ViewType",
                "SelectionDependencyType", "UIType", "FormStyle"
            };

            // This is a substring match, not an exact name match, and it ignores case. Any enum
            // whose full name contains one of these words is kept, including namespaced names and
            // longer names that merely contain the word.
            return importantEnums.Any(e => enumFullName.Contains(e, StringComparison.OrdinalIgnoreCase));
        }

        private static JsonSerializerOptions CreateDefaultOptions()
        {
            return new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                Converters =
                {
                    new JsonStringEnumConverter(JsonNamingPolicy.CamelCase)
                }
            };
        }
    }

    /// <summary>
    /// Options for optimizing output for Claude context.
    /// </summary>
    public sealed class ClaudeContextOptions
    {
        /// <summary>
        /// Gets or sets whether to include all node types or just important ones.
        /// </summary>
        public bool IncludeAllNodeTypes { get; init; }

        /// <summary>
        /// Gets or sets whether to include all enum types.
        /// </summary>
        public bool IncludeAllEnums { get; init; }

        /// <summary>
        /// Gets or sets whether to include read-only properties.
        /// </summary>
        public bool IncludeReadOnlyProperties { get; init; }

        /// <summary>
        /// Gets or sets whether to include non-browsable properties.
        /// </summary>
        public bool IncludeNonBrowsableProperties { get; init; }

        /// <summary>
        /// Gets or sets whether to include all entity members or just visible ones.
        /// </summary>
        public bool IncludeAllMembers { get; init; }

        /// <summary>
        /// Gets or sets the maximum number of members to include per entity.
        /// </summary>
        public int MaxMembersPerEntity { get; init; } = 20;

        /// <summary>
        /// Gets or sets whether to include property and list editor details.
        /// </summary>
        public bool IncludeEditorDetails { get; init; } = true;

        /// <summary>
        /// Gets or sets whether to include images.
        /// </summary>
        public bool IncludeImages { get; init; } = true;
    }
}
