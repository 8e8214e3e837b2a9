// Stand-in for the XAF framework's navigation model nodes; plain classes a caller fills by hand.
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.SystemModule;

public interface IModelApplicationNavigationItems
{
    IModelRootNavigationItems NavigationItems { get; }
}

public interface IModelRootNavigationItems
{
    IModelNavigationItem? StartupNavigationItem { get; set; }
    IModelNavigationItems Items { get; }
}

public interface IModelNavigationItems : IModelList<IModelNavigationItem> { }

public interface IModelNavigationItem
{
    string Id { get; set; }
    string? Caption { get; set; }
    string? ImageName { get; set; }
    int? Index { get; set; }
    bool Visible { get; set; }
    IModelView? View { get; set; }
    string? ObjectKey { get; set; }
    IModelNavigationItems Items { get; }
}

public class ModelRootNavigationItems : IModelRootNavigationItems
{
    public IModelNavigationItem? StartupNavigationItem { get; set; }
    public IModelNavigationItems Items { get; set; } = new ModelNavigationItems();
}

public class ModelNavigationItems : ModelList<IModelNavigationItem>, IModelNavigationItems { }

/// <summary>
/// Caption stays null unless set, whereas XAF takes a navigation item's default caption from its
/// view.
/// </summary>
public class ModelNavigationItem : IModelNavigationItem
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public string? ImageName { get; set; }
    public int? Index { get; set; }
    public bool Visible { get; set; } = true;
    public IModelView? View { get; set; }
    public string? ObjectKey { get; set; }
    public IModelNavigationItems Items { get; set; } = new ModelNavigationItems();
}
