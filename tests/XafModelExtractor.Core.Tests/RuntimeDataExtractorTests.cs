/*
 * Verifies the runtime half of extraction: entities with their members, list, detail and dashboard
 * views, navigation, editors and actions, each read from the model that TestModel.Create builds.
 * Assertions index lists by position, so they depend on the order in which TestModel adds classes,
 * views, members, columns and actions. Other tests cover how member kinds are chosen, the skipping
 * of unsupported view kinds, nested layout and navigation, editor deduplication, and a model whose
 * optional parts are empty.
 */
using DevExpress.ExpressApp.Model;
using XafModelExtractor.Core.Extraction;
using XafModelExtractor.Core.Runtime;
using ViewType = XafModelExtractor.Core.Runtime.ViewType;

namespace XafModelExtractor.Core.Tests;

public class RuntimeDataExtractorTests
{
    /// <summary>
    /// Derives from ModelObjectView but is none of list, detail or dashboard view, so the extractor
    /// is expected to leave it out of Views.
    /// </summary>
    private sealed class ModelOtherView : ModelObjectView { }

    /// <summary>
    /// Minimal IModelApplication with empty class and view collections and no action design, used
    /// to check that absent parts produce empty lists.
    /// </summary>
    private sealed class BareModel : IModelApplication
    {
        public IModelBOModel BOModel { get; } = new ModelBOModel();
        public IModelViews Views { get; } = new ModelViews();
        public IModelActionDesign? ActionDesign => null;
    }

    private static ExtractedModel Extract() => new ModelExtractor().ExtractRuntimeData(TestModel.Create());

    [Fact]
    public void ExtractRuntimeData_ReturnsEachPartWithTheValuesSet()
    {
        var runtime = Extract();

        // Index 1 is Order because TestModel adds classes as customer, order, note. Id and
        // FullTypeName both come from the class Name.
        var order = runtime.Entities[1];
        Assert.Equal(("Contoso.Module.Order", "Contoso.Module.Order", "Order", "Order", "BO_Order"), (order.Id, order.FullTypeName, order.TypeName, order.Caption, order.ImageName));
        Assert.Equal(("Oid", "Number", true, false), (order.KeyProperty, order.DefaultProperty, order.IsPersistent, order.IsCreatableItem));
        // Members[1] is Number, the second member added to Order. Its editor type is reported as
        // the full type name.
        var number = order.Members[1];
        Assert.Equal(("Number", "No.", "N0", "d", 0, 80), (number.Name, number.Caption, number.DisplayFormat, number.EditMask, number.Index, number.Size));
        Assert.Equal("Contoso.Module.ContosoStringEditor", number.PropertyEditorType);

        // Views keep the model's order: list view, detail view, dashboard.
        var listView = Assert.IsType<ListViewInfo>(runtime.Views[0]);
        Assert.Equal(("Order_ListView", "Contoso.Module.Order", "Orders", ViewType.ListView), (listView.Id, listView.EntityId, listView.Caption, listView.Type));
        // DetailViewId comes from the referenced detail view's Id. MasterDetailMode is rendered as
        // the enum name and EditorType as the full type name.
        Assert.Equal(("Order_DetailView", "ListViewAndDetailView", "[Status] = 'New'", "Contoso.Module.ContosoGridEditor"), (listView.DetailViewId, listView.MasterDetailMode, listView.Criteria, listView.EditorType));
        Assert.False(listView.AllowNew);
        var column = listView.Columns[0];
        // The values come straight from the first ModelColumn, with SortOrder turned into the enum
        // name as text.
        Assert.Equal(("Number", "Number", "No.", 0, 120, 0, "Descending", 1, false, "N0"), (column.Id, column.PropertyName, column.Caption, column.Index, column.Width, column.SortIndex, column.SortOrder, column.GroupIndex, column.AllowEdit, column.DisplayFormat));

        var detailView = Assert.IsType<DetailViewInfo>(runtime.Views[1]);
        Assert.False(detailView.AllowDelete);
        Assert.Equal(("Number", "PropertyEditor", "No.", "Number", "Contoso.Module.ContosoStringEditor"), (detailView.Items[0].Id, detailView.Items[0].ItemType, detailView.Items[0].Caption, detailView.Items[0].PropertyName, detailView.Items[0].PropertyEditorType));
        // TestModel gives the layout no id, yet the extracted layout reports Main.
        Assert.Equal("Main", detailView.Layout.Id);

        var dashboard = Assert.IsType<DashboardViewInfo>(runtime.Views[2]);
        Assert.Equal(("Orders", "Order_ListView", "Orders"), (dashboard.Items[0].Id, dashboard.Items[0].ViewId, dashboard.Items[0].Caption));

        // DefaultItemId is the Id of the startup navigation item, ordersItem, whose Id is
        // Order_ListView.
        Assert.Equal("Order_ListView", runtime.Navigation.DefaultItemId);
        var group = Assert.Single(runtime.Navigation.Groups);
        Assert.Equal(("Sales", "Sales", "Sales", 1), (group.Id, group.Caption, group.ImageName, group.Index));

        // TestModel registers two string editors of the same editor type. Only the aliased default
        // one remains.
        var editor = Assert.Single(runtime.PropertyEditors);
        Assert.Equal(("ContosoString", "System.String", "Contoso.Module.ContosoStringEditor", true), (editor.Alias, editor.ForType, editor.EditorType, editor.IsDefault));
        Assert.Equal(("ContosoGridEditor", "Contoso.Module.ContosoGridEditor", true), (runtime.ListEditors[0].Alias, runtime.ListEditors[0].EditorType, runtime.ListEditors[0].IsDefault));

        var ship = runtime.Actions[0];
        Assert.Equal(("Ship", "Ship", "Action_Ship", "Ctrl+S", "Edit"), (ship.Id, ship.Caption, ship.ImageName, ship.Shortcut, ship.Category));
        Assert.Equal(("Contoso.Module.Order", "ListView", "Order_ListView", "RequireMultipleObjects"), (ship.TargetObjectType, ship.TargetViewType, ship.TargetViewId, ship.SelectionDependencyType));
        Assert.Equal("Refresh", runtime.Actions[1].Id);
    }

