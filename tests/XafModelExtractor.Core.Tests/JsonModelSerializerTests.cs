/*
 * Checks JsonModelSerializer's output forms against the model that ModelExtractor extracts from
 * TestModel.Create(). The full, runtime and schema JSON must parse back to the extracted values,
 * and the file writers must produce the same text as the string forms. The context form must trim
 * or widen its parts according to ClaudeContextOptions. xUnit builds the class anew for each test,
 * so each test extracts its own _data and the changes AddContextCases makes stay within one test.
 * Assertions pick views, entities and members by position, so they depend on the order TestModel
 * builds them in.
 */
using System.Text.Json;
using XafModelExtractor.Core.Extraction;
using XafModelExtractor.Core.Runtime;
using XafModelExtractor.Core.Serialization;

namespace XafModelExtractor.Core.Tests;

public class JsonModelSerializerTests
{
    private readonly ExtractedModelData _data = new ModelExtractor().Extract(TestModel.Create());
    private readonly JsonModelSerializer _serializer = new();

    private static JsonElement Parse(string json) => JsonDocument.Parse(json).RootElement;

    [Fact]
    public void JsonForms_ParseBackWithTheExtractedValues()
    {
        // The full form nests runtime and schema under camelCase keys. The runtime and schema
        // forms serialize those parts alone at their root.
        var full = Parse(_serializer.Serialize(_data));
        var runtime = Parse(_serializer.SerializeRuntimeData(_data.Runtime));
        var schema = Parse(_serializer.SerializeSchema(_data.Schema));

        Assert.Equal("Contoso", full.GetProperty("projectInfo").GetProperty("name").GetString());
        Assert.Equal("Blazor", full.GetProperty("schema").GetProperty("platform").GetString());
        // The nested and the standalone runtime forms must agree. The indexes assume the view
        // order list view, detail view, dashboard.
        foreach (var views in new[] { full.GetProperty("runtime").GetProperty("views"), runtime.GetProperty("views") })
        {
            Assert.Equal(120, views[0].GetProperty("columns")[0].GetProperty("width").GetInt32());
            Assert.Equal("[Status] = 'New'", views[0].GetProperty("criteria").GetString());
            Assert.Equal("OrderGroup", views[1].GetProperty("layout").GetProperty("groups")[0].GetProperty("id").GetString());
            Assert.Equal("Number", views[1].GetProperty("items")[0].GetProperty("propertyName").GetString());
            Assert.Equal("Order_ListView", views[2].GetProperty("items")[0].GetProperty("viewId").GetString());
        }
        Assert.Equal("reference", runtime.GetProperty("entities")[1].GetProperty("members")[2].GetProperty("typeKind").GetString());
        // Node types are keyed by a short name ("Column"), while xmlName carries a different name.
        Assert.Equal("ColumnInfo", schema.GetProperty("nodeTypes").GetProperty("Column").GetProperty("xmlName").GetString());
        // The full schema keeps all five enum types, against four in the default context form.
        Assert.Equal(5, schema.GetProperty("enumTypes").EnumerateObject().Count());
    }

