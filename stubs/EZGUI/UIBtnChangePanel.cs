// Replaces EZ GUI's UIBtnChangePanel: a small working replacement written for this project.
// On its trigger event the button asks its panel manager (or UIPanelManager.instance when it has
// none) to bring in the named panel, before the input delegates run.
using UnityEngine;

public class UIBtnChangePanel : UIButton
{
	public UIPanelManager panelManager;
	public string panel = "";

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (TakesInput() && ptr.evt == whenToInvoke)
		{
			UIPanelManager manager = panelManager != null ? panelManager : UIPanelManager.instance;
			if (manager != null)
			{
				manager.BringIn(panel);
			}
		}
		base.OnInput(ref ptr);
	}
}