    [Fact]
    public void MemberKinds_FollowTheMemberInfo()
    {
        var members = Extract().Entities[1].Members.ToDictionary(m => m.Name);

        // Oid is marked as a key. Because its model member has IsVisibleInListView false, it is
        // not visible.
        Assert.Equal((MemberTypeKind.Value, true, false), (members["Oid"].TypeKind, members["Oid"].IsKey, members["Oid"].IsVisible));
        // Customer becomes a Reference because its member info carries a MemberTypeInfo. The
        // element type is that type's full name.
        Assert.Equal((MemberTypeKind.Reference, "Contoso.Module.Customer"), (members["Customer"].TypeKind, members["Customer"].ElementType));
        // Lines becomes a Collection from IsList, with ListElementType giving the element type.
        Assert.Equal((MemberTypeKind.Collection, "Contoso.Module.OrderLine"), (members["Lines"].TypeKind, members["Lines"].ElementType));
        Assert.Equal((MemberTypeKind.Enum, "Contoso.Module.OrderStatus"), (members["Status"].TypeKind, members["Status"].TypeName));
        // Total's member info is public but not marked persistent, and it is expected to come out
        // as Calculated.
        Assert.Equal(MemberTypeKind.Calculated, members["Total"].TypeKind);
        // A nullable int member still counts as Value.
        Assert.Equal(MemberTypeKind.Value, members["Number"].TypeKind);
        // Notes has no member info at all. It falls back to Value, type name Unknown and not a
        // key.
        Assert.Equal((MemberTypeKind.Value, "Unknown", false), (members["Notes"].TypeKind, members["Notes"].TypeName, members["Notes"].IsKey));
    }

    [Fact]
    public void ViewOfAnotherKind_IsSkipped()
    {
        var app = TestModel.Create();
        // The view is added after the model is built, so it sits last in Views. The expected ids
        // show it dropped while the other views keep their order.
        app.Model.Views.Add(new ModelOtherView { Id = "Other_View" });

        var runtime = new ModelExtractor().ExtractRuntimeData(app);

        Assert.Equal(["Order_ListView", "Order_DetailView", "Sales_Dashboard"], runtime.Views.Select(v => v.Id));
    }

    [Fact]
    public void LayoutAndNavigation_KeepTheModelsNesting()
    {
        var runtime = Extract();

        // The detail view's layout root holds one group, OrderGroup, which itself nests
        // CustomerGroup. Direction comes through as the enum name.
        var orderGroup = Assert.Single(runtime.GetDetailViews().Single().Layout.Groups);
        Assert.Equal(("OrderGroup", "Order", "Horizontal"), (orderGroup.Id, orderGroup.Caption, orderGroup.Direction));
        var number = Assert.Single(orderGroup.Items);
        // ViewItemId is taken from the linked view item's Id, and RelativeSize 50 is read back as
        // a double.
        Assert.Equal(("Number", "Number", 0, 50.0), (number.Id, number.ViewItemId, number.Index, number.RelativeSize));
        var customerGroup = Assert.Single(orderGroup.Groups);
        Assert.Equal(("CustomerGroup", "Customer"), (customerGroup.Id, Assert.Single(customerGroup.Items).ViewItemId));

        var items = runtime.Navigation.Groups[0].Items;
        // The Sales group's two items keep the order in which TestModel added them.
        Assert.Equal(["Order_ListView", "Sales_Dashboard"], items.Select(i => i.Id));
        Assert.Equal(("Order_ListView", "Orders", 0), (items[0].ViewId, items[0].Caption, items[0].Index));
        var child = Assert.Single(items[0].Items);
        // The nested item keeps its own view and object key. Visible false becomes IsVisible
        // false, and ObjectKey passes through as text.
        Assert.Equal(("NewOrder", "Order_DetailView", "42", false), (child.Id, child.ViewId, child.ObjectKey, child.IsVisible));
    }

    [Fact]
    public void PropertyEditors_AreDeduplicated_ListEditorsAreNot()
    {
        var runtime = Extract();

        // Two identical property-editor registrations collapse to one, while both list-editor
        // registrations remain, with the default first.
        Assert.Single(runtime.PropertyEditors);
        Assert.Equal([true, false], runtime.ListEditors.Select(e => e.IsDefault));
    }

    [Fact]
    public void ModelWithoutSourcesActionsOrNavigation_GivesEmptyParts()
    {
        // ContosoBlazorApplication is given BareModel in place of the test model. Only the parts
        // that need classes, actions, editor registrations or navigation are asserted empty.
        var runtime = new ModelExtractor().ExtractRuntimeData(new ContosoBlazorApplication { Model = new BareModel() });

        Assert.Empty(runtime.Entities);
        Assert.Empty(runtime.Navigation.Groups);
        Assert.Empty(runtime.PropertyEditors);
        Assert.Empty(runtime.ListEditors);
        Assert.Empty(runtime.Actions);
    }
}
