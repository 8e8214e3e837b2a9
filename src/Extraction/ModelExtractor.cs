using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using XafModelExtractor.Core.Runtime;
using XafModelExtractor.Core.Schema;

namespace XafModelExtractor.Core.Extraction;

/// <summary>
/// Orchestrates schema extraction and runtime data extraction.
/// </summary>
public class ModelExtractor : IModelExtractor
{
    private readonly SchemaExtractor _schemaExtractor;
    private readonly RuntimeDataExtractor _runtimeExtractor;

    /// <summary>
    /// Creates a new ModelExtractor with default sub-extractors.
    /// </summary>
    public ModelExtractor()
    {
        _schemaExtractor = new SchemaExtractor();
        _runtimeExtractor = new RuntimeDataExtractor();
    }

    /// <summary>
    /// Creates a new ModelExtractor with custom sub-extractors.
    /// </summary>
    protected ModelExtractor(SchemaExtractor schemaExtractor, RuntimeDataExtractor runtimeExtractor)
    {
        _schemaExtractor = schemaExtractor;
        _runtimeExtractor = runtimeExtractor;
    }

    /// <inheritdoc />
    public ExtractedModelData Extract(XafApplication application)
    {
        // Schema extraction runs before runtime extraction; each walks the application model
        // independently, and a failure in either propagates out of Extract with no partial result.
        var schema = ExtractSchema(application);
        var runtime = ExtractRuntimeData(application);
        
        return new ExtractedModelData
        {
            ProjectInfo = CreateProjectInfo(application),
            Schema = schema,
            Runtime = runtime,
            XafmlExamples = GenerateXafmlExamples()
        };
    }

    /// <inheritdoc />
    public XafModelSchema ExtractSchema(XafApplication application)
    {
        return _schemaExtractor.Extract(application);
    }

    /// <inheritdoc />
    public ExtractedModel ExtractRuntimeData(XafApplication application)
    {
        return _runtimeExtractor.Extract(application);
    }

    /// <summary>
    /// Creates project info from the XAF application.
    /// </summary>
    protected virtual ProjectInfo CreateProjectInfo(XafApplication application)
    {
        return new ProjectInfo
        {
            Name = application.ApplicationName,
            Platform = DeterminePlatform(application),
            XafVersion = GetXafVersion(),
            Modules = GetModuleNames(application)
        };
    }

    /// <summary>
    /// Determines the UI platform of the XAF application based on its type name.
    /// </summary>
    /// <remarks>
    /// Detection is based on naming convention in namespaces/type names:
    /// - "Blazor" in namespace → Blazor application
    /// - "Win" in namespace → WinForms application
    /// - "Web" (without Blazor) → WebForms application
    /// </remarks>
    protected virtual string DeterminePlatform(XafApplication application)
    {
        var appType = application.GetType();
        // FullName can be null for some reflected types, so the short name is used instead and
        // detection still runs on something.
        var fullName = appType.FullName ?? appType.Name;
        
        // Check for Blazor-specific namespace
        if (fullName.Contains("Blazor", StringComparison.OrdinalIgnoreCase))
        {
            return "Blazor";
        }
        
        // Check for WinForms-specific namespace
        if (fullName.Contains("Win", StringComparison.OrdinalIgnoreCase))
        {
            return "WinForms";
        }
        
        // Check for WebForms-specific namespace
        if (fullName.Contains("Web", StringComparison.OrdinalIgnoreCase))
        {
            return "WebForms";
        }
        
        // Reached when no keyword appears in the full type name; callers receive the literal
        // "Unknown" rather than null.
        return "Unknown";
    }

    /// <summary>
    /// Generates common XAFML examples for reference.
    /// </summary>
    protected virtual Dictionary<string, string> GenerateXafmlExamples()
    {
        // A fresh dictionary is built on every call, so callers may change the returned map
        // without affecting later extractions. The entries are fixed sample snippets, not read
        // from the application.
        return new Dictionary<string, string>
        {
            ["addColumn"] = @"<ColumnInfo Id=""PropertyName"" PropertyName=""PropertyName"" Index=""0"" />",
            ["hideColumn"] = @"<ColumnInfo Id=""PropertyName"" Index=""-1"" />",
            ["setColumnWidth"] = @"<ColumnInfo Id=""PropertyName"" Width=""150"" />",
            ["addSorting"] = @"<ColumnInfo Id=""PropertyName"" SortIndex=""0"" SortOrder=""Ascending"" />",
            ["customCaption"] = @"<Class Id=""EntityName"" Caption=""Custom Caption"" />",
            ["setPropertyEditor"] = @"<PropertyEditor Id=""PropertyName"" PropertyEditorType=""MyCustomEditor"" />",
            ["hideNavItem"] = @"<NavigationItem Id=""EntityName_ListView"" Visible=""False"" />",
            ["setCriteria"] = @"<ListView Id=""EntityName_ListView"" Criteria=""[Status] = 'Active'"" />",
            ["setMasterDetail"] = @"<ListView Id=""EntityName_ListView"" MasterDetailMode=""ListViewAndDetailView"" />"
        };
    }

    private static string GetXafVersion()
    {
        // Reports the version of the assembly that defines XafApplication as loaded in this
        // process, not a version recorded in the application's model.
        var xafAssembly = typeof(XafApplication).Assembly;
        // An assembly name without a version yields the literal "Unknown" instead of null.
        return xafAssembly.GetName().Version?.ToString() ?? "Unknown";
    }

    private static List<string> GetModuleNames(XafApplication application)
    {
        // Only the short type name of each module is kept, so two modules with the same name in
        // different namespaces appear as duplicates.
        return application.Modules
            .Select(m => m.GetType().Name)
            .ToList();
    }
}
