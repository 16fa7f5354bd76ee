// The project's own ABVariableBool, absent from the first commit, written from its callers: a true/false remote variable.
using System;

/// <summary>
/// Defined with the SDK under its remote name. If Define throws, the variable keeps its default.
/// </summary>
public class ABVariableBool : ABVariable<bool>
{
    public ABVariableBool(string name, bool default_value) : base(name, default_value)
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
