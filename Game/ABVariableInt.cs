// The project's own ABVariableInt, absent from the first commit, written from its callers: a whole number remote variable.
using System;

/// <summary>
/// Defined with the SDK under its remote name. If Define throws, the variable keeps its default.
/// </summary>
public class ABVariableInt : ABVariable<int>
{
    public ABVariableInt(string name, int default_value) : base(name, default_value)
    {
        try
        {
            m_internal_variable = LeanplumSDK.Var.Define(name, default_value);
            m_internal_variable.ValueChanged += var_value_changed_listener;
        }
        catch (Exception)
        {
        }
    }
}
