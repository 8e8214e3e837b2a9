// Stand-in for the XAF framework's model creator: it describes each model node interface that a
// model reaches, computed by reflection over the interfaces.
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Model.Core;

public class ModelApplicationCreatorInfoBase
{
    /// <summary>
    /// Registers every model node interface that the root's node objects implement (the caller's
    /// extension interfaces among them) and each interface that those reach through their child
    /// nodes and list item types.
    /// </summary>
    public ModelApplicationCreatorInfoBase(object root) => AddNode(root);

    /// <summary>Node descriptions keyed by the full name of their interface.</summary>
    protected Dictionary<string, ModelNodeInfo> NodesInfo { get; } = new();

    private void AddNode(object? node)
    {
        if (node == null) return;
        foreach (var type in node.GetType().GetInterfaces().Where(ModelNodeInfo.IsNodeInterface))
        {
            AddType(type);
            foreach (var child in type.GetProperties().Where(ModelNodeInfo.IsChild))
                AddNode(child.GetValue(node));
        }
        if (node is IEnumerable items)
            foreach (var item in items) AddNode(item);
    }

    private void AddType(Type type)
    {
        if (NodesInfo.ContainsKey(type.FullName!)) return;
        var info = NodesInfo[type.FullName!] = new ModelNodeInfo(type);
        foreach (var childType in info.GetChildrenTypes().Values)
            AddType(childType);
        var list = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IModelList<>));
        if (list != null) AddType(list.GetGenericArguments()[0]);
    }
}

public sealed class ModelNodeInfo
{
    private readonly Dictionary<string, Type> _children;

    public ModelNodeInfo(Type baseInterface)
    {
        BaseInterface = baseInterface;
        var properties = baseInterface.GetInterfaces().Where(IsNodeInterface).Prepend(baseInterface)
            .SelectMany(i => i.GetProperties())
            .DistinctBy(p => p.Name)
            .ToList();
        _children = properties.Where(IsChild).ToDictionary(p => p.Name, p => p.PropertyType);
        ValuesInfo = properties.Where(p => !_children.ContainsKey(p.Name)).Select(p => new ModelValueInfo(p)).ToList();
        KeyProperty = properties.Any(p => p.Name == "Id") ? "Id" : properties.Any(p => p.Name == "Name") ? "Name" : null;
    }

    public Type BaseInterface { get; }

    public string? KeyProperty { get; }

    /// <summary>The node's values: its properties, inherited ones included, less its child nodes.</summary>
    public List<ModelValueInfo> ValuesInfo { get; }

    /// <summary>Child node name to the child's node interface, for get-only node and list properties.</summary>
    public Dictionary<string, Type> GetChildrenTypes() => new(_children);

    internal static bool IsNodeInterface(Type type) =>
        type.IsInterface && !type.IsGenericType && type.Name.StartsWith("IModel", StringComparison.Ordinal);

    internal static bool IsChild(PropertyInfo property) => !property.CanWrite && IsNodeInterface(property.PropertyType);
}

public sealed class ModelValueInfo(PropertyInfo property)
{
    public string Name { get; } = property.Name;
    public Type PropertyType { get; } = property.PropertyType;
    public bool IsReadOnly { get; } = !property.CanWrite;
    public bool IsLocalizable { get; } = property.GetCustomAttribute<LocalizableAttribute>()?.IsLocalizable == true;
    public object? DefaultValue { get; } = property.GetCustomAttribute<DefaultValueAttribute>()?.Value;
}
