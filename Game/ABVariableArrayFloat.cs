/*
 * Stores a float array in one Leanplum string variable as comma-separated values. The constructor
 * serializes the default, defines the Var and subscribes to its changes; if defining throws,
 * RawValue keeps serving the serialized default. Value parses on first read and caches the result,
 * and each remote change parses again before raising OnValueChanged. Entries that fail to parse
 * become 0, so "1.5,x" yields [1.5, 0].
 */
using System;
using System.Globalization;
using LeanplumSDK;
using System.Linq;

public class ABVariableArrayFloat : ABVariableBase
{
    public event Action OnValueChanged
    {
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    public float[] DefaultValue { get; private set; }

    public float[] Value 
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

    public ABVariableArrayFloat(string name, float[] default_value)
    {
        Singleton<ABTestManager>.instantiate();

        Name = name;
        DefaultValue = default_value;
        // The invariant culture keeps the decimal separator a period on every device. A comma
        // decimal would collide with the list separator, so "1,5" would read back as two entries,
        // 1 and 5.
        m_raw_default_value = string.Join(",", default_value.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToArray());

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

    private float[] parse_values()
    {
        string raw_csv = RawValue;
        var int_value = DefaultValue;
        if (!string.IsNullOrEmpty(raw_csv))
        {
            string[] splits = raw_csv.Split(',');
            // The array length follows the remote string rather than the default; a null or empty
            // raw string keeps DefaultValue.
            int_value = new float[splits.Length];
            for (int i = 0; i < splits.Length; ++i)
            {
                if (!float.TryParse(splits[i], NumberStyles.Float, CultureInfo.InvariantCulture, out int_value[i]))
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
    private float[] m_value = null;
    private string m_raw_default_value = null;
    private Action m_on_value_changed = null;
}
