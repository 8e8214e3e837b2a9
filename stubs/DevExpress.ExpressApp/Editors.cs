// Stand-in for the XAF framework's editor registrations: plain lists that a caller fills by hand.
namespace DevExpress.ExpressApp.Editors;

public interface IEditorTypeRegistration
{
    string? Alias { get; }
    Type? ElementType { get; }
    Type? EditorType { get; }
    bool IsDefaultEditor { get; }
}

public class EditorTypeRegistration : IEditorTypeRegistration
{
    public string? Alias { get; set; }
    public Type? ElementType { get; set; }
    public Type? EditorType { get; set; }
    public bool IsDefaultEditor { get; set; }
}

public class EditorDescriptors
{
    public List<IEditorTypeRegistration> PropertyEditorRegistrations { get; } = new();

    public List<IEditorTypeRegistration> ListEditorRegistrations { get; } = new();
}
