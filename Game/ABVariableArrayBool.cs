/*
 * Stores a bool array in one Leanplum string variable as comma-separated values. The constructor
 * serializes the default, defines the Var and subscribes to its changes; if defining throws,
 * RawValue keeps serving the serialized default. Value parses on first read and caches the result,
 * and each remote change parses again before raising OnValueChanged. Entries that bool.TryParse
 * rejects come out false, so "True,x" yields [true, false].
 */
using System;
using LeanplumSDK;
using System.Linq;

public class ABVariableArrayBool : ABVariableBase
{
    public event Action OnValueChanged
    {
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    public bool[] DefaultValue { get; private set; }

    public bool[] Value 
    { 
        get 
        {
            if (m_value == null)
            {
                m_value = parse_values();
            }
            return m_value; 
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

    public ABVariableArrayBool(string name, bool[] default_value)
    {
        Singleton<ABTestManager>.instantiate();

        Name = name;
        DefaultValue = default_value;
        // bool.ToString writes "True"/"False", which bool.TryParse reads back without regard to
        // case.
        m_raw_default_value = string.Join(",", default_value.Select(x => x.ToString()).ToArray());

        try
        {
            m_internal_variable = LeanplumSDK.Var.Define(name, m_raw_default_value);
            m_internal_variable.ValueChanged += var_value_changed_listener;
        }
        catch (Exception)
        {
        }

        ABVariableBase.add(this);
    }

    private bool[] parse_values()
    {
        string raw_csv = RawValue;
        var int_value = DefaultValue;
        // A null or empty raw string keeps DefaultValue. Otherwise the array length follows the
        // remote string, so "true,false,true" gives three entries whatever the default length.
        if (!string.IsNullOrEmpty(raw_csv))
        {
            string[] splits = raw_csv.Split(',');
            int_value = new bool[splits.Length];
            for (int i = 0; i < splits.Length; ++i)
            {
                if (!bool.TryParse(splits[i], out int_value[i]))
                {
                }
            }
        }
        return int_value;
    }

    private void var_value_changed_listener()
    {
        // Parsing before the callback means subscribers that read Value get the new array.
        m_value = parse_values();
        if (m_on_value_changed != null)
            m_on_value_changed();
    }
    
    private LeanplumSDK.Var<string> m_internal_variable = null;
    private bool[] m_value = null;
    private string m_raw_default_value = null;
    private Action m_on_value_changed = null;
}
