// Stand-in for the XAF framework's detail view layout nodes; plain classes a caller fills by hand.
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Layout;

public enum FlowDirection { Vertical, Horizontal }

public interface IModelLayoutGroup : IModelViewLayoutElement, IModelList<IModelViewLayoutElement>
{
    string? Caption { get; set; }
    FlowDirection Direction { get; set; }
}

public interface IModelLayoutViewItem : IModelViewLayoutElement
{
    IModelViewItem? ViewItem { get; set; }
    int? Index { get; set; }
    double? RelativeSize { get; set; }
}

public class ModelLayoutGroup : ModelList<IModelViewLayoutElement>, IModelLayoutGroup
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public FlowDirection Direction { get; set; }
}

public class ModelLayoutViewItem : IModelLayoutViewItem
{
    public string Id { get; set; } = "";
    public IModelViewItem? ViewItem { get; set; }
    public int? Index { get; set; }
    public double? RelativeSize { get; set; }
}
