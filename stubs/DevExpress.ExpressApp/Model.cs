// Stand-in for the XAF framework's application model: the node interfaces, attributes and enums
// that XafModelExtractor.Core reads, and plain Model<Node> classes with settable properties so that
// a caller builds a model by hand. The stand-in generates no model of its own.
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;

namespace DevExpress.ExpressApp.Model;

[AttributeUsage(AttributeTargets.Property)]
public sealed class RequiredAttribute : Attribute { }

/// <summary>
/// Only interfaces may carry this attribute here, unlike XAF, whose ModelDefault is also placed on
/// business classes and their properties.
/// </summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = true)]
public sealed class ModelDefaultAttribute(string propertyName, string propertyValue) : Attribute
{
    public string PropertyName { get; } = propertyName;
    public string PropertyValue { get; } = propertyValue;
}

[AttributeUsage(AttributeTargets.Property)]
public sealed class ModelPersistentNameAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}

public enum MasterDetailMode { ListViewOnly, ListViewAndDetailView }

public enum SortOrder { None, Ascending, Descending }

/// <summary>A node that holds a list of child nodes of type T.</summary>
public interface IModelList<T> : IList<T> { }

public class ModelList<T> : List<T>, IModelList<T> { }

/// <summary>
/// None of these node interfaces extends a common base, unlike XAF, where each node interface
/// extends IModelNode. ModelCore instead picks node interfaces by their IModel name prefix.
/// </summary>
public interface IModelApplication
{
    IModelBOModel BOModel { get; }
    IModelViews Views { get; }
    IModelActionDesign? ActionDesign { get; }
}

public interface IModelSources
{
    EditorDescriptors? EditorDescriptors { get; }
}

public interface IModelBOModel : IModelList<IModelClass> { }

public interface IModelClass
{
    string Name { get; set; }
    string? Caption { get; set; }
    string? ImageName { get; set; }
    string? KeyProperty { get; set; }
    string? DefaultProperty { get; set; }
    bool IsCreatableItem { get; set; }
    ITypeInfo? TypeInfo { get; }
    IModelClassMembers AllMembers { get; }
}

public interface IModelClassMembers : IModelList<IModelMember> { }

public interface IModelMember
{
    string Name { get; set; }
    string? Caption { get; set; }
    bool? IsVisibleInListView { get; set; }
    Type? PropertyEditorType { get; set; }
    string? DisplayFormat { get; set; }
    string? EditMask { get; set; }
    int? Index { get; set; }
    int? Size { get; set; }
    IMemberInfo? MemberInfo { get; }
}

public interface IModelViews : IModelList<IModelView> { }

public interface IModelView
{
    string Id { get; set; }
    string? Caption { get; set; }
    string? ImageName { get; set; }
}

public interface IModelObjectView : IModelView
{
    IModelClass? ModelClass { get; set; }
    bool AllowEdit { get; set; }
    bool AllowNew { get; set; }
    bool AllowDelete { get; set; }
}

public interface IModelListView : IModelObjectView
{
    IModelDetailView? DetailView { get; set; }
    MasterDetailMode MasterDetailMode { get; set; }
    string? Criteria { get; set; }
    Type? EditorType { get; set; }
    IModelColumns Columns { get; }
}

public interface IModelColumns : IModelList<IModelColumn> { }

public interface IModelColumn
{
    string Id { get; set; }
    string PropertyName { get; set; }
    string? Caption { get; set; }
    int? Index { get; set; }
    int? Width { get; set; }
    int? SortIndex { get; set; }
    SortOrder SortOrder { get; set; }
    int? GroupIndex { get; set; }
    bool? AllowEdit { get; set; }
    Type? PropertyEditorType { get; set; }
    string? DisplayFormat { get; set; }
}

public interface IModelDetailView : IModelObjectView
{
    IModelViewItems Items { get; }
    IModelViewLayout Layout { get; }
}

public interface IModelViewItems : IModelList<IModelViewItem> { }

public interface IModelViewItem
{
    string Id { get; set; }
    string? Caption { get; set; }
}

public interface IModelPropertyEditor : IModelViewItem
{
    string? PropertyName { get; set; }
    Type? PropertyEditorType { get; set; }
}

public interface IModelViewLayout : IModelList<IModelViewLayoutElement> { }

public interface IModelViewLayoutElement
{
    string Id { get; set; }
}

public interface IModelDashboardView : IModelView
{
    IModelViewItems Items { get; }
}

public interface IModelDashboardViewItem : IModelViewItem
{
    IModelView? View { get; set; }
}

public interface IModelActionDesign
{
    IModelActions Actions { get; }
}

public interface IModelActions : IModelList<IModelAction> { }

public interface IModelAction
{
    string Id { get; set; }
    string? Caption { get; set; }
    string? ImageName { get; set; }
    string? Shortcut { get; set; }
    string? Category { get; set; }
    string? TargetObjectType { get; set; }
    ViewType TargetViewType { get; set; }
    string? TargetViewId { get; set; }
    SelectionDependencyType SelectionDependencyType { get; set; }
}

