/*
 * Lays out and controls the ring of research buttons around the brain tower. InitMenu runs first:
 * it projects the brain's position into GUI space, registers each child GuiButtonBrainTower whose
 * tower TowerBrain reports available, and deactivates all of them. ShowMenu and HideMenu then show
 * or hide the registered buttons, skipping pressed ones when showing, and ShowResearchTower
 * attaches the thinking icon to a button. Pause and new-monster events close the menu, and Restart
 * resets every button and the thinking icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIMenuTowerBrain : MonoBehaviour
{
    public const float ICON_SIZE = 64f;
    private const float DIST_RADIUS = 48f;

    public GameObject _ThinkingIcon;

    Vector3 THINK_ICON_OFFSET = new Vector3(15f, 15f, 0f);
	float m_fInitZPos = 10f;

    public static GUIMenuTowerBrain instance = null;

    private bool m_bIsVisible = false;

    private Vector3 m_vBrainScreenPos;
    private Vector3 m_vIconsWorldPos;

    private List<GuiButtonBrainTower> m_vActiveTowers = new List<GuiButtonBrainTower>();


    public bool IsVisible
    {
        get { return m_bIsVisible; }
    }

    private void Awake()
    {
        // A second instance is only logged; the last Awake replaces instance.
        if (instance != null)
            Debug.LogError("Moze byc tylko jedno menu dla brain !!!");

        instance = this;
		// The z set in the scene is kept for the menu, because positions converted from screen
		// space would otherwise replace it.
		m_fInitZPos = transform.position.z;
        GUIButtonPause.EventButtonPressed    += EvPausePressed;
        GUIButtonNewMonster.EventButtonPressed += EvPausePressed;
    }

    private void OnDestroy()
    {
        GUIButtonPause.EventButtonPressed -= EvPausePressed;
        GUIButtonNewMonster.EventButtonPressed -= EvPausePressed;
    }

    private void EvPausePressed()
    {
        HideMenu();
    }

    public void InitMenu()
    {
        if (TowerBrain.instance != null)
        {
            CameraStageEnter coCameraEnter = Camera.mainCamera.GetComponent<CameraStageEnter>();

            // The brain is projected between InitEnd and InitBegining, so the screen position
            // reflects the camera state InitEnd sets, while the camera is left in the state
            // InitBegining sets.
            coCameraEnter.InitEnd();
            m_vBrainScreenPos = Camera.mainCamera.WorldToScreenPoint(TowerBrain.instance.transform.position + new Vector3(0, 0, 0.5f));
            coCameraEnter.InitBegining();

            m_vIconsWorldPos = GUICamera.instance.COGUICamera.ScreenToWorldPoint(m_vBrainScreenPos);
			// The converted depth is discarded in favour of the menu's scene z.
			m_vIconsWorldPos.z = m_fInitZPos;
            this.transform.position = m_vIconsWorldPos;
            // The thinking icon sits 15 units right and up from the centre and 2.5 further on z,
            // and stays hidden until a research starts.
            _ThinkingIcon.transform.position = m_vIconsWorldPos + THINK_ICON_OFFSET + new Vector3(0f, 0f, 2.5f); ;
            _ThinkingIcon.SetActiveRecursively(false);

            GuiButtonBrainTower[] avTowers = gameObject.transform.GetComponentsInChildren<GuiButtonBrainTower>();

            for (int i = 0; i < avTowers.Length; i++)
            {
                // Unavailable buttons are deactivated too but never registered, so ShowMenu,
                // HideMenu, GetButton and Restart ignore them.
                if (TowerBrain.instance.IsAvailableTowerAndInit(avTowers[i].AvailableTower))
                {
                    avTowers[i].InitButton();
                    m_vActiveTowers.Add(avTowers[i]);
                }

                avTowers[i].gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            CameraStageEnter coCameraEnter = Camera.mainCamera.GetComponent<CameraStageEnter>();
            coCameraEnter.InitBegining();

            // Without a brain tower all direct children are deactivated and nothing is registered.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActiveRecursively(false);
            }
        }
    }

    public GuiButtonBrainTower GetButton(string strName)
    {
        // Matches the GameObject name and returns the first registered button with it, or null.
        for (int i = 0; i < m_vActiveTowers.Count; i++)
        {
            if (m_vActiveTowers[i].name == strName)
                return m_vActiveTowers[i];
        }

        return null;
    }

    public void ShowMenu()
    {
        // Repeated calls while visible do nothing; the layout is recomputed on each show from the
        // unpressed buttons only.
        if (!m_bIsVisible)
        {
            m_bIsVisible = true;

            UpdateScreenPos();

            foreach (GuiButtonBrainTower coButton in m_vActiveTowers)
            {
                if (!coButton.WasPressed)
                {
                    coButton.gameObject.SetActiveRecursively(true);
                    coButton.onClickTower();
                }

            }
        }
    }

    public void HideMenu()
    {
        if (m_bIsVisible)
        {
            // Every registered button is told to hide, pressed ones included.
            m_bIsVisible = false;

            for (int i = 0; i < m_vActiveTowers.Count; i++)
            {
                m_vActiveTowers[i].onUnselectTower();
            }
        }
    }

    public void ShowResearchTower(GuiButtonBrainTower coButton)
    {
        // The button moves to the thinking icon's x and y, and the icon is reparented under it at
        // a fixed local offset so the two move together.
        coButton.transform.position = m_vIconsWorldPos + THINK_ICON_OFFSET;
        _ThinkingIcon.active = true;
        _ThinkingIcon.transform.parent = coButton.transform;
        _ThinkingIcon.transform.localScale = Vector3.one;
        _ThinkingIcon.transform.localPosition = new Vector3(-3.083359f, -1.597244f, 2f);

        coButton.onClickTower();
    }

    public void ShowResearchComplited(GuiButtonBrainTower coButton)
    {
    }

    private void UpdateScreenPos()
    {
        int iTowersCount = 0;
        for (int i = 0; i < m_vActiveTowers.Count; i++)
        {
            if (!m_vActiveTowers[i].WasPressed)
                ++iTowersCount;
        }

        if (iTowersCount > 0)
        {
            // Unpressed buttons are spread evenly on a circle of radius DIST_RADIUS around the
            // brain, starting straight up and turning counterclockwise: with 3 buttons the step is
            // 120 degrees, giving offsets (0, 48), (-41.6, -24) and (41.6, -24). With none, the
            // division is skipped.
            float fStepAngle = 360.0f / iTowersCount;

            iTowersCount = 0;
            Vector3 vLocalDelta = new Vector3(0, DIST_RADIUS, 0f);
            for (int i = 0; i < m_vActiveTowers.Count; i++)
            {
                if (!m_vActiveTowers[i].WasPressed)
                {
                    m_vActiveTowers[i].transform.position = m_vIconsWorldPos + Quaternion.Euler(0f, 0f, iTowersCount * fStepAngle) * vLocalDelta;
                    ++iTowersCount;
                }
            }
        }
    }

    public void Restart()
    {
        // The thinking icon goes back under the menu before the buttons restart, so a button
        // deactivated at the end of its hide does not take the icon with it.
        _ThinkingIcon.transform.parent = transform;
        _ThinkingIcon.active = false;
        for (int i = 0; i < m_vActiveTowers.Count; i++)
        {
            m_vActiveTowers[i].Restart();
        }
    }

    public void UnparentThinkingIcon()
    {
        _ThinkingIcon.transform.parent = transform;
    }
    public void SetParentThinkingIcon(GameObject goParent)
    {
        _ThinkingIcon.transform.parent = goParent.transform;
    }
}