    [Fact]
    public async Task WriteToFile_WritesTheSameJson_CreatingAMissingFolder()
    {
        // Neither out nor json exists under the new temporary folder, so the writers must create
        // both levels.
        var folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "out", "json");
        // A bare file name lands in the current directory. The Guid keeps separate runs from
        // sharing a file, and the finally block removes it.
        var bare = $"model-{Guid.NewGuid():N}.json";
        try
        {
            await _serializer.WriteToFileAsync(_data, Path.Combine(folder, "full.json"));
            await _serializer.WriteSchemaToFileAsync(_data.Schema, Path.Combine(folder, "schema.json"));
            await _serializer.WriteRuntimeDataToFileAsync(_data.Runtime, Path.Combine(folder, "runtime.json"));
            await _serializer.WriteRuntimeDataToFileAsync(_data.Runtime, bare);

            Assert.Equal(_serializer.Serialize(_data), File.ReadAllText(Path.Combine(folder, "full.json")));
            Assert.Equal(_serializer.SerializeSchema(_data.Schema), File.ReadAllText(Path.Combine(folder, "schema.json")));
            Assert.Equal(_serializer.SerializeRuntimeData(_data.Runtime), File.ReadAllText(Path.Combine(folder, "runtime.json")));
            Assert.True(File.Exists(Path.Combine(Directory.GetCurrentDirectory(), bare)));
        }
        finally
        {
            File.Delete(bare);
        }
    }

    [Fact]
    public void ContextForm_ByDefault_KeepsOnlyWhatMatters()
    {
        AddContextCases();

        var context = Parse(_serializer.SerializeForClaudeContext(_data));

        var schema = context.GetProperty("schema");
        var nodes = schema.GetProperty("nodes");
        // By default two node types are dropped, Application among them.
        Assert.Equal(_data.Schema.NodeTypes.Count - 2, nodes.EnumerateObject().Count());
        Assert.False(nodes.TryGetProperty("Application", out _));
        // ContosoOptions has Theme, PageSize and Accent when all options are on, so the default
        // drops PageSize and keeps the rest in order. n holds the property name and x a second
        // name, here "theme".
        Assert.Equal(["Theme", "Accent"], nodes.GetProperty("ContosoOptions").GetProperty("props").EnumerateArray().Select(p => p.GetProperty("n").GetString()));
        Assert.Equal("theme", nodes.GetProperty("ContosoOptions").GetProperty("props")[0].GetProperty("x").GetString());
        Assert.DoesNotContain(nodes.GetProperty("Class").GetProperty("props").EnumerateArray(), p => p.GetProperty("n").GetString() == "TypeInfo");
        var enums = schema.GetProperty("enums");
        Assert.Equal(4, enums.EnumerateObject().Count());
        // Default enum values are plain name strings in declaration order, unlike the objects with
        // numericValue in the all-options form.
        Assert.Equal(["ListViewOnly", "ListViewAndDetailView"], enums.GetProperty("DevExpress.ExpressApp.Model.MasterDetailMode").GetProperty("values").EnumerateArray().Select(v => v.GetString()));
        Assert.Contains("ListView", schema.GetProperty("ref").GetProperty("views").EnumerateArray().Select(v => v.GetString()));

        var runtime = context.GetProperty("runtime");
        var members = runtime.GetProperty("entities")[0].GetProperty("members").EnumerateArray().Select(m => m.GetProperty("name").GetString()).ToList();
        // Worked count: the first entity has 27 members (Hidden, the 25 added fields and one of
        // its own). The default drops the hidden one and caps the remaining 26 at 20.
        Assert.Equal(20, members.Count);
        Assert.DoesNotContain("Hidden", members);
        Assert.Equal(["Oid", "Number"], runtime.GetProperty("entities")[1].GetProperty("members").EnumerateArray().Take(2).Select(m => m.GetProperty("name").GetString()));
        Assert.Equal("ContosoString", runtime.GetProperty("editors")[0].GetProperty("alias").GetString());
        Assert.Equal(2, runtime.GetProperty("listEditors").GetArrayLength());
        // AddContextCases adds Action_Save and action_save. The result is the single entry
        // Action_Save, so names that differ only in case collapse to the first.
        Assert.Equal(["Action_Save"], runtime.GetProperty("images").EnumerateArray().Select(i => i.GetProperty("name").GetString()));
        Assert.Equal(2, runtime.GetProperty("navigation")[0].GetProperty("items").GetArrayLength());
        Assert.Equal(3, runtime.GetProperty("views").GetArrayLength());
    }

    [Fact]
    public void ContextForm_EachOptionWidensOrDropsItsPart()
    {
        AddContextCases();

        var context = Parse(_serializer.SerializeForClaudeContext(_data, new ClaudeContextOptions
        {
            IncludeAllNodeTypes = true,
            IncludeAllEnums = true,
            IncludeReadOnlyProperties = true,
            IncludeNonBrowsableProperties = true,
            IncludeAllMembers = true,
            IncludeEditorDetails = false,
            IncludeImages = false,
        }));

        var nodes = context.GetProperty("schema").GetProperty("nodes");
        Assert.Equal(_data.Schema.NodeTypes.Count, nodes.EnumerateObject().Count());
        // With read-only and non-browsable properties included, PageSize reappears in its place
        // between Theme and Accent.
        Assert.Equal(["Theme", "PageSize", "Accent"], nodes.GetProperty("ContosoOptions").GetProperty("props").EnumerateArray().Select(p => p.GetProperty("n").GetString()));
        Assert.Contains(nodes.GetProperty("Class").GetProperty("props").EnumerateArray(), p => p.GetProperty("n").GetString() == "TypeInfo");
        var enums = context.GetProperty("schema").GetProperty("enums");
        Assert.Equal(5, enums.EnumerateObject().Count());
        // Horizontal is FlowDirection's second value, so its numericValue is 1.
        Assert.Equal(1, enums.GetProperty("DevExpress.ExpressApp.Layout.FlowDirection").GetProperty("values")[1].GetProperty("numericValue").GetInt64());

        var runtime = context.GetProperty("runtime");
        // All 27 members of the first entity, Hidden included, with no cap.
        Assert.Equal(27, runtime.GetProperty("entities")[0].GetProperty("members").GetArrayLength());
        Assert.False(runtime.TryGetProperty("editors", out _));
        Assert.False(runtime.TryGetProperty("listEditors", out _));
        Assert.False(runtime.TryGetProperty("images", out _));

        // Only the cap changes here and every other option keeps its default, so the 26 visible
        // members are cut to 3.
        var fewer = Parse(_serializer.SerializeForClaudeContext(_data, new ClaudeContextOptions { MaxMembersPerEntity = 3 }));
        Assert.Equal(3, fewer.GetProperty("runtime").GetProperty("entities")[0].GetProperty("members").GetArrayLength());
    }

    /// <summary>
    /// Makes the extension node important, gives the first entity more members than the default
    /// cap and one hidden member, and adds an image twice.
    /// </summary>
    private void AddContextCases()
    {
        _data.Schema.QuickReference.BlazorSpecific.Add("ContosoOptions");
        var members = _data.Runtime.Entities[0].Members;
        members.Insert(0, new EntityMemberInfo { Name = "Hidden", TypeName = "System.String", TypeKind = MemberTypeKind.Value, IsVisible = false });
        members.AddRange(Enumerable.Range(1, 25).Select(i => new EntityMemberInfo { Name = $"Field{i}", TypeName = "System.String", TypeKind = MemberTypeKind.Value }));
        _data.Runtime.Images.Add(new ImageSourceInfo { Name = "Action_Save", Category = "Actions" });
        _data.Runtime.Images.Add(new ImageSourceInfo { Name = "action_save", Category = "Actions" });
    }
}
