/*
 * Checks the top-level extraction on the hand-built test application. One call yields project
 * info, schema, runtime data and XAFML examples, and the platform label is derived from the
 * application's type name. One extractor instance is reused for three applications in a row.
 */
using DevExpress.ExpressApp;
using XafModelExtractor.Core.Extraction;

namespace XafModelExtractor.Core.Tests;

public class ModelExtractorTests
{
    /// <summary>
    /// These subclasses differ only in type name. The loop below maps a name containing Win to
    /// WinForms, one containing Web to WebForms, and one with neither to Unknown.
    /// </summary>
    private sealed class ContosoWinApplication : XafApplication { }
    private sealed class ContosoWebApplication : XafApplication { }
    private sealed class ContosoApplication : XafApplication { }

    [Fact]
    public void Extract_ReturnsProjectInfoSchemaRuntimeAndExamples()
    {
        var data = new ModelExtractor().Extract(TestModel.Create());

        Assert.Equal("Contoso", data.ProjectInfo.Name);
        Assert.Equal("Blazor", data.ProjectInfo.Platform);
        // The expected version is read from the assembly that defines XafApplication, so it is
        // computed the same way the extractor reports it rather than written as a literal.
        Assert.Equal(typeof(XafApplication).Assembly.GetName().Version!.ToString(), data.ProjectInfo.XafVersion);
        Assert.Equal(["SalesModule"], data.ProjectInfo.Modules);
        Assert.Equal("Blazor", data.Schema.Platform);
        Assert.Contains("ListView", data.Schema.NodeTypes.Keys);
        // TestModel adds three classes (customer, order, note) and three views (list, detail,
        // dashboard), which gives both counts of 3.
        Assert.Equal(3, data.Runtime.Entities.Count);
        Assert.Equal(3, data.Runtime.Views.Count);
        Assert.Equal(9, data.XafmlExamples.Count);
        Assert.Contains("PropertyName", data.XafmlExamples["addColumn"]);
    }

    [Fact]
    public void Platform_ComesFromTheApplicationTypeName()
    {
        var extractor = new ModelExtractor();
        foreach (var (app, platform) in new (XafApplication, string)[]
                 {
                     (new ContosoWinApplication(), "WinForms"),
                     (new ContosoWebApplication(), "WebForms"),
                     (new ContosoApplication(), "Unknown"),
                 })
        {
            var data = extractor.Extract(app);
            Assert.Equal(platform, data.ProjectInfo.Platform);
            Assert.Equal(platform, data.Schema.Platform);
        }
    }
}
