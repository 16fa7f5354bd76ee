// Replaces EZ GUI's UIPanelManager: a small working replacement written for this project.
// Its panels are the UIPanelBase components among its children (a child panel or child panel
// manager keeps its own children), in order, plus those given to AddChild. At Start initialPanel,
// if set, becomes the current panel; every other panel is out. At most one panel is current:
// bringing one in dismisses the current one. The history of panels brought in lets MoveBack return.
// BringIn(string...) and Dismiss() go through the virtual BringIn(panel, dir) and Dismiss(dir),
// which the game's managers override.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Forwards,
		Backwards,
		Auto
	}

	private static UIPanelManager s_instance;

	public UIPanelBase initialPanel;

	protected UIPanelBase curPanel;

	private List<UIPanelBase> m_panels = new List<UIPanelBase>();
	private List<UIPanelBase> m_history = new List<UIPanelBase>();
	private bool m_collected;

	// The first panel manager to wake (or to start, when a subclass hides Awake).
	public static UIPanelManager instance
	{
		get { return s_instance; }
	}

	public UIPanelBase CurrentPanel
	{
		get { return curPanel; }
	}

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		CollectPanels();
	}

	private void Start()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		CollectPanels();
		// The initial panel is already in place in the scene: it just becomes the current one.
		if (initialPanel != null && curPanel == null)
		{
			curPanel = initialPanel;
			m_history.Add(initialPanel);
		}
	}

	public void AddChild(GameObject go)
	{
		CollectPanels();
		UIPanelBase panel = go.GetComponent<UIPanelBase>();
		if (panel != null)
		{
			AddPanel(panel);
		}
	}

	public virtual bool MoveForward()
	{
		CollectPanels();
		int next = m_panels.IndexOf(curPanel) + 1;
		if (next >= m_panels.Count)
		{
			return false;
		}
		ShowPanel(m_panels[next]);
		return true;
	}

	// Back through the history; with none, back through the panels' order.
	public virtual bool MoveBack()
	{
		CollectPanels();
		UIPanelBase target = null;
		if (m_history.Count >= 2)
		{
			m_history.RemoveAt(m_history.Count - 1);
			target = m_history[m_history.Count - 1];
		}
		else if (m_panels.IndexOf(curPanel) > 0)
		{
			target = m_panels[m_panels.IndexOf(curPanel) - 1];
			m_history.Clear();
			m_history.Add(target);
		}
		if (target == null)
		{
			return false;
		}
		SwitchTo(target);
		return true;
	}

	public virtual void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		if (panel != null && panel != curPanel)
		{
			ShowPanel(panel);
		}
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		CollectPanels();
		foreach (UIPanelBase panel in m_panels)
		{
			if (panel != null && panel.name == panelName)
			{
				BringIn(panel, dir);
				return;
			}
		}
	}

	public void BringIn(string panelName)
	{
		BringIn(panelName, MENU_DIRECTION.Auto);
	}

	public virtual void Dismiss(MENU_DIRECTION dir)
	{
		DismissImmediate();
	}

	public void Dismiss()
	{
		Dismiss(MENU_DIRECTION.Auto);
	}

	// Nothing moves here, so this is Dismiss without telling the overrides.
	public void DismissImmediate()
	{
		if (curPanel != null)
		{
			curPanel.Dismiss();
		}
		curPanel = null;
		m_history.Clear();
	}

	private void ShowPanel(UIPanelBase panel)
	{
		SwitchTo(panel);
		m_history.Add(panel);
	}

	private void SwitchTo(UIPanelBase panel)
	{
		if (curPanel != null)
		{
			curPanel.Dismiss();
		}
		curPanel = panel;
		panel.BringIn();
	}

	private void CollectPanels()
	{
		if (m_collected)
		{
			return;
		}
		m_collected = true;
		CollectPanels(transform);
	}

	private void CollectPanels(Transform parent)
	{
		foreach (Transform child in parent)
		{
			UIPanelBase panel = child.GetComponent<UIPanelBase>();
			if (panel != null)
			{
				AddPanel(panel);
			}
			else if (child.GetComponent<UIPanelManager>() == null)
			{
				CollectPanels(child);
			}
		}
	}

	private void AddPanel(UIPanelBase panel)
	{
		if (!m_panels.Contains(panel))
		{
			m_panels.Add(panel);
			if (panel != curPanel && panel != initialPanel)
			{
				panel.Dismiss();
			}
		}
	}
}
