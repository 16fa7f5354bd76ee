/*
 * Wraps the Leanplum SDK as a singleton. The constructor picks the SDK backend, and initialize()
 * sets version, device id, app keys and core user attributes, starts the SDK and then attaches its
 * callbacks. Later AdvanceTo, user-attribute and pause/resume calls are forwarded only after
 * initialize has run. When variables finish downloading, the comma-separated disabled-event list
 * is merged into a set that is_event_enabled reads, and OnDownloadsFinished subscribers are
 * notified. Reflection over ABVariables' static fields gathers each variable's remote and local
 * values, and these are packed into size-limited JSON objects sent as metrics events.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using LeanplumSDK;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

public class ABTestManager : Singleton<ABTestManager>
{
    /// <summary>
    /// Filled from the DisabledMetricEvents variable; entries are only added, never removed, so a
    /// name dropped from the remote list stays disabled for the lifetime of this instance.
    /// </summary>
    private HashSet<string> m_disabled_event_names = new HashSet<string>();

    /// <summary>
    /// The backend is chosen here, and the variable constructors call
    /// Singleton&lt;ABTestManager&gt;.instantiate() before Var.Define, so the backend is assigned
    /// before any variable is defined.
    /// </summary>
    public ABTestManager()
    {
        // Initialize the sdk_wrapper
        set_leanplum_sdk();
    }

    /// <summary>
    /// Becomes true only at the very end of initialize; it both blocks a second initialize and
    /// gates the forwarding methods below.
    /// </summary>
    public bool Initialized { get; private set; }

    /// <summary>
    /// Runs once; later calls return immediately. A null attributes dictionary is allowed and
    /// replaced. Version, device id and app id/key are configured before Start so the session
    /// starts with them.
    /// </summary>
    public void initialize(string advertiser_id, Dictionary<string, object> attributes = null)
    {
        if (Initialized)
            return;

        // This reads a static field of ABVariables, so the runtime runs that class's static field
        // initializers first, constructing every variable declared there before Start.
        ABVariables.initialize();

        // Initialize with current app version.
        Leanplum.SetAppVersion(AppInfo.Instance.Version.ToString());

        // Set the device id (Advertiser ID/IFA)
        Leanplum.SetDeviceId(advertiser_id);

        // Set the app id and key
        if (Debug.isDebugBuild)
        {
            // Debug builds use the development key and release builds use the production key, both
            // under the same app id.
            Leanplum.SetAppIdForDevelopmentMode(AppIDs.LeanPlumID, AppIDs.LeanPlumDevelopmentKey);
        }
        else
        {
            Leanplum.SetAppIdForProductionMode(AppIDs.LeanPlumID, AppIDs.LeanPlumProductionKey);
        }

        // Adds first-run version, current version and platform to the caller's dictionary, or to a
        // new one, before it is passed to Start.
        attributes = setup_core_user_attributes(attributes);

        // Under automation the advertiser id is passed to Start as well; otherwise Start receives
        // only the attributes.
        if (Singleton<Automation>.Instance.IsEnabled)
        {
            Leanplum.Start(advertiser_id, attributes);
        }
        else
        {
            Leanplum.Start(attributes);
        }

        // The handlers are attached after Start. The download-finished handler refreshes the
        // disabled-event set before notifying subscribers.
        Leanplum.VariablesChangedAndNoDownloadsPending += on_variables_changed_and_no_downloads_pending_listener;
        Leanplum.VariablesChanged += on_variables_changed_listener;
        Leanplum.Started += on_started_listener;

        Initialized = true;
    }

    /// <summary>
    /// An SDK that is already assigned is left untouched. Otherwise the editor gets the native
    /// implementation and any non-editor build gets the Android one. The socket utilities are set
    /// only on that assignment path.
    /// </summary>
    private void set_leanplum_sdk()
    {
        if (LeanplumFactory.SDK != null)
            return;

        if (Application.isEditor)
        {
            LeanplumFactory.SDK = new LeanplumNative();
        }
        else
        {
            LeanplumFactory.SDK = new LeanplumAndroid();
        }

        SocketUtilsFactory.Utils = new SocketUtils();
    }

    /// <summary>
    /// The first-run version is written only when its PlayerPrefs key is absent, so it is never
    /// overwritten. For example, if the first launch is version 1.2 and the app is later updated to
    /// 1.3, it sends first_run_version 1.2 and current_version 1.3. Existing entries under these
    /// three keys in the caller's dictionary are replaced.
    /// </summary>
    private Dictionary<string, object> setup_core_user_attributes(Dictionary<string, object> attributes)
    {
        if (attributes == null)
        {
            attributes = new Dictionary<string, object>();
        }

        if (!PlayerPrefs.HasKey(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY))
        {
            // Saved straight away so the recorded first-run version persists even if the app stops
            // before PlayerPrefs would be written out.
            PlayerPrefs.SetFloat(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY, (float)AppInfo.Instance.Version);
            PlayerPrefs.Save();
        }

        attributes[FIRST_RUN_VERSION_ATTRIBUTE_KEY] = PlayerPrefs.GetFloat(FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY);
        attributes[CURRENT_VERSION_ATTRIBUTE_KEY] = (float)AppInfo.Instance.Version;
        attributes[PLATFORM_ATTRIBUTE_KEY] = get_platform_attribute();

        return attributes;
    }

    /// <summary>
    /// Calls made before initialize are dropped, not queued.
    /// </summary>
    public void set_user_attributes(Dictionary<string, object> attributes)
    {
        if (Initialized)
        {
            Leanplum.SetUserAttributes(attributes);
        }
    }

    /// <summary>
    /// Goes to the SDK without checking Initialized, then forces a content update so variable
    /// values are fetched again for that user.
    /// </summary>
    public void set_user_id(string user_id)
    {
        Leanplum.SetUserId(user_id);
        Leanplum.ForceContentUpdate();
    }

    public void set_network_timeout(int start_timeout_seconds, int download_timeout_seconds)
    {
        Leanplum.SetNetworkTimeout(start_timeout_seconds, download_timeout_seconds);
    }

    /// <summary>
    /// The editor reports a fixed standalone string, Android builds are split into two store names
    /// by Platforms.IsAmazon, and every other platform sends its enum name.
    /// </summary>
    private string get_platform_attribute()
    {
        if (Application.isEditor)
        {
            return "Standalone";
        }

        if (Platforms.platform == Platform.Android)
        {
            return Platforms.IsAmazon ? "Amazon" : "GooglePlay";
        }

        return Platforms.platform.ToString();
    }

    /// <summary>
    /// Static, so handlers can subscribe without reaching the instance; the event's add/remove only
    /// forward to this delegate.
    /// </summary>
    private static System.Action s_on_downloads_finished = null;
    public static event System.Action OnDownloadsFinished
    {
        add { s_on_downloads_finished += value; }
        remove { s_on_downloads_finished -= value; }
    }

    /// <summary>
    /// Invoked by the SDK once variables have changed and no downloads remain. The disabled-event
    /// set is updated first so subscribers see the new list.
    /// </summary>
    private void on_variables_changed_and_no_downloads_pending_listener()
    {
        check_for_disabled_events();

        if (s_on_downloads_finished != null)
            s_on_downloads_finished();
    }

    /// <summary>
    /// Splits on commas without trimming. For example, "a,,b" adds "a" and "b" and skips the empty
    /// entry, while "a, b" adds "a" and " b". Duplicates are absorbed by the HashSet.
    /// </summary>
    private void check_for_disabled_events()
    {
        var events = ABVariables.LEANPLUM_DISABLED_EVENTS.Value;
        if (!string.IsNullOrEmpty(events))
        {
            foreach (var disabled_event in events.Split(','))
            {
                if (!string.IsNullOrEmpty(disabled_event))
                {
                    m_disabled_event_names.Add(disabled_event);
                }
            }
        }
    }

    /// <summary>
    /// Defers reporting of the variable values until Metrics raises its initialized event.
    /// </summary>
    private void on_variables_changed_listener()
    {
        Metrics.OnInitializedEvent += metrics_on_initialized_listener;
    }

    /// <summary>
    /// Splits all variables into JSON objects of at most 1400 characters each. It tracks one
    /// Vital-level event per object, carrying the object under AdditionalData.
    /// </summary>
    private void metrics_on_initialized_listener()
    {
        var ab_variable_data = get_all_variables_as_json(1400);
        foreach (var abv_datum in ab_variable_data)
        {
            var event_name = "Variables";
            var category = "ABTest";
            var custom_data = new Dictionary<string, string>();
            custom_data.Add("AdditionalData", abv_datum);
            Metrics.track_event(new MetricEventData(event_name, category, custom_data), MetricsLevel.Vital);
        }
    }

    /// <summary>
    /// Names are matched exactly and case-sensitively, and any name not in the set counts as
    /// enabled.
    /// </summary>
    public bool is_event_enabled(string event_name)
    {
        return m_disabled_event_names != null ? !m_disabled_event_names.Contains(event_name) : true;
    }

    private void on_started_listener(bool success)
    {
    }

    /// <summary>
    /// Each AdvanceTo overload does nothing until initialize has completed.
    /// </summary>
    public void advance_to_state(string state_name)
    {
        if (Initialized)
        {
            Leanplum.AdvanceTo(state_name);
        }
    }

    public void advance_to_state(string state_name, Dictionary<string, object> parameters)
    {
        if (Initialized)
        {
            Leanplum.AdvanceTo(state_name, parameters);
        }
    }

    public void advance_to_state(string state_name, string info)
    {
        if (Initialized)
        {
            Leanplum.AdvanceTo(state_name, info);
        }
    }

    public void advance_to_state(string state_name, string info, Dictionary<string, object> parameters)
    {
        if (Initialized)
        {
            Leanplum.AdvanceTo(state_name, info, parameters);
        }
    }

    /// <summary>
    /// Pause and resume are forwarded only after initialize; calls made earlier are dropped.
    /// </summary>
    public void begin_pause_state()
    {
        if (Initialized)
        {
            Leanplum.PauseState();
        }
    }

    public void end_pause_state()
    {
        if (Initialized)
        {
            Leanplum.ResumeState();
        }
    }

    /// <summary>
    /// One reflected variable. LeanplumName is its Name, LocalName is the ABVariables field name,
    /// LeanplumValue is its RawValue and LocalValue is its Value.
    /// </summary>
    public class ABVariableData
    {
        public string LeanplumName = string.Empty;
        public string LocalName = string.Empty;
        public object LeanplumValue;
        public object LocalValue;

        public ABVariableData(string leanplum_name, string local_name, object leanplum_value, object local_value)
        {
            LeanplumName = leanplum_name;
            LocalName = local_name;
            LeanplumValue = leanplum_value;
            LocalValue = local_value;
        }
    }

    /// <summary>
    /// Scans every static field of ABVariables, public or not, and keeps those declared as an
    /// ABVariable&lt;&gt; type or one of the four array variable types; variables held inside
    /// dictionaries are not seen. A field is skipped if it is null, has no public Name, Value or
    /// RawValue property, or any of these reads null. An exception ends the scan, and the rows
    /// collected so far are returned.
    /// </summary>
    public static List<ABVariableData> get_all_ab_variable_data()
    {
        List<ABVariableData> ab_variable_data = new List<ABVariableData>();
        try
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic;
            FieldInfo[] static_fields = typeof(ABVariables).GetFields(flags);
            foreach (var static_field in static_fields)
            {
                System.Type field_type = static_field.FieldType;
                // Matches on the declared field type. A field typed ABVariable<int> matches
                // directly, and a field of a subclass type matches through its base chain.
                if (is_assignable_to_generic_type(field_type, typeof(ABVariable<>))
                    || field_type == typeof(ABVariableArrayInt)
                    || field_type == typeof(ABVariableArrayFloat)
                    || field_type == typeof(ABVariableArrayBool)
                    || field_type == typeof(ABVariableArrayString))
                {
                    object ab_variable_object = static_field.GetValue(null);
                    if (ab_variable_object == null)
                        continue;

                    PropertyInfo name_prop = ab_variable_object.GetType().GetProperty("Name");
                    if (name_prop == null)
                        continue;

                    PropertyInfo value_prop = ab_variable_object.GetType().GetProperty("Value");
                    if (value_prop == null)
                        continue;

                    PropertyInfo raw_prop = ab_variable_object.GetType().GetProperty("RawValue");
                    if (raw_prop == null)
                        continue;

                    object name_value = null;
                    MethodInfo name_getter = name_prop.GetGetMethod();
                    if (name_getter != null)
                        name_value = name_getter.Invoke(ab_variable_object, null);
                    if (name_value == null)
                        continue;

                    object value_value = null;
                    MethodInfo value_getter = value_prop.GetGetMethod();
                    if (value_getter != null)
                        value_value = value_getter.Invoke(ab_variable_object, null);
                    if (value_value == null)
                        continue;

                    object raw_value = null;
                    MethodInfo raw_getter = raw_prop.GetGetMethod();
                    if (raw_getter != null)
                        raw_value = raw_getter.Invoke(ab_variable_object, null);
                    if (raw_value == null)
                        continue;

                    // For array variables, RawValue is the comma-separated string and Value is the
                    // parsed array, so the two stored values differ in type.
                    ab_variable_data.Add(new ABVariableData(name_value.ToString(), static_field.Name, raw_value, value_value));
                }
            }
        }
        catch (Exception)
        {
        }
        return ab_variable_data;
    }

    /// <summary>
    /// Builds one line per variable in the form "field = leanplum name: JSON of the local value".
    /// </summary>
    public static void debug_log_variable_values()
    {
        StringBuilder message = new StringBuilder();
        List<ABVariableData> data = get_all_ab_variable_data();
        foreach (ABVariableData datum in data)
        {
            message.Append(datum.LocalName + " = " + datum.LeanplumName + ": " + Metrics.object_to_formatted_json_string(datum.LocalValue, string.Empty) + "\n");
        }
    }

    /// <summary>
    /// Packs "key:value" pairs of Leanplum names and raw values into comma-joined JSON objects no
    /// longer than character_limit. A new object starts when the next pair would not fit. A pair
    /// that cannot fit even alone is dropped. An empty variable list yields an empty list.
    /// </summary>
    public static List<string> get_all_variables_as_json(int character_limit)
    {
        List<ABVariableData> data = get_all_ab_variable_data();
        List<string> json_strings = new List<string>();
        StringBuilder sb = new StringBuilder();
        foreach (ABVariableData datum in data)
        {
            string key_json = string.Empty, value_json = string.Empty;
            key_json = JSONUtility.encode_json(datum.LeanplumName);
            value_json = JSONUtility.encode_json(datum.LeanplumValue);
            string json_string = string.Format("{0}:{1}", key_json, value_json);

            //Account for the quotes, colon, and comma
            int json_string_added_length = json_string.Length + 3;

            //If the length of this single json pair exceeds the character limit, drop the pair.
            if (json_string_added_length > character_limit)
            {
                continue;
            }

            //Check to see if adding this json_string will go over the character_limit.
            else if (sb.Length + json_string_added_length <= character_limit)
            {
                // Example with limit 20 and pairs of 8 characters, each costing 11. The first pair
                // fits (0+11), leaving sb at 9. The second fits (9+11=20), leaving sb at 18. The
                // third fails (18+11) and triggers a flush, so the output is a 19-character object
                // and then a 10-character one.
                sb.Append(json_string);
                sb.Append(",");
            }
            else
            {
                //Remove the last comma
                if (sb.Length > 0)
                    sb.Length--;

                //Wrap it in a pair of brackets.
                string json_dictionary = "{" + sb.ToString() + "}";
                // The pair that did not fit starts the next object; it passed the single-pair
                // check, so it fits there alone.
                json_strings.Add(json_dictionary);

                //Reset the StringBuilder and then append the current json_string
                sb.Length = 0;
                sb.Append(json_string);
                sb.Append(",");
            }
        }

        //Wrap it in a pair of brackets.
        if (sb.Length > 0)
        {
            // Removes the trailing comma before closing the last object.
            sb.Length--;
            string json_dictionary = "{" + sb.ToString() + "}";
            json_strings.Add(json_dictionary);
        }

        return json_strings;
    }

    /// <summary>
    /// Checks the implemented interfaces, then the type itself, then recurses through BaseType
    /// until it is null. generic_type must be an open definition such as
    /// typeof(ABVariable&lt;&gt;); a closed type never matches, because GetGenericTypeDefinition
    /// returns the open form.
    /// </summary>
    public static bool is_assignable_to_generic_type(System.Type given_type, System.Type generic_type)
    {
        System.Type[] interfaces = given_type.GetInterfaces();
        foreach (var it in interfaces)
        {
            if (it.IsGenericType)
            {
                if (it.GetGenericTypeDefinition() == generic_type)
                    return true;
            }
        }

        if (given_type.IsGenericType && (given_type.GetGenericTypeDefinition() == generic_type))
            return true;

        System.Type base_type = given_type.BaseType;
        if (base_type == null)
            return false;

        return ABTestManager.is_assignable_to_generic_type(base_type, generic_type);
    }

    /// <summary>
    /// GetField does not return private fields declared on base types, so this walks up BaseType
    /// and returns the first match, or null. NonPublic is always added, and public fields are found
    /// only if the caller includes Public in flags.
    /// </summary>
    public static FieldInfo get_private_field_in_hierarchy(System.Type type, string field_name, BindingFlags flags = BindingFlags.Instance)
    {
        FieldInfo f = null;
        while (type != null)
        {
            f = type.GetField(field_name, flags | BindingFlags.NonPublic);
            if (f != null)
                break;

            type = type.BaseType;
        }

        return f;
    }

    private const string PLATFORM_ATTRIBUTE_KEY = "platform";
    private const string CURRENT_VERSION_ATTRIBUTE_KEY = "current_version";
    private const string FIRST_RUN_VERSION_ATTRIBUTE_KEY = "first_run_version";
    private const string FIRST_RUN_VERSION_ATTRIBUTE_SAVE_KEY = "CT.Leanplum.FirstRunVersion";
}
