/*
 * Verifies the schema half of extraction. It expects one node-type entry per model interface,
 * keyed by the interface name without its IModel prefix (IModelListView becomes ListView). Each
 * entry carries properties, attributes, type kinds, reference targets, child lists and enum types.
 * The tests also cover the quick-reference grouping and the lookup helpers. Most tests read
 * TestModel.Create; one uses StatusModel to reach a nullable enum property. The Property helper
 * fails the test unless exactly one property of that name exists on the node.
 */
using XafModelExtractor.Core.Extraction;
using XafModelExtractor.Core.Schema;

namespace XafModelExtractor.Core.Tests;

public class SchemaExtractorTests
{
    private static XafModelSchema Extract() => new ModelExtractor().ExtractSchema(TestModel.Create());

    private static PropertyMetadata Property(XafModelSchema schema, string node, string property) =>
        schema.NodeTypes[node].Properties.Single(p => p.Name == property);

    [Fact]
    public void ExtractSchema_DescribesEachModelNodeInterface()
    {
        var schema = Extract();

        // Keys are compared after sorting, so dictionary order is not part of the contract. The
        // list has 30 entries, the count the serializer test expects under schema/nodes.
        Assert.Equal(
            ["Action", "ActionDesign", "Actions", "Application", "ApplicationNavigationItems", "BOModel", "Class", "ClassMembers", "Column", "Columns",
             "ContosoOptions", "DashboardView", "DashboardViewItem", "DetailView", "LayoutGroup", "LayoutViewItem", "ListView", "Member", "NavigationItem",
             "NavigationItems", "ObjectView", "PropertyEditor", "RootNavigationItems", "Sources", "View", "ViewItem", "ViewItems", "ViewLayout",
             "ViewLayoutElement", "Views"],
            schema.NodeTypes.Keys.Order());

        var listView = schema.NodeTypes["ListView"];
        // ListView's XML name equals its key, and its key property is Id.
        Assert.Equal(("ListView", "IModelListView", "DevExpress.ExpressApp.Model.IModelListView", "Id"), (listView.XmlName, listView.InterfaceName, listView.InterfaceFullName, listView.KeyProperty));
        // Base interfaces are listed by short name and compared after sorting.
        Assert.Equal(["IModelObjectView", "IModelView"], listView.BaseInterfaces.Order());
        Assert.Equal(["AllowDelete", "AllowEdit", "AllowNew", "Caption", "Criteria", "DetailView", "EditorType", "Id", "ImageName", "MasterDetailMode", "ModelClass"], listView.Properties.Select(p => p.Name).Order());
        Assert.True(Property(schema, "ListView", "Id").IsRequired);
        // ListView's only valid child is the Columns list, and that list child has no key property
        // of its own.
        var columns = Assert.Single(listView.ValidChildren);
        Assert.Equal(("Columns", "Columns", true, null), (columns.Name, columns.NodeType, columns.IsList, columns.KeyProperty));

        var application = schema.NodeTypes["Application"];
        Assert.Equal(["ActionDesign", "BOModel", "Views"], application.ValidChildren.Select(c => c.Name).Order());
        // Column's XML element name, ColumnInfo, differs from its key, so XmlName cannot be
        // assumed to equal the dictionary key.
        Assert.Equal("ColumnInfo", schema.NodeTypes["Column"].XmlName);
        // Views is a list node whose items are IModelView, and Class uses Name rather than Id as
        // its key property.
        Assert.True(schema.NodeTypes["Views"].IsListNode);
        Assert.Equal("IModelView", schema.NodeTypes["Views"].ListItemType);
        Assert.Equal("Name", schema.NodeTypes["Class"].KeyProperty);

        // Enum types are keyed by full name. Each value carries its numeric value as a long, here
        // 0 and 1 for MasterDetailMode.
        var masterDetail = schema.EnumTypes["DevExpress.ExpressApp.Model.MasterDetailMode"];
        Assert.Equal(("MasterDetailMode", "DevExpress.ExpressApp.Model"), (masterDetail.Name, masterDetail.Namespace));
        Assert.Equal([("ListViewOnly", 0L), ("ListViewAndDetailView", 1L)], masterDetail.Values.Select(v => (v.Name, v.NumericValue)));
        // An enum-typed property lists the enum's value names in declaration order.
        Assert.Equal(["ListViewOnly", "ListViewAndDetailView"], Property(schema, "ListView", "MasterDetailMode").EnumValues);
        // Five enum types in total; the tree test's 30 + 5 file count relies on this.
        Assert.Equal(5, schema.EnumTypes.Count);
    }

