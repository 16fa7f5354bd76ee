// The project's own ABVariableArrayString, absent from the first commit, written from its callers: a remote list of texts.
using System;

/// <summary>
/// Stored remotely as a comma-separated string, like the other array variables: {"a","b"} becomes
/// "a,b". An empty remote string gives the default list.
/// </summary>
public class ABVariableArrayString : ABVariableBase
{
    public string[] Value
    {
        get
        {
            string raw_csv = RawValue;
            return string.IsNullOrEmpty(raw_csv) ? m_default_value : raw_csv.Split(',');
        }
    }

    public string RawValue
    {
        get
        {
            if (m_internal_variable != null)
            {
                try
                {
                    return m_internal_variable.Value;
                }
                catch (Exception)
                {
                }
            }

            return m_raw_default_value;
        }
    }

    public ABVariableArrayString(string name, string[] default_value)
    {
        Singleton<ABTestManager>.instantiate();

        Name = name;
        m_default_value = default_value;
        m_raw_default_value = string.Join(",", default_value);

        try
        {
            m_internal_variable = LeanplumSDK.Var.Define(name, m_raw_default_value);
        }
        catch (Exception)
        {
        }

        ABVariableBase.add(this);
    }

    private LeanplumSDK.Var<string> m_internal_variable = null;
    private string[] m_default_value = null;
    private string m_raw_default_value = null;
}