public class ModelApplication : IModelApplication, IModelApplicationNavigationItems, IModelSources
{
    public IModelBOModel BOModel { get; set; } = new ModelBOModel();
    public IModelViews Views { get; set; } = new ModelViews();
    public IModelActionDesign? ActionDesign { get; set; } = new ModelActionDesign();
    public IModelRootNavigationItems NavigationItems { get; set; } = new ModelRootNavigationItems();
    public EditorDescriptors? EditorDescriptors { get; set; } = new();

    /// <summary>Describes the node types that this model reaches, computed anew on each call.</summary>
    public ModelApplicationCreatorInfoBase CreatorInstance => new(this);
}

public class ModelBOModel : ModelList<IModelClass>, IModelBOModel { }

/// <summary>
/// Caption and KeyProperty stay null unless set, whereas XAF derives defaults such as these for a
/// class node from the business class.
/// </summary>
public class ModelClass : IModelClass
{
    public string Name { get; set; } = "";
    public string? Caption { get; set; }
    public string? ImageName { get; set; }
    public string? KeyProperty { get; set; }
    public string? DefaultProperty { get; set; }
    public bool IsCreatableItem { get; set; } = true;
    public ITypeInfo? TypeInfo { get; set; }
    public IModelClassMembers AllMembers { get; set; } = new ModelClassMembers();
}

public class ModelClassMembers : ModelList<IModelMember>, IModelClassMembers { }

public class ModelMember : IModelMember
{
    public string Name { get; set; } = "";
    public string? Caption { get; set; }
    public bool? IsVisibleInListView { get; set; }
    public Type? PropertyEditorType { get; set; }
    public string? DisplayFormat { get; set; }
    public string? EditMask { get; set; }
    public int? Index { get; set; }
    public int? Size { get; set; }
    public IMemberInfo? MemberInfo { get; set; }
}

public class ModelViews : ModelList<IModelView>, IModelViews { }

public abstract class ModelObjectView : IModelObjectView
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public string? ImageName { get; set; }
    public IModelClass? ModelClass { get; set; }
    public bool AllowEdit { get; set; } = true;
    public bool AllowNew { get; set; } = true;
    public bool AllowDelete { get; set; } = true;
}

/// <summary>
/// DetailView and EditorType stay null unless set, whereas XAF gives a list view a default detail
/// view and list editor.
/// </summary>
public class ModelListView : ModelObjectView, IModelListView
{
    public IModelDetailView? DetailView { get; set; }
    public MasterDetailMode MasterDetailMode { get; set; }
    public string? Criteria { get; set; }
    public Type? EditorType { get; set; }
    public IModelColumns Columns { get; set; } = new ModelColumns();
}

public class ModelColumns : ModelList<IModelColumn>, IModelColumns { }

public class ModelColumn : IModelColumn
{
    public string Id { get; set; } = "";
    public string PropertyName { get; set; } = "";
    public string? Caption { get; set; }
    public int? Index { get; set; }
    public int? Width { get; set; }
    public int? SortIndex { get; set; }
    public SortOrder SortOrder { get; set; }
    public int? GroupIndex { get; set; }
    public bool? AllowEdit { get; set; }
    public Type? PropertyEditorType { get; set; }
    public string? DisplayFormat { get; set; }
}

public class ModelDetailView : ModelObjectView, IModelDetailView
{
    public IModelViewItems Items { get; set; } = new ModelViewItems();
    public IModelViewLayout Layout { get; set; } = new ModelViewLayout();
}

public class ModelViewItems : ModelList<IModelViewItem>, IModelViewItems { }

public class ModelPropertyEditor : IModelPropertyEditor
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public string? PropertyName { get; set; }
    public Type? PropertyEditorType { get; set; }
}

public class ModelViewLayout : ModelList<IModelViewLayoutElement>, IModelViewLayout { }

public class ModelDashboardView : IModelDashboardView
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public string? ImageName { get; set; }
    public IModelViewItems Items { get; set; } = new ModelViewItems();
}

public class ModelDashboardViewItem : IModelDashboardViewItem
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public IModelView? View { get; set; }
}

public class ModelActionDesign : IModelActionDesign
{
    public IModelActions Actions { get; set; } = new ModelActions();
}

public class ModelActions : ModelList<IModelAction>, IModelActions { }

public class ModelAction : IModelAction
{
    public string Id { get; set; } = "";
    public string? Caption { get; set; }
    public string? ImageName { get; set; }
    public string? Shortcut { get; set; }
    public string? Category { get; set; }
    public string? TargetObjectType { get; set; }
    public ViewType TargetViewType { get; set; }
    public string? TargetViewId { get; set; }
    public SelectionDependencyType SelectionDependencyType { get; set; }
}
