using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model.Core;
using XafModelExtractor.Core.Runtime;
using XafModelExtractor.Core.Schema;

namespace XafModelExtractor.Core.Extraction;

/// <summary>
/// Interface for extracting model data from XafApplication
/// </summary>
public interface IModelExtractor
{
    /// <summary>
    /// Extracts all model data (schema and runtime) from the XafApplication
    /// </summary>
    ExtractedModelData Extract(XafApplication application);

    /// <summary>
    /// Extracts only the schema information
    /// </summary>
    XafModelSchema ExtractSchema(XafApplication application);

    /// <summary>
    /// Extracts only the runtime model data
    /// </summary>
    ExtractedModel ExtractRuntimeData(XafApplication application);
}
