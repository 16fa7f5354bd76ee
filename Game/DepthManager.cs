/*
 * Names render-queue levels and applies them to materials, going from GameObject to Renderer to
 * Material and skipping any null link. set_children_depth_values walks a whole hierarchy and
 * raises the value by one for each level down.
 */
using UnityEngine;

public class DepthManager : MonoBehaviour
{
    public enum DepthValues
    {
        /// <summary>
        /// Members without a value continue from the one before, so DEPTH_BACKGROUD_1 is 1001 and
        /// DEPTH_INGAME_UI3 is 3012.
        /// </summary>
        DEPTH_BACKGROUND = 1000,
        DEPTH_BACKGROUD_1,
        DEPTH_BACKGROUD_2,
        DEPTH_GEOMETRY = 2000,
        DEPTH_WATER,
        DEPTH_ABOVE_WATER,
        DEPTH_TRANSPARENT = 3000,
        DEPTH_INGAME_UI = 3010,
        DEPTH_INGAME_UI2,
        DEPTH_INGAME_UI3,
        DEPTH_UI0 = 3015,
        DEPTH_UI1 = 3020,
        DEPTH_UI1_5 = 3025,
        DEPTH_UI2 = 3030,
        DEPTH_UI2_5 = 3035,
        DEPTH_UI3 = 3040,
        DEPTH_UI3_5 = 3045,
        DEPTH_UI4 = 3050,
        DEPTH_UI4_5 = 3055,
        DEPTH_UI5 = 3060,
        DEPTH_UI5_5 = 3065,
        DEPTH_UI6 = 3070,
        DEPTH_UI6_5 = 3075,
        DEPTH_UI7 = 3080,
        DEPTH_UI8 = 3085,
        DEPTH_UI9 = 3090,
        DEPTH_UI10 = 3095,
        DEPTH_OVERLAY = 4000,
        DEPTH_OVERLAY2 = 4010,
    }

    /// <summary>
    /// Each level of the hierarchy gets one more than its parent, and siblings share a value: a
    /// root at DEPTH_UI1 gets 3020, its children 3021, and their children 3022.
    /// </summary>
    public static void set_children_depth_values(GameObject start_object, DepthValues start_depth)
    {
        setup_render_queue(start_object, start_depth);

        foreach (Transform trans in start_object.transform)
        {
            set_children_depth_values(trans.gameObject, start_depth + 1);
        }
    }

    public static void setup_render_queue(GameObject game_object, DepthValues depth_value)
    {
        if (game_object)
            setup_render_queue(game_object.renderer, depth_value);
    }

    public static void setup_render_queue(Renderer renderer, DepthValues depth_value)
    {
        if (renderer)
            setup_render_queue(renderer.material, depth_value);
    }

    public static void setup_render_queue(Material material, DepthValues depth_value)
    {
        if (material)
            material.renderQueue = (int)depth_value;
    }
}
