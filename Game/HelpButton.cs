/*
 * Opens the online help page when the network is reported connected; otherwise asks the UI manager
 * to show its no-connection message.
 */
using UnityEngine;

public class HelpButton : MonoBehaviour {

    const string HELP_URL = "http://www.help-site.example/index.php?mid=Paplinko_help";

    public void open_help_menu()
    {
        if (NetworkStateManager.isConnected)
        {
            Application.OpenURL(HELP_URL);
        }
        else
        {
            GameUIManagerPaplinko gui_manger = GameUIManagerPaplinko.get_instance_paplinko();
            if (gui_manger)
            {
                // An open pop-up suppresses the message, and without a UI manager nothing is shown
                // at all.
                if (gui_manger.is_pop_up_open())
                {
                    // exit
                    return;
                }
                else
                {
                    gui_manger.check_and_display_no_internet_connection_message();
                }
            }
        }
    }

}
