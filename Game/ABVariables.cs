/*
 * Declares the game's A/B-tested settings as static variables, each pairing a Leanplum name with a
 * local default, and offers typed lookups over them. Every variable is created by a static field
 * initializer, so all of them are constructed and registered on the first access to one of the
 * class's static fields, which ABTestManager.initialize triggers through initialize(). Placement
 * settings sit in dictionaries keyed by placement strings, and store offers map to amounts through
 * a switch. The name-based getters search ABVariableBase's registry and return a type default on a
 * miss.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ABVariables
{
    public static readonly string OUT_OF_BALLS_PLACEMENT = "out_of_balls";
    public static readonly string GAME_LAUNCH_PLACEMENT = "intro";
    public static readonly string GAME_QUIT_PLACEMENT = "games_exit";
    public static readonly string IDLE_PLACEMENT = "idle";

    public static readonly ABVariableInt IDLE_INTERSTITIAL_TIME = new ABVariableInt("Interstitials.Idle.IdleTime", 90);

    /// <summary>
    /// Keyed by the placement constants above; any other placement string reads as false. These
    /// variables exist only inside the dictionary, so ABTestManager's reflection scan of static
    /// fields does not report them.
    /// </summary>
    private static readonly Dictionary<string, ABVariableBool> INTERSTITIAL_PLACEMENTS_ENABLED = new Dictionary<string, ABVariableBool>
    {
        { OUT_OF_BALLS_PLACEMENT, new ABVariableBool("Interstitials.OutOfBalls.Enabled", true) },
        { GAME_LAUNCH_PLACEMENT, new ABVariableBool("Interstitials.GameLaunch.Enabled", true) },
        { GAME_QUIT_PLACEMENT, new ABVariableBool("Interstitials.GameQuit.Enabled", true) },
        { IDLE_PLACEMENT, new ABVariableBool("Interstitials.Idle.Enabled", true) },
    };

    /// <summary>
    /// The video variant defaults to false for every placement.
    /// </summary>
    private static readonly Dictionary<string, ABVariableBool> INTERSTITIAL_PLACEMENTS_VIDEO_ENABLED = new Dictionary<string, ABVariableBool>
    {
        { OUT_OF_BALLS_PLACEMENT, new ABVariableBool("Interstitials.OutOfBalls.VideoEnabled", false) },
        { GAME_LAUNCH_PLACEMENT, new ABVariableBool("Interstitials.GameLaunch.VideoEnabled", false) },
        { GAME_QUIT_PLACEMENT, new ABVariableBool("Interstitials.GameQuit.VideoEnabled", false) },
        { IDLE_PLACEMENT, new ABVariableBool("Interstitials.Idle.VideoEnabled", false) },
    };

    public static readonly ABVariableFloat ONLINE_REGEN_RATE = new ABVariableFloat("OnlineRegenRate", 60f);
    public static readonly ABVariableBool DEFAULT_TO_IAP_SHOP_SCREEN = new ABVariableBool("DefaultToIAPShopScreen", false);
    /// <summary>
    /// Declared as ABVariable&lt;int&gt; although created as ABVariableInt. The reflection scan
    /// still includes these fields, because the declared type is itself a construction of
    /// ABVariable&lt;&gt;.
    /// </summary>
    private static readonly ABVariable<int> BALL_VARIANT_ONE_IAP_AMOUNT = new ABVariableInt("IAPAmount.Balls.TierOne", 45);
    private static readonly ABVariable<int> BALL_VARIANT_TWO_IAP_AMOUNT = new ABVariableInt("IAPAmount.Balls.TierTwo", 275);
    private static readonly ABVariable<int> BALL_VARIANT_THREE_IAP_AMOUNT = new ABVariableInt("IAPAmount.Balls.TierThree", 650);
    private static readonly ABVariable<int> BALL_VARIANT_FOUR_IAP_AMOUNT = new ABVariableInt("IAPAmount.Balls.TierFour", 1750);
    private static readonly ABVariable<int> BUCKS_VARIANT_ONE_IAP_AMOUNT = new ABVariableInt("IAPAmount.Bucks.TierOne", 5);
    private static readonly ABVariable<int> BUCKS_VARIANT_TWO_IAP_AMOUNT = new ABVariableInt("IAPAmount.Bucks.TierTwo", 30);
    private static readonly ABVariable<int> BUCKS_VARIANT_THREE_IAP_AMOUNT = new ABVariableInt("IAPAmount.Bucks.TierThree", 150);

    public static readonly ABVariableBool IS_KONTAGENT_ACTIVE = new ABVariableBool("CoreTech.IsKontagentActive", true);
    /// <summary>
    /// Read as an int and converted by the MetricsLevel property below.
    /// </summary>
    private static readonly ABVariableInt METRICS_LEVEL = new ABVariableInt("CoreTech.MetricsLevel", 30);

    public static readonly ABVariableBool LEANPLUM_METRICS_ENABLED = new ABVariableBool("SendLeanplumMetrics", true);
    /// <summary>
    /// Comma-separated event names, split by ABTestManager after each download to fill its
    /// disabled-event set.
    /// </summary>
    public static readonly ABVariableString LEANPLUM_DISABLED_EVENTS = new ABVariableString("DisabledMetricEvents", String.Empty);

    public static readonly ABVariableBool RATE_US_DONT_ASK_ENABLED = new ABVariableBool("RateUs.DontAskEnabled", false);
    public static readonly ABVariableInt RATE_US_TIMES_TO_SHOW = new ABVariableInt("RateUs.TimesToShow", -1);
    public static readonly ABVariableInt RATE_US_ACTIVATE_LEVEL = new ABVariableInt("RateUs.ActivateLevel", 10);
    public static readonly ABVariableBool MYSTERY_BOX_VIDEO_DOUBLE_ENABLED = new ABVariableBool("MysteryBox.VideoDoubleEnabled", true);
    public static readonly ABVariableInt MYSTERY_BOX_DISMISS_THRESHOLD = new ABVariableInt("MysteryBox.DismissThreshold", -1);

    /// <summary>
    /// Clamped to at least 1, so a remote 0, a negative value or 0.5 all become 1, while the
    /// default 60 passes through unchanged.
    /// </summary>
    public static float OnlineRegenRate { get { return Math.Max(1f, ONLINE_REGEN_RATE.Value); } }

    public static float get_iap_cooldown(string offer_name) { return 0f; }

    public static bool get_iap_cooldown_enabled_at_start(string offer_name) { return true; }

    /// <summary>
    /// Matches exact offer names; any other name, including one with different capitalization,
    /// returns 0. The remote value replaces the number in the name, so if IAPAmount.Balls.TierOne
    /// is set to 50, the offer whose name says 45 grants 50.
    /// </summary>
    public static int get_iap_reward_amount(string offer_name)
    {
        switch (offer_name)
        {
            case "45 Paplinko Balls": return BALL_VARIANT_ONE_IAP_AMOUNT.Value;
            case "275 Paplinko Balls": return BALL_VARIANT_TWO_IAP_AMOUNT.Value;
            case "650 Paplinko Balls": return BALL_VARIANT_THREE_IAP_AMOUNT.Value;
            case "1750 Paplinko Balls": return BALL_VARIANT_FOUR_IAP_AMOUNT.Value;
            case "5 Paplinko Bucks": return BUCKS_VARIANT_ONE_IAP_AMOUNT.Value;
            case "30 Paplinko Bucks": return BUCKS_VARIANT_TWO_IAP_AMOUNT.Value;
            case "150 Paplinko Bucks": return BUCKS_VARIANT_THREE_IAP_AMOUNT.Value;
        }

        return 0;
    }

    /// <summary>
    /// Casting an int to an enum never fails, so Enum.IsDefined is what filters the value. For
    /// example, a remote 7 becomes Normal unless 7 is a declared level.
    /// </summary>
    public static MetricsLevel MetricsLevel
    {
        get
        {
            MetricsLevel ml = (MetricsLevel)METRICS_LEVEL.Value;
				
            if (!Enum.IsDefined(typeof(MetricsLevel), ml))
                ml = global::MetricsLevel.Normal;
				
            return ml;
        }
    }

    public static bool get_interstitial_placement_enabled(string placement)
    {
        ABVariableBool var;

        return INTERSTITIAL_PLACEMENTS_ENABLED.TryGetValue(placement, out var) ? var.Value : false;
    }

    public static bool is_interstitial_placement_video_enabled(string placement)
    {
        ABVariableBool var;

        return INTERSTITIAL_PLACEMENTS_VIDEO_ENABLED.TryGetValue(placement, out var) ? var.Value : false;
    }

    private static bool s_initialize_called = false;

    /// <summary>
    /// Only sets a flag. Reading that static field makes the runtime run the static initializers
    /// above first, so calling it constructs every declared variable.
    /// </summary>
    public static void initialize()
    {
        if (s_initialize_called)
            return;

        s_initialize_called = true;
    }

    /// <summary>
    /// Searches ABVariableBase's registry, which each variable constructor adds itself to.
    /// </summary>
    public static ABVariableBase find(string name) { return ABVariableBase.find(name); }

    /// <summary>
    /// Each typed getter returns the type's default (false, 0, 0 or empty) when the name is unknown
    /// or belongs to a variable of another type. For example, get_int with a float variable's name
    /// returns 0 rather than converting.
    /// </summary>
    public static bool get_bool(string name) {
        ABVariableBool var = ABVariableBase.find(name) as ABVariableBool;
        return var != null ? var.Value : false;
    }

    public static int get_int(string name) {
        ABVariableInt var = ABVariableBase.find(name) as ABVariableInt;
        return var != null ? var.Value : 0;
    }

    public static float get_float(string name) {
        ABVariableFloat var = ABVariableBase.find(name) as ABVariableFloat;
        return var != null ? var.Value : 0;
    }

    public static string get_string(string name) {
        ABVariableString var = ABVariableBase.find(name) as ABVariableString;
        return var != null ? var.Value : String.Empty;
    }
}
