// Stand-in for the XAF framework's type information: plain settable descriptions of a business
// class and of its members.
namespace DevExpress.ExpressApp.DC;

public interface ITypeInfo
{
    string FullName { get; }
    string Name { get; }
    bool IsPersistent { get; }
}

public interface IMemberInfo
{
    Type MemberType { get; }
    ITypeInfo? MemberTypeInfo { get; }
    Type? ListElementType { get; }
    bool IsKey { get; }
    bool IsList { get; }
    bool IsAssociation { get; }
    bool IsPersistent { get; }
    bool IsPublic { get; }
}

/// <summary>
/// Set by hand here, starting empty or false, whereas XAF fills type info by reflecting over the
/// class.
/// </summary>
public class XafTypeInfo : ITypeInfo
{
    public string FullName { get; set; } = "";
    public string Name { get; set; } = "";
    public bool IsPersistent { get; set; }
}

public class XafMemberInfo : IMemberInfo
{
    public Type MemberType { get; set; } = typeof(object);
    public ITypeInfo? MemberTypeInfo { get; set; }
    public Type? ListElementType { get; set; }
    public bool IsKey { get; set; }
    public bool IsList { get; set; }
    public bool IsAssociation { get; set; }
    public bool IsPersistent { get; set; }
    public bool IsPublic { get; set; }
}
