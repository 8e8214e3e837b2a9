// Plays the host application's part: builds a small Contoso application model on the XAF
// stand-in, extracts it and writes the folder tree, the full JSON and the context JSON.
using Contoso.Module.BusinessObjects;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using XafModelExtractor.Core.Extraction;
using XafModelExtractor.Core.Serialization;

// The output folder is the first argument, or "out" when none is given, resolved against the
// current directory. Every file below is written under it.
var output = args.Length > 0 ? args[0] : "out";

// Builds a persistent class node whose Name and type info use the CLR type's full name, with "Oid"
// as key property. Members are appended to AllMembers in the order passed and keep that order.
static ModelClass Class(Type type, string caption, params ModelMember[] members)
{
    var modelClass = new ModelClass
    {
        Name = type.FullName!,
        Caption = caption,
        KeyProperty = "Oid",
        TypeInfo = new XafTypeInfo { FullName = type.FullName!, Name = type.Name, IsPersistent = true },
    };
    foreach (var member in members) modelClass.AllMembers.Add(member);
    return modelClass;
}

// Caption just repeats the name. With list: true the type must be a constructed generic such as
// IList<Order>, whose first type argument (Order) becomes ListElementType; a non-generic type
// would make that index throw. MemberTypeInfo is never set here, so it stays null.
static ModelMember Member(string name, Type type, bool persistent = true, bool key = false, bool list = false, bool association = false) => new()
{
    Name = name,
    Caption = name,
    MemberInfo = new XafMemberInfo
    {
        MemberType = type,
        IsPersistent = persistent,
        IsPublic = true,
        IsKey = key,
        IsList = list,
        ListElementType = list ? type.GetGenericArguments()[0] : null,
        IsAssociation = association,
    },
};

// Orders is a list member whose element type is Order, the other side of Order's Customer
// association.
var customer = Class(typeof(Customer), "Customer", Member("Oid", typeof(Guid), key: true), Member("Name", typeof(string)), Member("Orders", typeof(IList<Order>), list: true));
// Total is the one non-persistent member. Status has an enum type and Customer refers to a
// business class.
var order = Class(typeof(Order), "Order", Member("Oid", typeof(Guid), key: true), Member("Number", typeof(int)), Member("Customer", typeof(Customer), association: true),
    Member("Status", typeof(OrderStatus)), Member("Total", typeof(decimal), persistent: false));
var product = Class(typeof(Product), "Product", Member("Oid", typeof(Guid), key: true), Member("Name", typeof(string)), Member("Price", typeof(decimal?)));
// Built without the helper, so this class has no members and no key property, and its names are
// plain strings with no CLR type behind them.
var note = new ModelClass { Name = "DevExpress.Persistent.BaseImpl.Note", Caption = "Note", TypeInfo = new XafTypeInfo { FullName = "DevExpress.Persistent.BaseImpl.Note", Name = "Note", IsPersistent = true } };

// The same editor objects go into the detail view's Items and into the layout items below, so the
// layout points at the view's own items by reference.
var numberEditor = new ModelPropertyEditor { Id = "Number", PropertyName = "Number" };
var customerEditor = new ModelPropertyEditor { Id = "Customer", PropertyName = "Customer" };
var group = new ModelLayoutGroup { Id = "Main", Caption = "Order", Direction = FlowDirection.Horizontal };
group.Add(new ModelLayoutViewItem { Id = "Number", ViewItem = numberEditor });
group.Add(new ModelLayoutViewItem { Id = "Customer", ViewItem = customerEditor });
var orderDetail = new ModelDetailView { Id = "Order_DetailView", Caption = "Order", ModelClass = order, Items = { numberEditor, customerEditor }, Layout = { group } };
// The list links to orderDetail as its detail view. Only the Number column is sorted: descending,
// with SortIndex 0.
var orderList = new ModelListView
{
    Id = "Order_ListView",
    Caption = "Orders",
    ModelClass = order,
    DetailView = orderDetail,
    Columns = { new ModelColumn { Id = "Number", PropertyName = "Number", Index = 0, SortIndex = 0, SortOrder = SortOrder.Descending }, new ModelColumn { Id = "Customer", PropertyName = "Customer", Index = 1 } },
};
var customerList = new ModelListView { Id = "Customer_ListView", Caption = "Customers", ModelClass = customer, Columns = { new ModelColumn { Id = "Name", PropertyName = "Name" } } };
// The dashboard item holds the orderList object itself, so one view object is reached through
// Views, this item and navigation.
var dashboard = new ModelDashboardView { Id = "Sales_Dashboard", Caption = "Sales", Items = { new ModelDashboardViewItem { Id = "Orders", View = orderList } } };

