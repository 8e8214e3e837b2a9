/*
 * Checks the folder tree written from one extraction of TestModel. It covers which files appear
 * and whether every relative Markdown link points at something written. It also covers how
 * entities split into business and framework folders, how index pages cap their rows, how unsafe
 * names are rewritten, and how images are grouped. xUnit builds a new class instance per test, so
 * each test gets its own extracted data and its own temporary folder. That lets a test add
 * entities, views, actions or images to _data before writing without affecting the others.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using XafModelExtractor.Core.Extraction;
using XafModelExtractor.Core.Runtime;
using XafModelExtractor.Core.Serialization;

namespace XafModelExtractor.Core.Tests;

public class TreeStructureSerializerTests
{
    private readonly ExtractedModelData _data = new ModelExtractor().Extract(TestModel.Create());
    /// <summary>
    /// The tree subfolder is not created here: the writer creates it, and one test makes it first
    /// so it can plant a file.
    /// </summary>
    private readonly string _folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "tree");

    /// <summary>
    /// Only the business namespace varies between tests; it names the folder that business entities
    /// are written to.
    /// </summary>
    private Task Write(string businessNamespace = "Contoso") =>
        new TreeStructureSerializer(new TreeSerializerOptions { BusinessNamespace = businessNamespace }).WriteTreeStructureAsync(_data, _folder);

    private string Read(string path) => File.ReadAllText(Path.Combine(_folder, path));

    private JsonElement ReadJson(string path) => JsonDocument.Parse(Read(path)).RootElement;

    /// <summary>Asserts that every relative link in the tree's Markdown files names what was written.</summary>
    private void AssertLinksResolve()
    {
        foreach (var file in Directory.EnumerateFiles(_folder, "*.md", SearchOption.AllDirectories))
        {
            // Captures the text between ]( and ) in each link and resolves it against the linking
            // file's own folder, so a link passes only if it is relative to that file.
            foreach (Match link in Regex.Matches(File.ReadAllText(file), @"\]\(([^)]+)\)"))
            {
                var target = Path.Combine(Path.GetDirectoryName(file)!, link.Groups[1].Value);
                Assert.True(File.Exists(target) || Directory.Exists(target), $"{file} links to {link.Groups[1].Value}");
            }
        }
    }

    [Fact]
    public async Task WriteTreeStructure_WritesEachSection_AndEveryLinkResolves()
    {
        Directory.CreateDirectory(_folder);
        // The leftover file must be gone after writing, so the writer is expected to clear the
        // folder rather than only add to it.
        File.WriteAllText(Path.Combine(_folder, "stale.json"), "{}");

        await Write();

        // Paths are made relative and use forward slashes, so the expected set reads the same on
        // every OS.
        var files = Directory.EnumerateFiles(_folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(_folder, f).Replace('\\', '/')).ToHashSet();
        Assert.Superset(new HashSet<string>
        {
            "CLAUDE.md", "project.json", "schema/_index.md", "schema/nodes/ListView.json", "schema/enums/MasterDetailMode.json",
            "entities/_index.md", "entities/Contoso/Order.json", "entities/Contoso/Customer.json", "entities/framework/DevExpress.Persistent/Note.json",
            "views/_index.md", "views/listviews/Order_ListView.json", "views/detailviews/Order_DetailView.json", "views/dashboards/Sales_Dashboard.json",
            "navigation/tree.json", "navigation/_index.md", "editors/_index.md", "editors/property-editors.json", "editors/list-editors.json",
            "actions/_index.md", "actions/all-actions.json", "images/_index.md", "examples/xafml-snippets.md",
        }, files);
        Assert.DoesNotContain("stale.json", files);
        // 30 node files, one per node type in the schema test's list, plus 5 enum files, one per
        // enum type.
        Assert.Equal(30 + 5, files.Count(f => f.StartsWith("schema/nodes/") || f.StartsWith("schema/enums/")));
        AssertLinksResolve();

        // The root index lists business entities with their path and caption.
        Assert.Contains("- [Order](entities/Contoso/Order.json) - Order", Read("CLAUDE.md"));
        Assert.Equal("Contoso", ReadJson("project.json").GetProperty("name").GetString());
        Assert.Equal("ColumnInfo", ReadJson("schema/nodes/Column.json").GetProperty("xmlElement").GetString());
        // Property entries carry short type names; Column's fourth property is expected to be a
        // nullable int, written Int32?.
        Assert.Equal("Int32?", ReadJson("schema/nodes/Column.json").GetProperty("properties")[3].GetProperty("typeName").GetString());
        Assert.Equal(120, ReadJson("views/listviews/Order_ListView.json").GetProperty("columns")[0].GetProperty("width").GetInt32());
        Assert.Equal("CustomerGroup", ReadJson("views/detailviews/Order_DetailView.json").GetProperty("layout").GetProperty("groups")[0].GetProperty("groups")[0].GetProperty("id").GetString());
        Assert.Equal("NewOrder", ReadJson("navigation/tree.json").GetProperty("groups")[0].GetProperty("items")[0].GetProperty("items")[0].GetProperty("id").GetString());
        // The navigation index indents children by two spaces, shows the caption rather than the
        // id, and marks hidden items.
        Assert.Contains("  - New order → `Order_DetailView` *(hidden)*", Read("navigation/_index.md"));
        Assert.Contains("| ContosoString | String | Yes |", Read("editors/_index.md"));
        Assert.Contains("| Ship | Ship | Edit | Order_ListView |", Read("actions/_index.md"));
        Assert.Contains("## Add Column", Read("examples/xafml-snippets.md"));
    }

    [Fact]
    public async Task Entities_SplitIntoBusinessAndFramework_UnderAnotherBusinessNamespace()
    {
        // A System type added beside Note gives a second framework entity.
        _data.Runtime.Entities.Add(new EntityInfo { Id = "System.Object", FullTypeName = "System.Object", TypeName = "Object" });

        await Write("Fabrikam");

        AssertLinksResolve();
        // With BusinessNamespace Fabrikam, the Contoso types are written to a folder named
        // Fabrikam. The folder name follows the option, not the types' own namespace.
        Assert.Contains("- [Order](entities/Fabrikam/Order.json) - Order", Read("CLAUDE.md"));
        Assert.Contains("| [Customer](Fabrikam/Customer.json) | Customer | Yes | Oid |", Read("entities/_index.md"));
        // The count covers only Order and Customer; Note and System.Object go under framework.
        Assert.Contains("(2 types)", Read("entities/_index.md"));
        var order = ReadJson("entities/Fabrikam/Order.json");
        // A business entity file lists the views whose EntityId is its own, in view order.
        Assert.Equal(["Order_ListView", "Order_DetailView"], order.GetProperty("relatedViews").EnumerateArray().Select(v => v.GetProperty("id").GetString()));
        var members = order.GetProperty("members");
        Assert.Equal(("Int32?", "ContosoStringEditor"), (members[1].GetProperty("typeName").GetString(), members[1].GetProperty("editorType").GetString()));
        Assert.Equal(("IList<OrderLine>", "OrderLine"), (members[3].GetProperty("typeName").GetString(), members[3].GetProperty("elementType").GetString()));
        // Framework folders use the first two dot-separated segments of the full name:
        // DevExpress.Persistent.BaseImpl.Note goes to DevExpress.Persistent, and System.Object to
        // System.Object. Note's file uses the short name as id and, having no views, has no
        // relatedViews property.
        var note = ReadJson("entities/framework/DevExpress.Persistent/Note.json");
        Assert.Equal("Note", note.GetProperty("id").GetString());
        Assert.False(note.TryGetProperty("relatedViews", out _));
        Assert.True(File.Exists(Path.Combine(_folder, "entities/framework/System.Object/Object.json")));
        // Framework entities are left out of the root index.
        Assert.DoesNotContain("Note", Read("CLAUDE.md"));
    }

    [Fact]
    public async Task Indexes_CapTheirRows()
    {
        // With Customer and Order, the 25 extra entities make 27 business entities. With Order's
        // own views, 35 list and 35 detail views make 36 of each. With Ship and Refresh, 55
        // actions make 57.
        for (var i = 0; i < 25; i++)
        {
            _data.Runtime.Entities.Add(new EntityInfo { Id = $"Contoso.Module.Item{i:D2}", FullTypeName = $"Contoso.Module.Item{i:D2}", TypeName = $"Item{i:D2}" });
        }
        for (var i = 0; i < 35; i++)
        {
            _data.Runtime.Views.Add(new ListViewInfo { Id = $"Item{i:D2}_ListView", EntityId = $"Contoso.Module.Item{i:D2}" });
            _data.Runtime.Views.Add(new DetailViewInfo { Id = $"Item{i:D2}_DetailView", EntityId = $"Contoso.Module.Item{i:D2}" });
        }
        for (var i = 0; i < 55; i++)
        {
            _data.Runtime.Actions.Add(new ActionInfo { Id = $"Action{i:D2}", Category = "Tools" });
        }

        await Write();

        AssertLinksResolve();
        var root = Read("CLAUDE.md");
        // The root index lists 20 entities and refers the other 27 - 20 = 7 to the entity index,
        // which itself links all 27.
        Assert.Equal(20, Regex.Matches(root, @"^- \[.*\]\(entities/Contoso/", RegexOptions.Multiline).Count);
        Assert.Contains("- ... and 7 more (see [entities/](entities/_index.md))", root);
        Assert.Equal(27, Regex.Matches(Read("entities/_index.md"), @"\]\(Contoso/").Count);
        var views = Read("views/_index.md");
        // Section headings give the full count of 36, but each view table links only 30, and all
        // 36 list view files are still written.
        Assert.Contains("## ListViews (36)", views);
        Assert.Equal(30, Regex.Matches(views, @"\]\(listviews/").Count);
        Assert.Equal(30, Regex.Matches(views, @"\]\(detailviews/").Count);
        Assert.Equal(36, Directory.GetFiles(Path.Combine(_folder, "views/listviews")).Length);
        var actions = Read("actions/_index.md");
        // 50 action rows plus the header row. The remaining 57 - 50 = 7 are referred to
        // all-actions.json, which holds every action.
        Assert.Equal(50 + 1, Regex.Matches(actions, @"^\| ", RegexOptions.Multiline).Count);
        Assert.Contains("*... and 7 more in [all-actions.json](all-actions.json)*", actions);
        Assert.Equal(57, ReadJson("actions/all-actions.json").GetArrayLength());
    }

    [Fact]
    public async Task UnsafeNames_AreMadeFileSafe_InLinksAndFiles()
    {
        // Backtick, square brackets and slash each become an underscore in file names and links.
        // Box`1[Item] becomes Box_1_Item_, Order/Archive_ListView becomes Order_Archive_ListView,
        // and Edit/Clipboard becomes Edit_Clipboard.
        _data.Runtime.Entities.Add(new EntityInfo { Id = "Contoso.Module.Box`1", FullTypeName = "Contoso.Module.Box`1", TypeName = "Box`1[Item]" });
        _data.Runtime.Views.Add(new ListViewInfo { Id = "Order/Archive_ListView", EntityId = "Contoso.Module.Order" });
        _data.Runtime.Images.Add(new ImageSourceInfo { Name = "Copy", Category = "Edit/Clipboard" });

        await Write();

        AssertLinksResolve();
        Assert.Contains("(entities/Contoso/Box_1_Item_.json)", Read("CLAUDE.md"));
        Assert.True(File.Exists(Path.Combine(_folder, "views/listviews/Order_Archive_ListView.json")));
        Assert.True(File.Exists(Path.Combine(_folder, "images/by-category/Edit_Clipboard.json")));
    }

    [Fact]
    public async Task Images_EmptyIndex_OrGroupedByTypeAndCategory()
    {
        // With no images, the folder holds only an index that says so.
        await Write();
        Assert.Equal(["_index.md"], Directory.GetFileSystemEntries(Path.Combine(_folder, "images")).Select(Path.GetFileName));
        Assert.Contains("No images were extracted", Read("images/_index.md"));

        // The tree is written again into the same folder, now with two SVG images and one PNG
        // image. Two of them are in the Actions category, and Logo has neither category nor
        // collection.
        _data.Runtime.Images.Add(new ImageSourceInfo { Name = "Action_Save", ImageType = ImageType.SvgImages, Category = "Actions", Collection = "Office" });
        _data.Runtime.Images.Add(new ImageSourceInfo { Name = "BO_Order", ImageType = ImageType.PngImages, Category = "Actions" });
        _data.Runtime.Images.Add(new ImageSourceInfo { Name = "Logo", ImageType = ImageType.SvgImages });
        await Write();

        AssertLinksResolve();
        var index = Read("images/_index.md");
        Assert.Contains("Total: 3 images", index);
        // By-type rows show the count and a description of the image type; by-category rows list
        // the image names in backticks.
        Assert.Contains("| [SvgImages](by-type/SvgImages.json) | 2 | SVG vector images (scalable) |", index);
        Assert.Contains("| [Actions](by-category/Actions.json) | 2 | `Action_Save`, `BO_Order` |", index);
        // Only images with a collection are counted under collections, so Office has 1.
        Assert.Contains("- `Office` (1 images)", index);
        Assert.Contains("ImageName=\"Action_Save\"", index);
        Assert.Equal(["Action_Save", "Logo"], ReadJson("images/by-type/SvgImages.json").EnumerateArray().Select(i => i.GetProperty("name").GetString()));
        // An image without a category is filed under Uncategorized.
        Assert.Equal("Logo", ReadJson("images/by-category/Uncategorized.json")[0].GetProperty("name").GetString());
        Assert.Equal(3, ReadJson("images/all-images.json").GetArrayLength());
        // image-names.json is a flat array of the names across all image types.
        Assert.Equal(["Action_Save", "BO_Order", "Logo"], ReadJson("images/image-names.json").EnumerateArray().Select(n => n.GetString()));
    }
}