    [Fact]
    public void ExtensionInterface_KeepsItsAttributes()
    {
        var schema = Extract();

        // ContosoOptions comes from IModelContosoOptions, which ContosoModel implements. The
        // interface's Description attribute becomes the description, and its ModelDefault
        // attributes become a name-to-value map.
        var options = schema.NodeTypes["ContosoOptions"];
        Assert.Equal("Contoso options", options.Description);
        Assert.Equal(new Dictionary<string, string> { ["Theme"] = "Dark", ["PageSize"] = "25" }, options.ModelDefaults);
        var theme = Property(schema, "ContosoOptions", "Theme");
        // ModelPersistentName renames the XML attribute to theme, while Description, Category and
        // DefaultValue are copied as text.
        Assert.Equal(("theme", "Colour theme", "Appearance", "Light"), (theme.XmlName, theme.Description, theme.Category, theme.DefaultValue));
        // Required and Localizable(true) set their flags, and a property with no Browsable
        // attribute counts as browsable.
        Assert.True(theme.IsRequired && theme.IsLocalizable && theme.IsBrowsable && !theme.IsReadOnly);
        var pageSize = Property(schema, "ContosoOptions", "PageSize");
        // Browsable(false) clears IsBrowsable. Without Required, Localizable or DefaultValue, the
        // other flags stay false and the default is null.
        Assert.False(pageSize.IsBrowsable || pageSize.IsRequired || pageSize.IsLocalizable);
        Assert.Null(pageSize.DefaultValue);
    }

    [Fact]
    public void PropertyTypeKinds_AndReferenceTargets()
    {
        var schema = Extract();

        // Caption maps to String, but Criteria and ImageName each get a kind of their own rather
        // than String.
        Assert.Equal(PropertyTypeKind.String, Property(schema, "ListView", "Caption").TypeKind);
        Assert.Equal(PropertyTypeKind.Criteria, Property(schema, "ListView", "Criteria").TypeKind);
        Assert.Equal(PropertyTypeKind.ImageName, Property(schema, "ListView", "ImageName").TypeKind);
        Assert.Equal(PropertyTypeKind.Boolean, Property(schema, "ListView", "AllowEdit").TypeKind);
        Assert.Equal(PropertyTypeKind.Type, Property(schema, "ListView", "EditorType").TypeKind);
        Assert.Equal(PropertyTypeKind.Enum, Property(schema, "ListView", "MasterDetailMode").TypeKind);
        // Width, written as Int32? by the tree test, still maps to Integer. RelativeSize maps to
        // Decimal and a System.Drawing.Color property maps to Color.
        Assert.Equal(PropertyTypeKind.Integer, Property(schema, "Column", "Width").TypeKind);
        Assert.Equal(PropertyTypeKind.Decimal, Property(schema, "LayoutViewItem", "RelativeSize").TypeKind);
        Assert.Equal(PropertyTypeKind.Color, Property(schema, "ContosoOptions", "Accent").TypeKind);
        // TypeInfo is expected to be Complex and read-only.
        var typeInfo = Property(schema, "Class", "TypeInfo");
        Assert.Equal((PropertyTypeKind.Complex, true), (typeInfo.TypeKind, typeInfo.IsReadOnly));

        // Reference targets say where the referenced node lives: a class under BOModel, a detail
        // view under Views, any view for a dashboard item, a navigation item under
        // NavigationItems, and a bare ViewItem for a layout item. A plain property has a null
        // target.
        Assert.Equal("BOModel.Class", Property(schema, "ListView", "ModelClass").ReferenceTarget);
        Assert.Equal("Views.DetailView", Property(schema, "ListView", "DetailView").ReferenceTarget);
        Assert.Equal("Views", Property(schema, "DashboardViewItem", "View").ReferenceTarget);
        Assert.Equal("NavigationItems", Property(schema, "RootNavigationItems", "StartupNavigationItem").ReferenceTarget);
        Assert.Equal("ViewItem", Property(schema, "LayoutViewItem", "ViewItem").ReferenceTarget);
        Assert.Null(Property(schema, "ListView", "Caption").ReferenceTarget);
    }

