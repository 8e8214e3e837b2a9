// Stand-in for the XAF framework's application class and the enums its model uses; not the
// framework itself. A caller subclasses XafApplication and fills Model by hand.
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp;

public abstract class XafApplication
{
    public string ApplicationName { get; set; } = "";

    public List<object> Modules { get; } = new();

    public IModelApplication Model { get; set; } = new ModelApplication();
}

public enum ViewType { Any, ListView, DetailView, DashboardView }

public enum SelectionDependencyType { Independent, RequireSingleObject, RequireMultipleObjects }
