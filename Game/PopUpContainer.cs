/*
 * Exposes a fixed set of popup references, filled in through the Unity inspector, as read-only
 * properties, and publishes one container through a static instance. Other code calls
 * get_instance() and then reads the property for the popup it needs, so those calls must run after
 * this container's Start has set the instance. Start also checks the serialized references and
 * raises an assertion for each missing one it tests, without stopping.
 */
using UnityEngine;

/// <summary>
/// Holds the scene references to every popup so other code can reach them through get_instance().
/// </summary>
public class PopUpContainer : MonoBehaviour
{

    //------------------------------------------------------------
    /* Serializable fields
    */
    //
    [SerializeField]
    private GameObject m_connecting_to_iTunes;
    /// <summary>
    /// The property has only a getter, so the reference can be set only from serialized scene data;
    /// other code can read it but can't replace it.
    /// </summary>
    public GameObject ConnectingToiTunes
    { get { return m_connecting_to_iTunes; } }

    /// <summary>
    /// Because the field is typed as DailyBonusManager, the inspector accepts only an object
    /// carrying that component, and callers get the component directly.
    /// </summary>
    [SerializeField]
    private DailyBonusManager m_daily_bonus_screen;
    public DailyBonusManager DailyBonusScreen
    { get { return m_daily_bonus_screen; } }

    [SerializeField]
    private ExitPopup m_exit_confirmation;
    public ExitPopup ExitConfirmation
    { get { return m_exit_confirmation; } }

    [SerializeField]
    private MissionScreen m_mission_screen;
    public MissionScreen MissionScreenPopup
    { get { return m_mission_screen; } }

    [SerializeField]
    private OptionsScreen m_options_menu;
    public OptionsScreen OptionsMenu
    { get { return m_options_menu; } }

    [SerializeField]
    private PrizeLineTradeInLockedScreen m_prizeline_trade_in_locked;
    public PrizeLineTradeInLockedScreen PrizelineTradeInLocked
    { get { return m_prizeline_trade_in_locked; } }

    [SerializeField]
    private GameObject m_purchase_cancelled;
    /// <summary>
    /// Like ConnectingToiTunes and TradeInConfirmation, this exposes a plain GameObject, so callers
    /// get no popup-specific component and must work through the object itself.
    /// </summary>
    public GameObject PurchaseCancelled
    { get { return m_purchase_cancelled; } }

    /// <summary>
    /// Both this and the reset popup below use the PuzzleResetPopup type, so they are told apart
    /// only by which field holds them; swapping them in the inspector passes the type check and the
    /// null check in Start.
    /// </summary>
    [SerializeField]
    private PuzzleResetPopup m_puzzle_complete_popup;
    public PuzzleResetPopup PuzzleCompletePopup
    { get { return m_puzzle_complete_popup; } }

    [SerializeField]
    private PuzzleResetPopup m_puzzle_reset_popup;
    public PuzzleResetPopup PuzzleResetPopup
    { get { return m_puzzle_reset_popup; } }

    [SerializeField]
    private PuzzleRewardPopup m_puzzle_reward_popup;
    /// <summary>
    /// The getter returns whatever was serialized, so it yields null if the inspector slot was left
    /// empty.
    /// </summary>
    public PuzzleRewardPopup PuzzleRewardPopup
    { get { return m_puzzle_reward_popup; } }

    [SerializeField]
    private RespawnPopupScreen m_respawn_popup;
    public RespawnPopupScreen RespawnPopup
    { get { return m_respawn_popup; } }

    [SerializeField]
    private ShopScreenPopUpCannotAfford m_shop_cannot_afford;
    public ShopScreenPopUpCannotAfford ShopCannotAfford
    { get { return m_shop_cannot_afford; } }

    [SerializeField]
    private ShopScreenPopUpConfirmPurchase m_shop_confirm_purchase;
    public ShopScreenPopUpConfirmPurchase ShopConfirmPurchase
    { get { return m_shop_confirm_purchase; } }

    [SerializeField]
    private ShopScreenPopUpItemLocked m_shop_item_locked;
    public ShopScreenPopUpItemLocked ShopItemLocked
    { get { return m_shop_item_locked; } }

    [SerializeField]
    private GameObject m_trade_in_confirmation;
    public GameObject TradeInConfirmation
    { get { return m_trade_in_confirmation; } }

    [SerializeField]
    private PrizeTradeInScreen m_trade_in_individual_prize_menu;
    public PrizeTradeInScreen TradeInIndividualPrizeMenu
    { get { return m_trade_in_individual_prize_menu; } }

