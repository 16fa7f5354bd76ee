/*
 * Stores an int array in one Leanplum string variable as comma-separated values. The constructor
 * serializes the default, defines the Var and subscribes to its changes; if defining throws,
 * RawValue keeps serving the serialized default. Value parses on first read and caches the result,
 * and each remote change parses again before raising OnValueChanged. Entries that fail
 * int.TryParse become 0, so "3,x,5" yields [3, 0, 5].
 */
using System;
using LeanplumSDK;
using System.Linq;

public class ABVariableArrayInt : ABVariableBase
{
    public event Action OnValueChanged
    {
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    public int[] DefaultValue { get; private set; }

    public int[] Value 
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

    public ABVariableArrayInt(string name, int[] default_value)
    {
        Singleton<ABTestManager>.instantiate();

        Name = name;
        DefaultValue = default_value;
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

    private int[] parse_values()
    {
        string raw_csv = RawValue;
        var int_value = DefaultValue;
        if (!string.IsNullOrEmpty(raw_csv))
        {
            string[] splits = raw_csv.Split(',');
            // The array length follows the remote string rather than the default; a null or empty
            // raw string keeps DefaultValue.
            int_value = new int[splits.Length];
            for (int i = 0; i < splits.Length; ++i)
            {
                // int.TryParse allows leading and trailing whitespace, so "1, 2" parses to [1, 2].
                // A value outside the int range fails and becomes 0.
                if (!int.TryParse(splits[i], out int_value[i]))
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
    private int[] m_value = null;
    private string m_raw_default_value = null;
    private Action m_on_value_changed = null;
}
