/*
 * Builds a description of the application model's schema from the node types registered for that
 * model. `Extract` clears the enum caches, reads the creator info from the application's model and
 * fills an `XafModelSchema` in a fixed order. First every registered node becomes a `NodeTypeInfo`
 * with its properties and children. Then the enums found along the way are copied into the schema,
 * and last, node names are sorted into quick-reference lists. The fields carry state across those
 * steps, so calls on one instance share them. `_nodesInfo` must be set before children are read,
 * because their key-property lookup scans it.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using XafModelExtractor.Core.Schema;

namespace XafModelExtractor.Core.Extraction;

/// <summary>
/// Extracts complete schema information from XAF's ModelApplicationCreatorInfoBase
/// </summary>
public sealed class SchemaExtractor
{
    /// <summary>
    /// Each enum type already described during this run, so `CollectEnumType` builds its
    /// description once even when many properties use the same enum.
    /// </summary>
    private readonly HashSet<Type> _processedEnums = [];
    /// <summary>
    /// Enum descriptions keyed by full type name, filled while properties are read and copied into
    /// `schema.EnumTypes` once all node types are done.
    /// </summary>
    private readonly Dictionary<string, EnumTypeInfo> _enumTypes = [];
    /// <summary>
    /// Registry captured by `ExtractNodeTypes`; it stays null until the first run and is replaced,
    /// not cleared, on each later run.
    /// </summary>
    private Dictionary<string, ModelNodeInfo>? _nodesInfo;

    /// <summary>
    /// Extracts the schema of every model node type registered for the application's model.
    /// </summary>
    public XafModelSchema Extract(XafApplication application)
    {
        // The extractor may be reused, so enums collected for an earlier application are dropped.
        _processedEnums.Clear();
        _enumTypes.Clear();

        // The cast throws `InvalidCastException` when the model is not a `ModelApplication`;
        // `CreatorInstance` is where the node registry lives.
        var creatorInfo = ((ModelApplication)application.Model).CreatorInstance;
        // The quick-reference lists start empty here and are filled only by `BuildQuickReference`
        // once node types exist.
        var schema = new XafModelSchema
        {
            XafVersion = GetXafVersion(),
            Platform = GetPlatform(application),
            QuickReference = new ModelNodeQuickReference
            {
                BusinessObjects = [],
                Views = [],
                ViewItems = [],
                Navigation = [],
                Actions = [],
                BlazorSpecific = [],
            },
        };

        // Must run before the enum copy and the quick reference, since both read what it produces.
        ExtractNodeTypes(creatorInfo, schema);

        // Assigning by key means a full name already present in `schema.EnumTypes` is overwritten,
        // not duplicated.
        foreach (var (fullName, enumType) in _enumTypes)
        {
            schema.EnumTypes[fullName] = enumType;
        }

        // Runs last because it reads the finished `schema.NodeTypes`.
        BuildQuickReference(schema);
        return schema;
    }

    /// <summary>
    /// Reads the registry by reflection, stores it for child lookups, then converts each entry into
    /// schema form.
    /// </summary>
    private void ExtractNodeTypes(ModelApplicationCreatorInfoBase creatorInfo, XafModelSchema schema)
    {
        // Access the protected NodesInfo property via reflection
        var nodesInfoProp = typeof(ModelApplicationCreatorInfoBase).GetProperty(
            "NodesInfo",
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        // Both a missing property (`nodesInfoProp` null) and a value of another type give null
        // here, and both end in the exception below.
        var nodesInfo = nodesInfoProp?.GetValue(creatorInfo) as Dictionary<string, ModelNodeInfo>;
        if (nodesInfo == null)
        {
            throw new InvalidOperationException("Cannot access NodesInfo from CreatorInfo.");
        }

        // Stored before the loop because `ExtractChildren` looks up key properties in it for every
        // child of every node.
        _nodesInfo = nodesInfo;

        // Iterate all registered node types
        foreach (var (className, nodeInfo) in nodesInfo)
        {
            // Entries are keyed by friendly name, not class name, so two registrations that reduce
            // to the same name keep only the later one; for example, interface `IModelListView`
            // and class `ListViewImpl` both become "ListView".
            var nodeTypeInfo = ExtractNodeTypeInfo(className, nodeInfo);
            schema.NodeTypes[nodeTypeInfo.Name] = nodeTypeInfo;
        }
    }

    /// <summary>
    /// Each name field falls back to the class name when the registration has no base interface;
    /// all helpers called here accept a null interface.
    /// </summary>
    private NodeTypeInfo ExtractNodeTypeInfo(string className, ModelNodeInfo nodeInfo)
    {
        var interfaceType = nodeInfo.BaseInterface;
        var nodeTypeInfo = new NodeTypeInfo
        {
            Name = GetFriendlyNodeName(className, interfaceType),
            XmlName = GetXmlNodeName(className, interfaceType),
            InterfaceName = interfaceType?.Name ?? className,
            InterfaceFullName = interfaceType?.FullName ?? className,
            KeyProperty = nodeInfo.KeyProperty,
            BaseInterfaces = GetBaseInterfaces(interfaceType),
            Description = GetNodeDescription(interfaceType),
            IsListNode = IsListNode(interfaceType),
            ListItemType = GetListItemType(interfaceType),
            ModelDefaults = ExtractModelDefaultAttributes(interfaceType),
        };

        // Extract properties from ValuesInfo (this contains all model properties)
        ExtractProperties(nodeInfo, nodeTypeInfo);

        // Extract children from GetChildrenTypes (this contains all child node types)
        ExtractChildren(nodeInfo, nodeTypeInfo);

        return nodeTypeInfo;
    }

    /// <summary>
    /// One metadata entry per value registered for the node, added in the registry's order.
    /// </summary>
    private void ExtractProperties(ModelNodeInfo nodeInfo, NodeTypeInfo nodeTypeInfo)
    {
        foreach (var valueInfo in nodeInfo.ValuesInfo)
        {
            var metadata = CreatePropertyMetadata(valueInfo, nodeInfo);
            nodeTypeInfo.Properties.Add(metadata);
        }
    }

    /// <summary>
    /// Joins the registry's own facts (type, read-only, localizable, default) with attributes read
    /// from the matching property on the node's interface.
    /// </summary>
    private PropertyMetadata CreatePropertyMetadata(ModelValueInfo valueInfo, ModelNodeInfo nodeInfo)
    {
        var propType = valueInfo.PropertyType;
        // The kind is worked out first because the enum and reference branches below depend on it.
        var typeKind = DeterminePropertyTypeKind(propType, valueInfo.Name);
        var metadata = new PropertyMetadata
        {
            Name = valueInfo.Name,
            XmlName = GetXmlAttributeName(nodeInfo.BaseInterface, valueInfo.Name),
            TypeKind = typeKind,
            TypeName = propType.FullName ?? propType.Name,
            IsRequired = IsRequiredProperty(valueInfo.Name, nodeInfo),
            IsReadOnly = valueInfo.IsReadOnly,
            IsLocalizable = valueInfo.IsLocalizable,
            DefaultValue = GetSerializableDefaultValue(valueInfo.DefaultValue),
            Description = GetPropertyDescription(nodeInfo.BaseInterface, valueInfo.Name),
            Category = GetPropertyCategory(nodeInfo.BaseInterface, valueInfo.Name),
            IsBrowsable = GetIsBrowsable(nodeInfo.BaseInterface, valueInfo.Name),
        };

        // For enum types, capture the enum information (a nullable enum by its underlying type)
        var enumType = Nullable.GetUnderlyingType(propType) ?? propType;
        // `with` makes changed copies, so `metadata` is reassigned rather than edited in place.
        if (typeKind == PropertyTypeKind.Enum && enumType.IsEnum)
        {
            metadata = metadata with
            {
                EnumTypeName = enumType.FullName,
                EnumValues = Enum.GetNames(enumType).ToList()
            };
            // Registers the enum so its full value list appears once in `schema.EnumTypes`.
            CollectEnumType(enumType);
        }

        // For reference types, determine the target
        if (typeKind == PropertyTypeKind.Reference)
        {
            // Only interface types whose names start with "IModel" reach this branch, per
            // `DeterminePropertyTypeKind`.
            metadata = metadata with { ReferenceTarget = DetermineReferenceTarget(propType) };
        }

        return metadata;
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins. A string is classed by its property
    /// name before anything else: "FilterCriteria" gives `Criteria`, "LargeImageName" gives
    /// `ImageName`, "Caption" gives `String`. A nullable property is judged by its underlying type.
    /// </summary>
    private static PropertyTypeKind DeterminePropertyTypeKind(Type propType, string propertyName)
    {
        // Handle nullable types
        var underlyingType = Nullable.GetUnderlyingType(propType) ?? propType;

        // String type - check for special suffixes
        if (underlyingType == typeof(string))
        {
            // Only the suffix counts, so "CriteriaText" stays a plain `String`.
            if (propertyName.EndsWith("Criteria", StringComparison.OrdinalIgnoreCase))
            {
                return PropertyTypeKind.Criteria;
            }
            if (propertyName.EndsWith("ImageName", StringComparison.OrdinalIgnoreCase) ||
                propertyName.Equals("ImageName", StringComparison.OrdinalIgnoreCase))
            {
                return PropertyTypeKind.ImageName;
            }
            return PropertyTypeKind.String;
        }

        // Integer types
        if (underlyingType == typeof(int) || underlyingType == typeof(long) ||
            underlyingType == typeof(short) || underlyingType == typeof(byte))
        {
            // Only these four integer types count; `uint`, `ulong`, `ushort` and `sbyte` fall
            // through to later checks and end as `Complex`.
            return PropertyTypeKind.Integer;
        }

        // Decimal types
        if (underlyingType == typeof(decimal) || underlyingType == typeof(double) ||
            underlyingType == typeof(float))
        {
            return PropertyTypeKind.Decimal;
        }

        // Boolean
        if (underlyingType == typeof(bool))
        {
            return PropertyTypeKind.Boolean;
        }

        // Enum
        if (underlyingType.IsEnum)
        {
            // Tested before the `Type`, reference, colour and font checks, so an enum never lands
            // in those kinds.
            return PropertyTypeKind.Enum;
        }

        // Type reference
        if (typeof(Type).IsAssignableFrom(underlyingType))
        {
            // Matches `System.Type` and any type derived from it.
            return PropertyTypeKind.Type;
        }

        // Model reference (IModel interface type)
        if (IsModelInterface(underlyingType))
        {
            // Reached only for interfaces named with the "IModel" prefix; other interfaces go on
            // to the name checks below.
            return PropertyTypeKind.Reference;
        }

        // Color
        if (underlyingType.Name == "Color" || underlyingType.FullName?.Contains("System.Drawing.Color") == true)
        {
            // The test is by simple name, so any type called `Color` counts, whatever its
            // namespace.
            return PropertyTypeKind.Color;
        }

        // Font
        if (underlyingType.Name == "Font" || underlyingType.FullName?.Contains("System.Drawing.Font") == true)
        {
            return PropertyTypeKind.Font;
        }

        // Default to complex
        return PropertyTypeKind.Complex;
    }

    /// <summary>
    /// A purely name-based test: an interface `IModelFoo` passes, while a class with the same name
    /// does not.
    /// </summary>
    private static bool IsModelInterface(Type type)
    {
        return type.IsInterface && type.Name.StartsWith("IModel", StringComparison.Ordinal);
    }

    /// <summary>
    /// Strips the "IModel" prefix, then maps known names to a path. For example, `IModelClass`
    /// gives "Class" and then "BOModel.Class", and `IModelListView` gives "Views.ListView". An
    /// unmatched name such as `IModelLayoutGroup` comes back stripped, as "LayoutGroup".
    /// </summary>
    private static string? DetermineReferenceTarget(Type propType)
    {
        // Common XAF model references
        var typeName = propType.Name;

        if (typeName.StartsWith("IModel"))
        {
            // Six is the length of "IModel".
            typeName = typeName[6..];
        }

        return typeName switch
        {
            "Class" => "BOModel.Class",
            "Member" => "BOModel.Class.Member",
            "ListView" or "ListViewId" => "Views.ListView",
            "DetailView" or "DetailViewId" => "Views.DetailView",
            "ViewId" or "View" => "Views",
            "Action" => "Actions",
            "NavigationItem" => "NavigationItems",
            _ => typeName
        };
    }

    /// <summary>
    /// Turns each named child slot of the node into a `ChildNodeInfo`, recording its element name,
    /// node type, list flag and key property.
    /// </summary>
    private void ExtractChildren(ModelNodeInfo nodeInfo, NodeTypeInfo nodeTypeInfo)
    {
        // GetChildrenTypes returns Dictionary<string, Type> mapping child name to child type
        var childrenTypes = nodeInfo.GetChildrenTypes();

        foreach (var (childName, childType) in childrenTypes)
        {
            // The child type's own name is the class-name fallback, so `IModelColumns` gives
            // `NodeType` "Columns".
            var childInfo = new ChildNodeInfo
            {
                Name = childName,
                XmlName = childName, // XML element name typically matches the child name
                NodeType = GetFriendlyNodeName(childType.Name, childType),
                IsList = IsListType(childType),
                KeyProperty = GetKeyPropertyForType(nodeInfo, childType),
            };

            nodeTypeInfo.ValidChildren.Add(childInfo);
        }
    }

    /// <summary>
    /// Builds the description of an enum once; later calls for the same type return at once.
    /// </summary>
    private void CollectEnumType(Type enumType)
    {
        if (_processedEnums.Contains(enumType))
        {
            return;
        }

        _processedEnums.Add(enumType);

        // `Convert.ToInt64` throws `OverflowException` for a `ulong`-based enum value above
        // `long.MaxValue`.
        var values = Enum.GetValues(enumType)
            .Cast<object>()
            .Select(v => new EnumValueInfo
            {
                Name = v.ToString()!,
                NumericValue = Convert.ToInt64(v),
                Description = GetEnumValueDescription(enumType, v.ToString()!),
            })
            .ToList();

        var enumInfo = new EnumTypeInfo
        {
            FullName = enumType.FullName!,
            Name = enumType.Name,
            Namespace = enumType.Namespace ?? "",
            Values = values,
            IsFlags = enumType.GetCustomAttribute<FlagsAttribute>() != null,
            Description = GetTypeDescription(enumType),
        };

        // The `!` assumes the enum has a full name; the key matches the one
        // `CreatePropertyMetadata` writes into `EnumTypeName`.
        _enumTypes[enumType.FullName!] = enumInfo;
    }

    #region Helpers

    /// <summary>
    /// `IModelListView` becomes "ListView". With no prefixed interface, "ListViewImpl" becomes
    /// "ListView", and any other class name is kept as it is.
    /// </summary>
    private static string GetFriendlyNodeName(string className, Type? interfaceType)
    {
        // Prefer the interface name, stripped of the "IModel" prefix
        if (interfaceType != null && interfaceType.Name.StartsWith("IModel"))
        {
            return interfaceType.Name[6..]; // Remove "IModel" prefix
        }

        // Fall back to class name, strip "Impl" suffix
        if (className.EndsWith("Impl"))
        {
            return className[..^4];
        }

        return className;
    }

    /// <summary>
    /// Unlike the friendly name, the class-name fallback here keeps any "Impl" suffix.
    /// `IModelColumn` and `IModelListViewColumn` both map to "ColumnInfo".
    /// </summary>
    private static string GetXmlNodeName(string className, Type? interfaceType)
    {
        // XML node names typically match the friendly name without the model prefix
        if (interfaceType != null && interfaceType.Name.StartsWith("IModel"))
        {
            var name = interfaceType.Name[6..]; // Remove "IModel"

            // Some nodes have different XML names
            return name switch
            {
                "Column" => "ColumnInfo",
                "ListViewColumn" => "ColumnInfo",
                _ => name
            };
        }

        return className;
    }

    /// <summary>
    /// `GetInterfaces` on an interface returns every inherited interface, not just direct parents,
    /// filtered here to "IModel" names and given as simple names.
    /// </summary>
    private static List<string> GetBaseInterfaces(Type? interfaceType)
    {
        if (interfaceType == null)
        {
            return [];
        }

        return interfaceType
            .GetInterfaces()
            .Where(i => i.Name.StartsWith("IModel"))
            .Select(i => i.Name)
            .ToList();
    }

    private static string? GetNodeDescription(Type? interfaceType)
    {
        if (interfaceType == null)
        {
            return null;
        }

        var descAttr = interfaceType.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();

        return descAttr?.Description;
    }

    /// <summary>
    /// Matches any generic inherited interface whose definition name begins with "IModelList", such
    /// as `IModelList&lt;T&gt;`.
    /// </summary>
    private static bool IsListNode(Type? interfaceType)
    {
        if (interfaceType == null)
        {
            return false;
        }

        // Check if this is an IModelList-derived interface
        return interfaceType.GetInterfaces().Any(i =>
            i.IsGenericType && i.GetGenericTypeDefinition().Name.StartsWith("IModelList"));
    }

    /// <summary>
    /// Gives the simple name of the first generic argument of the first matching list interface, or
    /// null when the node is not a list.
    /// </summary>
    private static string? GetListItemType(Type? interfaceType)
    {
        if (interfaceType == null)
        {
            return null;
        }

        var listInterface = interfaceType.GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition().Name.StartsWith("IModelList"));

        if (listInterface == null)
        {
            return null;
        }

        var itemType = listInterface.GetGenericArguments().FirstOrDefault();
        return itemType?.Name;
    }

    /// <summary>
    /// Same test as `IsListNode`, applied to a child type that is never null here.
    /// </summary>
    private static bool IsListType(Type type)
    {
        return type.GetInterfaces().Any(i =>
            i.IsGenericType && i.GetGenericTypeDefinition().Name.StartsWith("IModelList"));
    }

    /// <summary>
    /// The node's key property and any property named "Id" count as required whatever their
    /// attributes; otherwise either `Required` attribute marks it.
    /// </summary>
    private static bool IsRequiredProperty(string propertyName, ModelNodeInfo nodeInfo)
    {
        // Key property is always implicitly required
        if (propertyName == nodeInfo.KeyProperty || propertyName == "Id")
        {
            return true;
        }

        // Check for RequiredAttribute on the interface property
        var interfaceType = nodeInfo.BaseInterface;
        if (interfaceType == null)
        {
            return false;
        }

        var propInfo = FindPropertyInHierarchy(interfaceType, propertyName);
        if (propInfo == null)
        {
            return false;
        }

        // Check for [Required] from both XAF and .NET
        var requiredAttr = propInfo.GetCustomAttribute<RequiredAttribute>();
        if (requiredAttr != null)
        {
            return true;
        }

        var dataAnnotationRequired = propInfo.GetCustomAttribute<System.ComponentModel.DataAnnotations.RequiredAttribute>();
        if (dataAnnotationRequired != null)
        {
            return true;
        }

        return false;
    }

    private static string? GetPropertyDescription(Type? interfaceType, string propertyName)
    {
        if (interfaceType == null)
        {
            return null;
        }

        // Search stops at the first match, and `GetInterfaces` returns every inherited interface,
        // so one loop covers the whole hierarchy.
        var propInfo = interfaceType.GetProperty(propertyName);
        if (propInfo == null)
        {
            // Search in parent interfaces
            foreach (var baseInterface in interfaceType.GetInterfaces())
            {
                propInfo = baseInterface.GetProperty(propertyName);
                if (propInfo != null)
                {
                    break;
                }
            }
        }

        if (propInfo == null)
        {
            return null;
        }

        var descAttr = propInfo.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();

        return descAttr?.Description;
    }

    private static string? GetPropertyCategory(Type? interfaceType, string propertyName)
    {
        if (interfaceType == null)
        {
            return null;
        }

        var propInfo = FindPropertyInHierarchy(interfaceType, propertyName);

        if (propInfo == null)
        {
            return null;
        }

        var catAttr = propInfo.GetCustomAttribute<System.ComponentModel.CategoryAttribute>();

        return catAttr?.Category;
    }

    /// <summary>
    /// Returns true when there is no interface, no matching property or no attribute; false only
    /// for an explicit `[Browsable(false)]`.
    /// </summary>
    private static bool GetIsBrowsable(Type? interfaceType, string propertyName)
    {
        if (interfaceType == null)
        {
            return true;
        }

        var prop = FindPropertyInHierarchy(interfaceType, propertyName);

        var browsableAttr = prop?.GetCustomAttribute<System.ComponentModel.BrowsableAttribute>();

        // Default is browsable
        return browsableAttr?.Browsable != false;
    }

    /// <summary>
    /// Primitives, strings and decimals pass through unchanged. Anything else becomes its
    /// `ToString()` text; for example, an enum default becomes its member name.
    /// </summary>
    private static object? GetSerializableDefaultValue(object? value)
    {
        if (value == null)
        {
            return null;
        }

        var type = value.GetType();

        // Simple types that can be serialized as-is
        if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
        {
            return value;
        }

        // For enums and complex types, just return the string representation
        return value.ToString();
    }

    /// <summary>
    /// Finds the registry entry whose base interface is the child type, or has the same simple
    /// name. It takes the first hit in the dictionary's enumeration order, and gives null when
    /// nothing matches or `_nodesInfo` is unset.
    /// </summary>
    private string? GetKeyPropertyForType(ModelNodeInfo parentNodeInfo, Type childType)
    {
        // Look up the NodeInfo for the child type
        if (_nodesInfo == null || childType == null)
        {
            return null;
        }

        foreach (var nodeInfo in _nodesInfo.Values)
        {
            if (nodeInfo.BaseInterface == childType ||
                nodeInfo.BaseInterface?.Name == childType.Name)
            {
                return nodeInfo.KeyProperty;
            }
        }

        return null;
    }

    /// <summary>
    /// Looks the member up by name and reads its `Description` attribute, if any.
    /// </summary>
    private static string? GetEnumValueDescription(Type enumType, string valueName)
    {
        var memberInfo = enumType.GetMember(valueName).FirstOrDefault();
        if (memberInfo == null)
        {
            return null;
        }

        var descAttr = memberInfo.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();
        return descAttr?.Description;
    }

    private static string? GetTypeDescription(Type type)
    {
        var descAttr = type.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();

        return descAttr?.Description;
    }

    /// <summary>
    /// Reports the assembly version of the XAF core assembly, or "Unknown" when it has none.
    /// </summary>
    private static string GetXafVersion()
    {
        // Get version from DevExpress.ExpressApp assembly
        var xafAssembly = typeof(XafApplication).Assembly;
        return xafAssembly.GetName().Version?.ToString() ?? "Unknown";
    }

    private static string GetPlatform(XafApplication application)
    {
        // Try to determine platform from the application type or assembly
        var appType = application.GetType();
        // The full type name of the application class is tested; "Blazor" is checked before "Win"
        // and "Web", and the first substring match decides.
        var fullName = appType.FullName ?? appType.Name;

        // For example, an application class in a namespace ending ".Blazor.Server" gives "Blazor"
        // even if "Win" also appears in the name.
        if (fullName.Contains("Blazor", StringComparison.OrdinalIgnoreCase))
        {
            return "Blazor";
        }

        if (fullName.Contains("Win", StringComparison.OrdinalIgnoreCase))
        {
            return "WinForms";
        }

        if (fullName.Contains("Web", StringComparison.OrdinalIgnoreCase))
        {
            return "WebForms";
        }

        return "Unknown";
    }

    /// <summary>
    /// Files node names into lists by substrings in the name; only the Blazor test also reads the
    /// interface name and an extension flag.
    /// </summary>
    private static void BuildQuickReference(XafModelSchema schema)
    {
        var quickRef = schema.QuickReference;

        // Identify Blazor-specific nodes
        foreach (var info in schema.NodeTypes.Values)
        {
            // This test ignores case, while all the name tests below are ordinal and
            // case-sensitive.
            if (info.IsBlazorExtension || info.InterfaceFullName.Contains("Blazor", StringComparison.OrdinalIgnoreCase))
            {
                quickRef.BlazorSpecific.Add(info.Name);
            }

            // The other lists follow the concern that the node's name shows; a name may fall into
            // more than one.
            if (ContainsAny(info.Name, "BOModel", "Class", "Member"))
            {
                // "BOModel", "Class" and "Member" all match here; "ClassActions" would also land
                // under Actions.
                quickRef.BusinessObjects.Add(info.Name);
            }

            // Only the ending counts: "DetailView" is a view, while "ListViewColumn" is not, and
            // goes under ViewItems instead.
            if (info.Name.EndsWith("View", StringComparison.Ordinal) || info.Name.EndsWith("Views", StringComparison.Ordinal))
            {
                quickRef.Views.Add(info.Name);
            }

            if (ContainsAny(info.Name, "ViewItem", "PropertyEditor", "Column", "Layout"))
            {
                quickRef.ViewItems.Add(info.Name);
            }

            if (info.Name.Contains("Navigation", StringComparison.Ordinal))
            {
                quickRef.Navigation.Add(info.Name);
            }

            if (info.Name.Contains("Action", StringComparison.Ordinal))
            {
                quickRef.Actions.Add(info.Name);
            }
        }
    }

    /// <summary>
    /// True as soon as one part occurs in the name with an exact-case match.
    /// </summary>
    private static bool ContainsAny(string name, params string[] parts)
    {
        return parts.Any(part => name.Contains(part, StringComparison.Ordinal));
    }

    /// <summary>
    /// Finds a property in an interface or its parent interfaces
    /// </summary>
    private static PropertyInfo? FindPropertyInHierarchy(Type interfaceType, string propertyName)
    {
        // Callers already pass a non-null interface; this guard returns null if one does not.
        if (interfaceType == null)
        {
            return null;
        }

        // Check the interface itself
        var prop = interfaceType.GetProperty(propertyName);
        if (prop != null)
        {
            return prop;
        }

        // Check base interfaces
        foreach (var baseInterface in interfaceType.GetInterfaces())
        {
            prop = baseInterface.GetProperty(propertyName);
            if (prop != null)
            {
                return prop;
            }
        }

        return null;
    }

    /// <summary>
    /// Extracts all [ModelDefault] attributes from an interface and its base interfaces
    /// </summary>
    private static Dictionary<string, string>? ExtractModelDefaultAttributes(Type? interfaceType)
    {
        // Reads `ModelDefault` attributes set on the interface types themselves, not on their
        // properties, with `inherit` false. The first value seen for a property name wins, and the
        // node's own interface comes first. Returns null instead of an empty dictionary.
        if (interfaceType == null)
        {
            return null;
        }

        var defaults = new Dictionary<string, string>();

        // Collect from the interface itself and all its base interfaces
        var interfacesToCheck = new List<Type> { interfaceType };
        interfacesToCheck.AddRange(interfaceType.GetInterfaces());

        foreach (var iface in interfacesToCheck)
        {
            var attrs = iface.GetCustomAttributes(typeof(ModelDefaultAttribute), false);
            foreach (ModelDefaultAttribute attr in attrs)
            {
                // More derived interfaces override base ones, so only add if not already present
                if (!defaults.ContainsKey(attr.PropertyName))
                {
                    defaults[attr.PropertyName] = attr.PropertyValue;
                }
            }
        }

        // Null keeps nodes with no defaults distinct from an empty map in the output.
        return defaults.Count > 0 ? defaults : null;
    }

    /// <summary>
    /// Gets the XML attribute name for a property, considering [ModelPersistentName] attributes
    /// </summary>
    private static string GetXmlAttributeName(Type? interfaceType, string propertyName)
    {
        // With no interface or no matching property, the XML attribute name is the property name
        // itself.
        if (interfaceType == null)
        {
            return propertyName;
        }

        var propInfo = FindPropertyInHierarchy(interfaceType, propertyName);
        if (propInfo == null)
        {
            return propertyName;
        }

        // A `ModelPersistentName` attribute renames the property as stored in XML; without one,
        // the property name is used.
        var persistentNameAttr = propInfo.GetCustomAttribute<ModelPersistentNameAttribute>();
        return persistentNameAttr?.Name ?? propertyName;
    }

    #endregion
}