    [SerializeField]
    private PrizelineTradeInScreen m_trade_in_prizeline_menu;
    public PrizelineTradeInScreen TradeInPrizelineMenu
    { get { return m_trade_in_prizeline_menu; } }

    [SerializeField]
    private WelcomeScreen m_welcome_screen_popup;
    public WelcomeScreen WelcomeScreenPopup
    { get { return m_welcome_screen_popup; } }

    [SerializeField]
    private GenericPopup m_generic_popup;
    /// <summary>
    /// Callers that need a popup without its own field here reach this shared one through the same
    /// get_instance() path.
    /// </summary>
    public GenericPopup GenericPopup
    { get { return m_generic_popup; } }

    //
    //------------------------------------------------------------


    //------------------------------------------------------------
    /* Static private
    */
    //
    static PopUpContainer s_instance = null;
    //
    //------------------------------------------------------------

		
    //------------------------------------------------------------
    /* private
    */
    //
    void Start ()
    {
        // Only the first container to start is kept; any later one is ignored and never becomes
        // reachable through get_instance().
        if (s_instance == null)
        {
            // Unity's overloaded null comparison treats a destroyed container as null, so if the
            // stored container is destroyed, the next container whose Start runs takes its place.
            s_instance = this;
        }

        // Each missing reference is reported once on Start in development builds. Execution
        // continues, so a getter for that popup still returns null.
        if (m_connecting_to_iTunes == null) { Debug.Assert(false, "Missing reference to m_connecting_to_iTunes popup, on popup container"); }
        // Each check compares a serialized field with null and calls Debug.Assert(false, ...) on a
        // miss; the message names the private field rather than the property callers use.
        if (m_daily_bonus_screen == null) { Debug.Assert(false, "Missing reference to m_daily_bonus_screen popup, on popup container"); }         
        if (m_exit_confirmation == null) { Debug.Assert(false, "Missing reference to m_exit_confirmation popup, on popup container"); } 
	    if (m_mission_screen == null) { Debug.Assert(false, "Missing reference to m_mission_screen popup, on popup container"); }
        if (m_options_menu == null) { Debug.Assert(false, "Missing reference to m_options_menu popup, on popup container"); } 
        if (m_prizeline_trade_in_locked == null) { Debug.Assert(false, "Missing reference to m_prizeline_trade_in_locked popup, on popup container"); }
        if (m_purchase_cancelled == null) { Debug.Assert(false, "Missing reference to m_purchase_cancelled popup, on popup container"); }         
        if (m_puzzle_complete_popup == null) { Debug.Assert(false, "Missing reference to m_puzzle_complete_popup popup, on popup container"); } 
        if (m_puzzle_reset_popup == null) { Debug.Assert(false, "Missing reference to m_puzzle_reset_popup popup, on popup container"); } 
        if (m_puzzle_reward_popup == null) { Debug.Assert(false, "Missing reference to m_puzzle_reward_popup popup, on popup container"); } 
        if (m_respawn_popup == null) { Debug.Assert(false, "Missing reference to m_respawn_popup popup, on popup container"); }
        if (m_shop_cannot_afford == null) { Debug.Assert(false, "Missing reference to m_shop_cannot_afford popup, on popup container"); } 
        if (m_shop_confirm_purchase == null) { Debug.Assert(false, "Missing reference to m_shop_confirm_purchase popup, on popup container"); }
        if (m_shop_item_locked == null) { Debug.Assert(false, "Missing reference to m_shop_item_locked popup, on popup container"); }         
        if (m_trade_in_confirmation == null) { Debug.Assert(false, "Missing reference to m_trade_in_confirmation popup, on popup container"); } 
        if (m_trade_in_individual_prize_menu == null) { Debug.Assert(false, "Missing reference to m_trade_in_individual_prize_menu popup, on popup container"); } 
        if (m_trade_in_prizeline_menu == null) { Debug.Assert(false, "Missing reference to m_trade_in_prizeline_menu popup, on popup container"); }
        // These checks run in Start, after every Awake in the scene, so an object that reads a
        // popup in its own Awake can't rely on them having run.
        if (m_welcome_screen_popup == null) { Debug.Assert(false, "Missing reference to m_welcome_screen_popup popup, on popup container"); }
    }
    //
    //------------------------------------------------------------


    //------------------------------------------------------------
    /* Static public
    */
    //
    public static PopUpContainer get_instance()
    {
        // Returns null until a container's Start has run, so callers from another object's Awake
        // can see null.
        return s_instance;
    }
    //
    //------------------------------------------------------------
}
