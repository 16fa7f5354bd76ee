// The project's own MetricEventData, absent from the first commit, written from its callers: one metrics event with its parameters.
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An event is named "Category::Name". The sub-category, a label and a value travel as the
/// parameters "SubCategory", "Label" and "Value" beside any custom data; a null one is left out.
/// </summary>
public class MetricEventData
{
	private const string SUB_CATEGORY_KEY = "SubCategory";
	private const string LABEL_KEY = "Label";
	private const string VALUE_KEY = "Value";

	private string m_event_name;
	private Dictionary<string, string> m_parameters = new Dictionary<string, string>();

	public MetricEventData(string name, string category, string sub_category)
	{
		m_event_name = category + "::" + name;
		if (!string.IsNullOrEmpty(sub_category))
		{
			m_parameters[SUB_CATEGORY_KEY] = sub_category;
		}
	}

	public MetricEventData(string name, string category, Dictionary<string, string> custom_data)
		: this(name, category, null, custom_data)
	{
	}

	public MetricEventData(string name, string category, string sub_category, Dictionary<string, string> custom_data)
		: this(name, category, sub_category)
	{
		if (custom_data != null)
		{
			foreach (KeyValuePair<string, string> pair in custom_data)
			{
				m_parameters[pair.Key] = pair.Value;
			}
		}
	}

	public MetricEventData(string name, string category, string sub_category, Dictionary<string, string> custom_data, int value)
		: this(name, category, sub_category, custom_data)
	{
		m_parameters[VALUE_KEY] = value.ToString(CultureInfo.InvariantCulture);
	}

	public MetricEventData(string name, string category, string sub_category, int value, Dictionary<string, string> custom_data)
		: this(name, category, sub_category, custom_data, value)
	{
	}

	/// <summary>
	/// The value may be a string or a number, e.g. a placement name, seconds or points.
	/// </summary>
	public MetricEventData(string name, string category, string sub_category, string label, object value)
		: this(name, category, sub_category)
	{
		if (label != null)
		{
			m_parameters[LABEL_KEY] = label;
		}
		if (value != null)
		{
			m_parameters[VALUE_KEY] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public string get_event_name()
	{
		return m_event_name;
	}

	public Dictionary<string, string> get_parameters()
	{
		return m_parameters;
	}
}
