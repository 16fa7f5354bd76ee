// The project's own ABVariableBase, absent from the first commit, written from its callers: the name and the registry of every remote variable.
using System.Collections.Generic;

/// <summary>
/// Every variable registers itself under its remote name when it is made; find looks it up again
/// and gives null for a name that was never registered. A later variable with the same name
/// replaces the earlier one.
/// </summary>
public abstract class ABVariableBase
{
    private static Dictionary<string, ABVariableBase> s_variables = new Dictionary<string, ABVariableBase>();

    public string Name { get; protected set; }

    public static void add(ABVariableBase variable)
    {
        s_variables[variable.Name] = variable;
    }

    public static ABVariableBase find(string name)
    {
        ABVariableBase variable;
        return s_variables.TryGetValue(name, out variable) ? variable : null;
    }
}
