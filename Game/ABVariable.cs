/*
 * Generic base for single-value A/B variables. The constructor makes sure the manager singleton
 * exists, records the name and default, and registers the instance with ABVariableBase. RawValue
 * reads the wrapped Leanplum Var when one is set and falls back to DefaultValue when it is null or
 * its read throws. Value returns RawValue unless a subclass overrides it.
 */
using System;
using LeanplumSDK;

public abstract class ABVariable<T> : ABVariableBase
{
    public event Action OnValueChanged
    {
        add { m_on_value_changed += value; }
        remove { m_on_value_changed -= value; }
    }

    public T DefaultValue { get; private set; }

    public virtual T Value { get { return RawValue; } }

    public T RawValue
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

            return DefaultValue;
        }
    }

    protected ABVariable(string name, T default_value)
    {
        Singleton<ABTestManager>.instantiate();

        Name = name;
        DefaultValue = default_value;

        ABVariableBase.add(this);
    }

    protected virtual void var_value_changed_listener()
    {
        if (m_on_value_changed != null)
            m_on_value_changed();
    }

    public override string ToString()
    {
        return string.Format("ABVariable: {0}\nType: <{1}>\nValue: {2}\nInternal: {3}\nDefault: {4}",
            Name, typeof(T).ToString(), Value, m_internal_variable != null ? RawValue.ToString() : "(null)", DefaultValue);
    }

    protected LeanplumSDK.Var<T> m_internal_variable = null;
    protected Action m_on_value_changed = null;
}
