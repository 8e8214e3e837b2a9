/*
 * Builds the application model that every extractor and serializer test reads, by filling the
 * DevExpress model classes directly. Create puts three classes, a detail view, a list view, a
 * dashboard, a navigation tree, two actions and four editor registrations into a ContosoModel. It
 * then wraps that model in ContosoBlazorApplication with one module. Tests assert on positions in
 * these collections, so changing the order of additions here changes what Entities[1], Views[0] or
 * Members[1] refer to. Each call creates new objects, so a test may change the result without
 * affecting other calls.
 */
using System.ComponentModel;
using System.Drawing;
using Contoso.Module;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;

namespace Contoso.Module
{
    /// <summary>
    /// These empty types give members, editors and the module full type names such as
    /// Contoso.Module.Customer. SalesModule is the name reported in ProjectInfo.Modules.
    /// </summary>
    public class Customer { }
    public class OrderLine { }
    public enum OrderStatus { New, Shipped }
    public class SalesModule { }
    public class ContosoStringEditor { }
    public class ContosoGridEditor { }
}

namespace XafModelExtractor.Core.Tests
{
    /// <summary>
    /// Its type name contains Blazor, which is where the reported platform Blazor comes from.
    /// </summary>
    public sealed class ContosoBlazorApplication : XafApplication { }

    /// <summary>
    /// Extension interface whose attributes the schema tests read back: a description, two model
    /// defaults and per-property metadata.
    /// </summary>
    [Description("Contoso options")]
    [ModelDefault("Theme", "Dark")]
    [ModelDefault("PageSize", "25")]
    public interface IModelContosoOptions
    {
        [Description("Colour theme"), Category("Appearance"), DefaultValue("Light"), Localizable(true), Required, ModelPersistentName("theme")]
        string? Theme { get; set; }

        [Browsable(false)]
        int? PageSize { get; set; }

        /// <summary>
        /// Carries no attributes; the schema test expects this Color property to map to the Color
        /// kind.
        /// </summary>
        Color Accent { get; set; }
    }

    /// <summary>
    /// Implementing the extension interface is what puts ContosoOptions among the schema's node
    /// types.
    /// </summary>
    public class ContosoModel : ModelApplication, IModelContosoOptions
    {
        public string? Theme { get; set; }
        public int? PageSize { get; set; }
        public Color Accent { get; set; }
    }

    /// <summary>
    /// Used only through StatusModel by the nullable-enum schema test.
    /// </summary>
    public interface IModelStatusOptions
    {
        OrderStatus? DefaultStatus { get; set; }
    }

    public class StatusModel : ModelApplication, IModelStatusOptions
    {
        public OrderStatus? DefaultStatus { get; set; }
    }

