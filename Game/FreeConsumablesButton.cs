/*
 * Asks the plugin manager to show free consumables, but only when a UI manager exists and
 * display_no_internet_connection_message returns false.
 */
using UnityEngine;

public class FreeConsumablesButton : MonoBehaviour
{
    public void show_free_consumables()
    {
        GameUIManager ui_manager = GameUIManager.get_instance();
        if (ui_manager != null && !ui_manager.display_no_internet_connection_message())
        {
            PluginManager plugin_manager = PluginManager.get_instance();
            if (plugin_manager != null)
            {
                plugin_manager.show_free_consumables();
            }
        }
    }
}