    [Fact]
    public void NullableEnumProperty_RecordsItsEnum()
    {
        // StatusModel adds IModelStatusOptions, whose only property is a nullable OrderStatus.
        var schema = new ModelExtractor().ExtractSchema(new ContosoBlazorApplication { Model = new StatusModel() });

        var status = Property(schema, "StatusOptions", "DefaultStatus");
        // The nullable wrapper is looked through: the property gets kind Enum, enum type
        // OrderStatus, its two value names, and an entry in EnumTypes.
        Assert.Equal((PropertyTypeKind.Enum, "Contoso.Module.OrderStatus"), (status.TypeKind, status.EnumTypeName));
        Assert.Equal(["New", "Shipped"], status.EnumValues);
        Assert.Contains("Contoso.Module.OrderStatus", schema.EnumTypes.Keys);
    }

    [Fact]
    public void QuickReference_SortsNodeTypesByConcern()
    {
        // QuickReference sorts node-type keys into buckets by concern, and each bucket is compared
        // after sorting.
        var quickRef = Extract().QuickReference;

        Assert.Equal(["BOModel", "Class", "ClassMembers", "Member"], quickRef.BusinessObjects.Order());
        Assert.Equal(["DashboardView", "DetailView", "ListView", "ObjectView", "View", "Views"], quickRef.Views.Order());
        Assert.Equal(["Column", "Columns", "DashboardViewItem", "LayoutGroup", "LayoutViewItem", "PropertyEditor", "ViewItem", "ViewItems", "ViewLayout", "ViewLayoutElement"], quickRef.ViewItems.Order());
        Assert.Equal(["ApplicationNavigationItems", "NavigationItem", "NavigationItems", "RootNavigationItems"], quickRef.Navigation.Order());
        Assert.Equal(["Action", "ActionDesign", "Actions"], quickRef.Actions.Order());
        // No node in this model falls into the Blazor bucket, even though the platform is Blazor.
        Assert.Empty(quickRef.BlazorSpecific);
    }

    [Fact]
    public void Lookups_FindNodeTypesEntitiesAndViews()
    {
        var schema = Extract();
        var runtime = new ModelExtractor().ExtractRuntimeData(TestModel.Create());

        // GetNodeType accepts the key, the interface name in any case, or the full interface name.
        // It returns the same instance stored in NodeTypes, and an unknown name gives null.
        Assert.Same(schema.NodeTypes["ListView"], schema.GetNodeType("ListView"));
        Assert.Same(schema.NodeTypes["ListView"], schema.GetNodeType("imodellistview"));
        Assert.Same(schema.NodeTypes["ListView"], schema.GetNodeType("DevExpress.ExpressApp.Model.IModelListView"));
        Assert.Null(schema.GetNodeType("Chart"));

        // Entity and view lookups ignore case.
        Assert.Equal("Order", runtime.GetEntity("contoso.module.order").TypeName);
        Assert.Null(runtime.GetEntity("Invoice"));
        Assert.Equal("Orders", runtime.GetView("order_listview").Caption);
        // Only the list and detail views name Order as their entity. The dashboard has none, so it
        // is left out.
        Assert.Equal(["Order_ListView", "Order_DetailView"], runtime.GetViewsForEntity("CONTOSO.MODULE.ORDER").Select(v => v.Id));
        Assert.Equal("Order_ListView", Assert.Single(runtime.GetListViews()).Id);
        Assert.Equal("Order_DetailView", Assert.Single(runtime.GetDetailViews()).Id);
    }
}