    /// <summary>
    /// Builds a small application model by hand on the stand-in, as a host application would.
    /// </summary>
    internal static class TestModel
    {
        public static ContosoBlazorApplication Create()
        {
            // customerType is shared between Customer's TypeInfo and the Order.Customer member's
            // MemberTypeInfo, which is what makes that member a Reference.
            var customerType = new XafTypeInfo { FullName = "Contoso.Module.Customer", Name = "Customer", IsPersistent = true };
            var customer = new ModelClass { Name = "Contoso.Module.Customer", Caption = "Customer", TypeInfo = customerType, KeyProperty = "Oid" };
            customer.AllMembers.Add(new ModelMember { Name = "Name", Caption = "Name", MemberInfo = new XafMemberInfo { MemberType = typeof(string), IsPersistent = true } });
            // Order carries one member per kind: key Oid hidden from list views, nullable Number
            // with display settings, reference Customer, collection Lines, enum Status, public but
            // non-persistent Total, and Notes without member info.
            var order = new ModelClass
            {
                Name = "Contoso.Module.Order",
                Caption = "Order",
                ImageName = "BO_Order",
                KeyProperty = "Oid",
                DefaultProperty = "Number",
                IsCreatableItem = false,
                TypeInfo = new XafTypeInfo { FullName = "Contoso.Module.Order", Name = "Order", IsPersistent = true },
                AllMembers =
                {
                    new ModelMember { Name = "Oid", MemberInfo = new XafMemberInfo { MemberType = typeof(int), IsKey = true, IsPersistent = true }, IsVisibleInListView = false },
                    new ModelMember { Name = "Number", Caption = "No.", Index = 0, Size = 80, DisplayFormat = "N0", EditMask = "d", PropertyEditorType = typeof(ContosoStringEditor), MemberInfo = new XafMemberInfo { MemberType = typeof(int?), IsPersistent = true } },
                    new ModelMember { Name = "Customer", MemberInfo = new XafMemberInfo { MemberType = typeof(Customer), MemberTypeInfo = customerType, IsPersistent = true } },
                    new ModelMember { Name = "Lines", MemberInfo = new XafMemberInfo { MemberType = typeof(IList<OrderLine>), IsList = true, ListElementType = typeof(OrderLine) } },
                    new ModelMember { Name = "Status", MemberInfo = new XafMemberInfo { MemberType = typeof(OrderStatus), IsPersistent = true } },
                    new ModelMember { Name = "Total", MemberInfo = new XafMemberInfo { MemberType = typeof(decimal), IsPublic = true } },
                    new ModelMember { Name = "Notes" },
                },
            };
            // Note's full name lies under a DevExpress namespace, and the tree test expects it
            // filed as a framework entity under framework/DevExpress.Persistent.
            var note = new ModelClass { Name = "DevExpress.Persistent.BaseImpl.Note", Caption = "Note", TypeInfo = new XafTypeInfo { FullName = "DevExpress.Persistent.BaseImpl.Note", Name = "Note", IsPersistent = true } };

            // Each editor appears twice: as a detail view item, and as the ViewItem of a layout
            // item, from which the layout item's ViewItemId is read.
            var numberEditor = new ModelPropertyEditor { Id = "Number", Caption = "No.", PropertyName = "Number", PropertyEditorType = typeof(ContosoStringEditor) };
            var customerEditor = new ModelPropertyEditor { Id = "Customer", PropertyName = "Customer" };
            var customerGroup = new ModelLayoutGroup { Id = "CustomerGroup", Caption = "Customer" };
            customerGroup.Add(new ModelLayoutViewItem { Id = "Customer", ViewItem = customerEditor });
            // orderGroup holds the Number item and nests customerGroup, giving a two-level layout.
            var orderGroup = new ModelLayoutGroup { Id = "OrderGroup", Caption = "Order", Direction = FlowDirection.Horizontal };
            orderGroup.Add(new ModelLayoutViewItem { Id = "Number", ViewItem = numberEditor, Index = 0, RelativeSize = 50 });
            orderGroup.Add(customerGroup);
            var detailView = new ModelDetailView
            {
                Id = "Order_DetailView",
                Caption = "Order",
                ModelClass = order,
                AllowDelete = false,
                Items = { numberEditor, customerEditor },
                Layout = { orderGroup },
            };
            // The list view links to the detail view and sets non-default values on most settings
            // so each can be checked; the second column keeps its defaults.
            var listView = new ModelListView
            {
                Id = "Order_ListView",
                Caption = "Orders",
                ModelClass = order,
                DetailView = detailView,
                MasterDetailMode = MasterDetailMode.ListViewAndDetailView,
                Criteria = "[Status] = 'New'",
                EditorType = typeof(ContosoGridEditor),
                AllowNew = false,
                Columns =
                {
                    new ModelColumn { Id = "Number", PropertyName = "Number", Caption = "No.", Index = 0, Width = 120, SortIndex = 0, SortOrder = SortOrder.Descending, GroupIndex = 1, AllowEdit = false, DisplayFormat = "N0" },
                    new ModelColumn { Id = "Customer", PropertyName = "Customer" },
                },
            };
            // The dashboard's one item points at the list view.
            var dashboard = new ModelDashboardView { Id = "Sales_Dashboard", Caption = "Sales", Items = { new ModelDashboardViewItem { Id = "Orders", Caption = "Orders", View = listView } } };

            // ordersItem gets a hidden child that opens the detail view for object key 42.
            var ordersItem = new ModelNavigationItem { Id = "Order_ListView", Caption = "Orders", View = listView, Index = 0 };
            ordersItem.Items.Add(new ModelNavigationItem { Id = "NewOrder", Caption = "New order", View = detailView, ObjectKey = "42", Visible = false });
            var model = new ContosoModel
            {
                BOModel = { customer, order, note },
                Views = { listView, detailView, dashboard },
            };
            // The Sales group wraps ordersItem and a dashboard item that has no caption.
            // ordersItem is also the startup item, whose Id becomes the navigation default.
            model.NavigationItems.Items.Add(new ModelNavigationItem { Id = "Sales", Caption = "Sales", ImageName = "Sales", Index = 1, Items = { ordersItem, new ModelNavigationItem { Id = "Sales_Dashboard", View = dashboard } } });
            model.NavigationItems.StartupNavigationItem = ordersItem;
            // Ship sets every action field, while Refresh sets only Id and Category.
            model.ActionDesign!.Actions.Add(new ModelAction { Id = "Ship", Caption = "Ship", ImageName = "Action_Ship", Shortcut = "Ctrl+S", Category = "Edit", TargetObjectType = "Contoso.Module.Order", TargetViewType = ViewType.ListView, TargetViewId = "Order_ListView", SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects });
            model.ActionDesign.Actions.Add(new ModelAction { Id = "Refresh", Category = "View" });
            // The second property registration repeats the first one's element and editor types
            // without an alias or default flag, and the two list registrations also repeat an
            // editor type. The tests expect the property duplicate merged and the list duplicate
            // kept.
            model.EditorDescriptors!.PropertyEditorRegistrations.Add(new EditorTypeRegistration { Alias = "ContosoString", ElementType = typeof(string), EditorType = typeof(ContosoStringEditor), IsDefaultEditor = true });
            model.EditorDescriptors.PropertyEditorRegistrations.Add(new EditorTypeRegistration { ElementType = typeof(string), EditorType = typeof(ContosoStringEditor) });
            model.EditorDescriptors.ListEditorRegistrations.Add(new EditorTypeRegistration { EditorType = typeof(ContosoGridEditor), IsDefaultEditor = true });
            model.EditorDescriptors.ListEditorRegistrations.Add(new EditorTypeRegistration { EditorType = typeof(ContosoGridEditor) });

            // ApplicationName becomes the project name in ProjectInfo.
            var app = new ContosoBlazorApplication { ApplicationName = "Contoso", Model = model };
            app.Modules.Add(new SalesModule());
            return app;
        }
    }
}
