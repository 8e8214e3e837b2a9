/*
 * Walks the application's effective model once and copies it into a single ExtractedModel of plain
 * info objects. Extract creates the result and hands it to one section method after another:
 * entities with their members, views, the navigation tree, editor registrations and actions. Each
 * section appends to its own collection on that shared result, and navigation assigns a single
 * property. View, layout and navigation data are nested, so detail view layout groups and
 * navigation items are built by recursive helpers. Every section method is protected virtual, so a
 * subclass can replace one section while keeping the rest of the walk.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.SystemModule;
using XafModelExtractor.Core.Runtime;

namespace XafModelExtractor.Core.Extraction;

/// <summary>
/// Extracts runtime data from an XAF application's effective model.
/// </summary>
public class RuntimeDataExtractor
{
    /// <summary>
    /// Extracts runtime data from the application's effective model.
    /// </summary>
    public virtual ExtractedModel Extract(XafApplication application)
    {
        var currentModel = application.Model;
        // One result object is filled in place by every section below, so a section method only
        // appends to it or assigns a property of it.
        var result = new ExtractedModel();
        
        // Extract entities
        ExtractEntities(currentModel.BOModel, result);
        
        // Extract views
        ExtractViews(currentModel.Views, result);
        
        // Extract navigation
        if (currentModel is IModelApplicationNavigationItems navModel)
        {
            // Navigation is read only when the model also implements
            // IModelApplicationNavigationItems; otherwise the result's Navigation is left as
            // ExtractedModel sets it.
            ExtractNavigation(navModel.NavigationItems, result);
        }
        
        // Extract editors
        ExtractEditors(currentModel, result);
        
        // Extract actions
        ExtractActions(currentModel.ActionDesign?.Actions, result);
        
        // ActionDesign may be null, in which case a null is passed on and ExtractActions returns
        // without adding anything.
        return result;
    }

    /// <summary>
    /// Extracts entity information from the BOModel.
    /// </summary>
    protected virtual void ExtractEntities(IModelBOModel boModel, ExtractedModel extractedModel)
    {
        foreach (IModelClass modelClass in boModel)
        {
            // Every class in the business object model becomes one entity, in enumeration order,
            // with no filtering.
            var entity = ExtractEntityInfo(modelClass);
            extractedModel.Entities.Add(entity);
        }
    }

    /// <summary>
    /// Extracts information from a single IModelClass.
    /// </summary>
    protected virtual EntityInfo ExtractEntityInfo(IModelClass modelClass)
    {
        // TypeInfo may be null; the initializer then falls back to the model class name for both
        // type names and treats the entity as not persistent.
        var typeInfo = modelClass.TypeInfo;
        
        var entity = new EntityInfo
        {
            Id = modelClass.Name,
            FullTypeName = typeInfo?.FullName ?? modelClass.Name,
            TypeName = typeInfo?.Name ?? modelClass.Name,
            Caption = modelClass.Caption,
            ImageName = modelClass.ImageName,
            KeyProperty = modelClass.KeyProperty,
            DefaultProperty = modelClass.DefaultProperty,
            IsPersistent = typeInfo?.IsPersistent ?? false,
            IsCreatableItem = modelClass.IsCreatableItem
        };
        
        // Extract members
        foreach (IModelMember modelMember in modelClass.AllMembers)
        {
            var member = ExtractMemberInfo(modelMember);
            // Members are appended in AllMembers order; the member Index value is copied but not
            // used for sorting.
            entity.Members.Add(member);
        }
        
        return entity;
    }

    /// <summary>
    /// Extracts information from a single IModelMember.
    /// </summary>
    protected virtual EntityMemberInfo ExtractMemberInfo(IModelMember modelMember)
    {
        var memberInfo = modelMember.MemberInfo;
        var memberType = memberInfo?.MemberType;
        
        // Determine member type kind
        var typeKind = DetermineMemberTypeKind(memberInfo, memberType);
        
        // Extract visibility
        var isVisible = modelMember.IsVisibleInListView ?? true;
        
        // IsVisible reflects only list view visibility, and an unset value counts as visible.
        // TypeName prefers the full name, then the short name, then "Unknown" when no member info
        // exists.
        var member = new EntityMemberInfo
        {
            Name = modelMember.Name,
            Caption = modelMember.Caption,
            TypeName = memberType?.FullName ?? memberType?.Name ?? "Unknown",
            TypeKind = typeKind,
            IsKey = memberInfo?.IsKey ?? false,
            IsVisible = isVisible,
            PropertyEditorType = modelMember.PropertyEditorType?.FullName,
            DisplayFormat = modelMember.DisplayFormat,
            EditMask = modelMember.EditMask,
            Index = modelMember.Index,
            Size = modelMember.Size
        };
        
        // Set element type for collections and references
        if (typeKind == MemberTypeKind.Collection)
        {
            // A collection without a known element type is returned as built above, with
            // ElementType left unset.
            if (memberInfo?.ListElementType != null)
            {
                // The member is rebuilt rather than modified, copying each earlier value and
                // adding ElementType; a property added to EntityMemberInfo must be added here and
                // in the reference branch, or it is dropped for collections and references.
                member = new EntityMemberInfo
                {
                    Name = member.Name,
                    Caption = member.Caption,
                    TypeName = member.TypeName,
                    TypeKind = member.TypeKind,
                    IsKey = member.IsKey,
                    IsVisible = member.IsVisible,
                    PropertyEditorType = member.PropertyEditorType,
                    DisplayFormat = member.DisplayFormat,
                    EditMask = member.EditMask,
                    Index = member.Index,
                    Size = member.Size,
                    ElementType = memberInfo.ListElementType.FullName
                };
            }
        }
        else if (typeKind == MemberTypeKind.Reference)
        {
            // For references the ElementType is the member's own type, so it normally equals
            // TypeName.
            if (memberType != null)
            {
                member = new EntityMemberInfo
                {
                    Name = member.Name,
                    Caption = member.Caption,
                    TypeName = member.TypeName,
                    TypeKind = member.TypeKind,
                    IsKey = member.IsKey,
                    IsVisible = member.IsVisible,
                    PropertyEditorType = member.PropertyEditorType,
                    DisplayFormat = member.DisplayFormat,
                    EditMask = member.EditMask,
                    Index = member.Index,
                    Size = member.Size,
                    ElementType = memberType.FullName
                };
            }
        }
        
        return member;
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins. For example, a list of persistent
    /// objects is Collection, not Reference, and a public non-persistent enum property is Enum, not
    /// Calculated.
    /// </summary>
    private static MemberTypeKind DetermineMemberTypeKind(IMemberInfo? memberInfo, Type? memberType)
    {
        if (memberInfo == null || memberType == null)
        {
            // Without member info or a type, nothing can be inspected, so the kind defaults to
            // Value.
            return MemberTypeKind.Value;
        }
        
        // Collection
        if (memberInfo.IsList)
        {
            return MemberTypeKind.Collection;
        }
        
        // Association/Reference
        if (memberInfo.MemberTypeInfo?.IsPersistent == true || memberInfo.IsAssociation)
        {
            // A member counts as a reference either when its type is persistent or when it is an
            // association, so an association to a non-persistent type also lands here.
            return MemberTypeKind.Reference;
        }
        
        // Enum
        if (memberType.IsEnum)
        {
            return MemberTypeKind.Enum;
        }
        
        // Calculated (non-persistent but has a getter)
        if (!memberInfo.IsPersistent && memberInfo.IsPublic)
        {
            // Reached only by non-list, non-reference, non-enum members. A public non-persistent
            // string property becomes Calculated, while a persistent public string falls through
            // to Value.
            return MemberTypeKind.Calculated;
        }
        
        // Default value
        return MemberTypeKind.Value;
    }

    /// <summary>
    /// Extracts information from the IModelApplication's Views.
    /// </summary>
    protected virtual void ExtractViews(IModelViews views, ExtractedModel extractedModel)
    {
        foreach (IModelView modelView in views)
        {
            var view = ExtractViewInfo(modelView);
            // ExtractViewInfo returns null for view kinds it does not handle; those views are
            // skipped rather than added as empty entries.
            if (view != null)
            {
                extractedModel.Views.Add(view);
            }
        }
    }

    /// <summary>
    /// Extracts information from an IModelView (IModelListView, IModelDetailView, or IModelDashboardView).
    /// </summary>
    protected virtual ViewInfo? ExtractViewInfo(IModelView view)
    {
        // The patterns are tested top to bottom and the first interface the view implements
        // decides the mapping; any other kind maps to null.
        return view switch
        {
            IModelListView listView => ExtractListViewInfo(listView),
            IModelDetailView detailView => ExtractDetailViewInfo(detailView),
            IModelDashboardView dashboardView => ExtractDashboardViewInfo(dashboardView),
            _ => null
        };
    }

    /// <summary>
    /// Extracts information from an IModelListView.
    /// </summary>
    protected virtual ListViewInfo ExtractListViewInfo(IModelListView listView)
    {
        // Enum settings such as MasterDetailMode are stored as their names, and Criteria is copied
        // as the raw criteria string.
        var exportedView = new ListViewInfo
        {
            Id = listView.Id,
            EntityId = listView.ModelClass?.Name,
            Caption = listView.Caption,
            ImageName = listView.ImageName,
            AllowEdit = listView.AllowEdit,
            AllowNew = listView.AllowNew,
            AllowDelete = listView.AllowDelete,
            DetailViewId = listView.DetailView?.Id,
            MasterDetailMode = listView.MasterDetailMode.ToString(),
            Criteria = listView.Criteria,
            EditorType = listView.EditorType?.FullName
        };
        
        // Extract columns
        if (listView.Columns != null)
        {
            foreach (IModelColumn column in listView.Columns)
            {
                var columnInfo = ExtractColumnInfo(column);
                // Columns keep the model's enumeration order.
                exportedView.Columns.Add(columnInfo);
            }
        }
        
        return exportedView;
    }

    /// <summary>
    /// Extracts information from an IModelColumn.
    /// </summary>
    protected virtual ColumnInfo ExtractColumnInfo(IModelColumn column)
    {
        // SortOrder is stored by name; SortIndex and GroupIndex are copied unchanged.
        return new ColumnInfo
        {
            Id = column.Id,
            PropertyName = column.PropertyName,
            Caption = column.Caption,
            Index = column.Index,
            Width = column.Width,
            SortIndex = column.SortIndex,
            SortOrder = column.SortOrder.ToString(),
            GroupIndex = column.GroupIndex,
            AllowEdit = column.AllowEdit,
            PropertyEditorType = column.PropertyEditorType?.FullName,
            DisplayFormat = column.DisplayFormat
        };
    }

    /// <summary>
    /// Extracts information from an IModelDetailView.
    /// </summary>
    protected virtual DetailViewInfo ExtractDetailViewInfo(IModelDetailView detailView)
    {
        var exportedView = new DetailViewInfo
        {
            Id = detailView.Id,
            EntityId = detailView.ModelClass?.Name,
            Caption = detailView.Caption,
            ImageName = detailView.ImageName,
            AllowEdit = detailView.AllowEdit,
            AllowNew = detailView.AllowNew,
            AllowDelete = detailView.AllowDelete
        };
        
        // Extract view items
        if (detailView.Items != null)
        {
            foreach (IModelViewItem viewItem in detailView.Items)
            {
                var itemInfo = ExtractViewItemInfo(viewItem);
                // Items keep model order and are built from the items collection, separately from
                // the layout tree below, which refers to them by id.
                exportedView.Items.Add(itemInfo);
            }
        }
        
        // Extract layout
        if (detailView.Layout != null)
        {
            // The layout root has no model id of its own here, so it gets the fixed id "Main", and
            // the layout's top-level children become its groups and items.
            var layoutGroupInfo = new LayoutGroupInfo
            {
                Id = "Main"
            };
            ExtractLayoutChildren(detailView.Layout, layoutGroupInfo);
            // The view is rebuilt to attach the layout. IsDefault and DefaultFocusedItem were
            // never set above, so they carry default values, and the same Items list instance is
            // reused.
            exportedView = new DetailViewInfo
            {
                Id = exportedView.Id,
                EntityId = exportedView.EntityId,
                Caption = exportedView.Caption,
                ImageName = exportedView.ImageName,
                IsDefault = exportedView.IsDefault,
                AllowEdit = exportedView.AllowEdit,
                AllowNew = exportedView.AllowNew,
                AllowDelete = exportedView.AllowDelete,
                DefaultFocusedItem = exportedView.DefaultFocusedItem,
                Items = exportedView.Items,
                Layout = layoutGroupInfo
            };
        }
        
        return exportedView;
    }

    /// <summary>
    /// Extracts information from an IModelViewItem.
    /// </summary>
    protected virtual ViewItemInfo ExtractViewItemInfo(IModelViewItem item)
    {
        // ItemType is the runtime class name with every occurrence of "Model" removed, not just a
        // prefix; a class named "ModelPropertyEditor" yields "PropertyEditor".
        var itemInfo = new ViewItemInfo
        {
            Id = item.Id,
            ItemType = item.GetType().Name.Replace("Model", ""),
            Caption = item.Caption
        };
        
        // Only property editor items also get PropertyName and PropertyEditorType; other item
        // kinds keep just id, type and caption.
        if (item is IModelPropertyEditor propertyEditor)
        {
            itemInfo = new ViewItemInfo
            {
                Id = itemInfo.Id,
                ItemType = itemInfo.ItemType,
                Caption = itemInfo.Caption,
                PropertyName = propertyEditor.PropertyName,
                PropertyEditorType = propertyEditor.PropertyEditorType?.FullName
            };
        }
        
        return itemInfo;
    }

    /// <summary>
    /// Extracts layout children (groups and view items) recursively.
    /// </summary>
    protected virtual void ExtractLayoutChildren(System.Collections.IEnumerable children, LayoutGroupInfo parent)
    {
        // Children that are neither layout groups nor layout view items are skipped, so other
        // layout element kinds do not appear in the result.
        foreach (var child in children)
        {
            if (child is IModelLayoutGroup modelGroup)
            {
                var group = new LayoutGroupInfo
                {
                    Id = modelGroup.Id,
                    Caption = modelGroup.Caption,
                    Direction = modelGroup.Direction.ToString()
                };
                
                // Recursively process nested items
                ExtractLayoutChildren(modelGroup, group);
                
                // A group is attached only after its whole subtree has been filled, and the
                // recursion goes as deep as the groups are nested.
                parent.Groups.Add(group);
            }
            else if (child is IModelLayoutViewItem modelViewItem)
            {
                // ViewItemId is null when the layout item points at no view item, so it can't
                // always be matched to an entry in the view's Items.
                var item = new LayoutItemInfo
                {
                    Id = modelViewItem.Id,
                    ViewItemId = modelViewItem.ViewItem?.Id,
                    Index = modelViewItem.Index,
                    RelativeSize = modelViewItem.RelativeSize
                };
                
                parent.Items.Add(item);
            }
        }
    }

    /// <summary>
    /// Extracts information from an IModelDashboardView.
    /// </summary>
    protected virtual DashboardViewInfo ExtractDashboardViewInfo(IModelDashboardView dashboardView)
    {
        // Dashboards have no entity, so only id, caption and image are copied before the items.
        var exportedView = new DashboardViewInfo
        {
            Id = dashboardView.Id,
            Caption = dashboardView.Caption,
            ImageName = dashboardView.ImageName
        };
        
        // Extract dashboard items
        if (dashboardView.Items != null)
        {
            foreach (IModelViewItem item in dashboardView.Items)
            {
                // Only dashboard view items are kept; any other item kind in the collection is
                // ignored.
                if (item is IModelDashboardViewItem dashboardItem)
                {
                    var dashboardItemInfo = new DashboardItemInfo
                    {
                        Id = dashboardItem.Id,
                        ViewId = dashboardItem.View?.Id,
                        Caption = dashboardItem.Caption
                    };
                    
                    exportedView.Items.Add(dashboardItemInfo);
                }
            }
        }
        
        return exportedView;
    }

    /// <summary>
    /// Extracts information from the application's navigation model.
    /// </summary>
    protected virtual void ExtractNavigation(IModelRootNavigationItems rootNavItems, ExtractedModel extractedModel)
    {
        if (rootNavItems == null)
        {
            // With no navigation root the result's Navigation property is not assigned at all.
            return;
        }
        
        var navInfo = new NavigationInfo
        {
            DefaultItemId = rootNavItems.StartupNavigationItem?.Id
        };
        
        // Extract navigation items
        if (rootNavItems.Items != null)
        {
            foreach (IModelNavigationItem navItem in rootNavItems.Items)
            {
                // Top-level entries become groups without a view id or object key, while
                // everything below them is stored as NavigationItemInfo through the recursive
                // helper.
                var item = new NavigationGroupInfo
                {
                    Id = navItem.Id,
                    Caption = navItem.Caption,
                    ImageName = navItem.ImageName,
                    Index = navItem.Index,
                    IsVisible = navItem.Visible
                };
                
                ExtractNavigationChildren(navItem, item.Items);
                
                navInfo.Groups.Add(item);
            }
        }
        
        // Assign to extracted model
        extractedModel.Navigation = navInfo;
    }

    /// <summary>
    /// Depth-first recursion: each item's children are filled before the item is appended, so the
    /// output mirrors the model's tree and order.
    /// </summary>
    private void ExtractNavigationChildren(IModelNavigationItem parent, List<NavigationItemInfo> items)
    {
        if (parent.Items == null)
        {
            return;
        }
        
        foreach (IModelNavigationItem navItem in parent.Items)
        {
            var item = new NavigationItemInfo
            {
                Id = navItem.Id,
                Caption = navItem.Caption,
                ImageName = navItem.ImageName,
                ViewId = navItem.View?.Id,
                ObjectKey = navItem.ObjectKey,
                Index = navItem.Index,
                IsVisible = navItem.Visible
            };
            
            ExtractNavigationChildren(navItem, item.Items);
            
            items.Add(item);
        }
    }

    /// <summary>
    /// Extracts information about registered editors (IModelSources.EditorDescriptors).
    /// </summary>
    protected virtual void ExtractEditors(IModelApplication model, ExtractedModel extractedModel)
    {
        // Editor registrations are reached through IModelSources; a model that does not implement
        // it contributes no editors.
        if (model is not IModelSources sources)
        {
            return;
        }
        
        var editorDescriptors = sources.EditorDescriptors;
        if (editorDescriptors == null)
        {
            return;
        }
        
        // Extract property editors from the EditorDescriptors collection
        var propertyEditorRegistrations = editorDescriptors.PropertyEditorRegistrations;
        if (propertyEditorRegistrations != null)
        {
            var processed = new HashSet<string>();
            foreach (IEditorTypeRegistration reg in propertyEditorRegistrations)
            {
                // Duplicates are detected by element type plus editor type. A null type
                // concatenates as an empty string, so two registrations with no element type and
                // the same editor type both yield a key like "_Editor", and only the first is
                // kept.
                var key = reg.ElementType?.FullName + "_" + reg.EditorType?.FullName;
                if (!processed.Contains(key))
                {
                    processed.Add(key);
                    // Only the first registration for a key is recorded, so its alias and default
                    // flag win over later duplicates.
                    var propEditor = new PropertyEditorInfo
                    {
                        Alias = reg.Alias ?? reg.EditorType?.Name ?? "Unknown",
                        ForType = reg.ElementType?.FullName ?? "Unknown",
                        EditorType = reg.EditorType?.FullName ?? "Unknown",
                        IsDefault = reg.IsDefaultEditor
                    };
                    extractedModel.PropertyEditors.Add(propEditor);
                }
            }
        }
        
        // Extract list editors from the EditorDescriptors collection
        var listEditorRegistrations = editorDescriptors.ListEditorRegistrations;
        if (listEditorRegistrations != null)
        {
            // List editors are not deduplicated, and their Alias is always the editor type's short
            // name rather than the registration alias.
            foreach (IEditorTypeRegistration reg in listEditorRegistrations)
            {
                var listEditor = new ListEditorInfo
                {
                    Alias = reg.EditorType?.Name ?? "Unknown",
                    EditorType = reg.EditorType?.FullName ?? "Unknown",
                    IsDefault = reg.IsDefaultEditor
                };
                extractedModel.ListEditors.Add(listEditor);
            }
        }
    }

    /// <summary>
    /// Extracts information from the application's Actions model.
    /// </summary>
    protected virtual void ExtractActions(IModelActions? actions, ExtractedModel extractedModel)
    {
        if (actions == null)
        {
            // A missing action collection leaves the Actions list unchanged.
            return;
        }
        
        foreach (IModelAction modelAction in actions)
        {
            // TargetViewType and SelectionDependencyType are stored by enum name, while
            // TargetObjectType and TargetViewId are copied as the model holds them.
            var action = new ActionInfo
            {
                Id = modelAction.Id,
                Caption = modelAction.Caption,
                ImageName = modelAction.ImageName,
                Shortcut = modelAction.Shortcut,
                Category = modelAction.Category,
                TargetObjectType = modelAction.TargetObjectType,
                TargetViewType = modelAction.TargetViewType.ToString(),
                TargetViewId = modelAction.TargetViewId,
                SelectionDependencyType = modelAction.SelectionDependencyType.ToString()
            };
            
            extractedModel.Actions.Add(action);
        }
    }
}
