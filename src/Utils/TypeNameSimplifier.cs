namespace XafModelExtractor.Core.Utils;

/// <summary>
/// Shortens CLR type names to the form a reader would write.
/// </summary>
public static class TypeNameSimplifier
{
    /// <summary>
    /// Drops namespaces and assembly qualifiers, also inside generic arguments, and writes generics
    /// as in C#: "System.Nullable`1[[System.Int32, System.Private.CoreLib, ...]]" gives "Int32?",
    /// "System.Collections.Generic.IList`1[[Contoso.Module.Order, Contoso.Module, ...]]" gives
    /// "IList&lt;Order&gt;". A name with no dot comes back unchanged.
    /// </summary>
    public static string Simplify(string typeName)
    {
        if (!typeName.Contains('.'))
        {
            return typeName;
        }

        var name = typeName.Trim();
        var comma = IndexOfTopLevel(name, ',', 0);
        if (comma >= 0)
        {
            // Assembly qualifier
            name = name[..comma];
        }

        var tick = name.IndexOf('`');
        if (tick < 0)
        {
            return name[(name.LastIndexOf('.') + 1)..];
        }

        var baseName = name[..tick];
        baseName = baseName[(baseName.LastIndexOf('.') + 1)..];
        var open = name.IndexOf('[', tick);
        if (open < 0 || open + 1 >= name.Length || name[open + 1] == ']')
        {
            return baseName;
        }

        var close = IndexOfTopLevel(name, ']', open + 1);
        var arguments = new List<string>();
        for (var start = open + 1; start < close;)
        {
            var end = IndexOfTopLevel(name, ',', start);
            if (end < 0 || end > close)
            {
                end = close;
            }

            var argument = name[start..end].Trim();
            if (argument.StartsWith('[') && argument.EndsWith(']'))
            {
                argument = argument[1..^1];
            }

            arguments.Add(Simplify(argument));
            start = end + 1;
        }

        var suffix = name[(close + 1)..];
        return baseName == "Nullable" && arguments.Count == 1
            ? arguments[0] + "?" + suffix
            : $"{baseName}<{string.Join(", ", arguments)}>{suffix}";
    }

    /// <summary>
    /// Finds the character outside any brackets opened from the start index, or -1.
    /// </summary>
    private static int IndexOfTopLevel(string name, char character, int start)
    {
        var depth = 0;
        for (var i = start; i < name.Length; i++)
        {
            if (name[i] == character && depth == 0)
            {
                return i;
            }

            if (name[i] == '[')
            {
                depth++;
            }
            else if (name[i] == ']')
            {
                depth--;
            }
        }

        return -1;
    }
}