var model = new ModelApplication { BOModel = { customer, order, product, note }, Views = { customerList, orderList, orderDetail, dashboard } };
model.NavigationItems.Items.Add(new ModelNavigationItem
{
    Id = "Sales",
    Caption = "Sales",
    Items = { new ModelNavigationItem { Id = "Order_ListView", View = orderList }, new ModelNavigationItem { Id = "Customer_ListView", View = customerList }, new ModelNavigationItem { Id = "Sales_Dashboard", View = dashboard } },
});
// ModelApplication creates ActionDesign and EditorDescriptors by default, which the ! operators
// rely on. ShipOrder names its target class as a full-name string, applies to list views and needs
// several selected objects.
model.ActionDesign!.Actions.Add(new ModelAction { Id = "ShipOrder", Caption = "Ship", Category = "Edit", TargetObjectType = typeof(Order).FullName, TargetViewType = ViewType.ListView, SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects });
// Refresh keeps its target settings at their defaults, ViewType.Any and
// SelectionDependencyType.Independent, the first value of each enum.
model.ActionDesign.Actions.Add(new ModelAction { Id = "Refresh", Caption = "Refresh", Category = "View" });
model.EditorDescriptors!.PropertyEditorRegistrations.Add(new EditorTypeRegistration { Alias = "StringPropertyEditor", ElementType = typeof(string), EditorType = typeof(StringPropertyEditor), IsDefaultEditor = true });
model.EditorDescriptors.ListEditorRegistrations.Add(new EditorTypeRegistration { EditorType = typeof(GridListEditor), IsDefaultEditor = true });

var application = new ContosoBlazorApplication { ApplicationName = "Contoso", Model = model };
application.Modules.Add(new SalesModule());

var data = new ModelExtractor().Extract(application);
await new TreeStructureSerializer().WriteTreeStructureAsync(data, output);
// Counted before model.json and context.json exist, so this covers the folder tree plus any files
// already left in the folder.
var treeFiles = Directory.GetFiles(output, "*", SearchOption.AllDirectories).Length;
var serializer = new JsonModelSerializer();
var fullJson = Path.Combine(output, "model.json");
await serializer.WriteToFileAsync(data, fullJson);
var contextJson = Path.Combine(output, "context.json");
await File.WriteAllTextAsync(contextJson, serializer.SerializeForClaudeContext(data));

Console.WriteLine($"Extracted {data.Runtime.Entities.Count} entities, {data.Runtime.Views.Count} views, {data.Runtime.Actions.Count} actions and {data.Schema.NodeTypes.Count} node types from {data.ProjectInfo.Name} ({data.ProjectInfo.Platform}).");
Console.WriteLine($"Wrote {treeFiles} files of the folder tree to {output}/, starting at {Path.Combine(output, "CLAUDE.md")}");
Console.WriteLine($"Wrote {fullJson} ({new FileInfo(fullJson).Length} bytes)");
Console.WriteLine($"Wrote {contextJson} ({new FileInfo(contextJson).Length} bytes)");

/// <summary>
/// XafApplication is abstract, so an empty subclass is enough to carry the name, modules and model.
/// </summary>
sealed class ContosoBlazorApplication : XafApplication { }

sealed class SalesModule { }

sealed class StringPropertyEditor { }

sealed class GridListEditor { }

namespace Contoso.Module.BusinessObjects
{
    public class Customer { }

    public class Order { }

    public class Product { }

    public enum OrderStatus { New, Shipped, Cancelled }
}
