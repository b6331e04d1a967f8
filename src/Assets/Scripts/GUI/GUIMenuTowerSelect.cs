/*
 * Positions and drives the upgrade and sell buttons that pop up beside a selected tower. One
 * instance registers itself as the static instance, and towers reach it through onClickTower,
 * which forwards the tower to both buttons, moves the menu over the tower and tells GameStatus.
 * The selected tower in m_COTower is the shared state: the sell, unselect, hide and restart paths
 * all tell both buttons and clear it. The pause and new-monster buttons' static events close the
 * menu, and OnDestroy removes those handlers.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIMenuTowerSelect")]
public class GUIMenuTowerSelect : MonoBehaviour
{
    public float _iPodScale = 2f;
    public GUIButtonUpgrade _BtnUpgrade;
    public GuiButtonSell _BtnSell;

    public Vector2 _TowerMenuSize;
    public Vector2 _TowerOffset;

    private Tower m_COTower;
    private Vector2 m_vHalfMenuSize;

    private bool m_bLocked;
    public bool Locked { get { return m_bLocked; } set { m_bLocked = value; } }

    public static GUIMenuTowerSelect instance = null;

    private void Awake()
    {
        if (instance != null)
        {
            Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
        }

        // Each Awake overwrites instance, so with duplicates the last one to wake wins and the
        // earlier one is only logged.
        instance = this;

        // Below 1024 pixels wide the whole menu is enlarged by _iPodScale; otherwise the factor is
        // forced to 1 so the edge tests in UpdateScreenPos use the unscaled menu size.
        if (Screen.width < 1024) transform.localScale *= _iPodScale;
        else _iPodScale = 1f;
        // The half size stays unscaled because it feeds the buttons' local positions, which the
        // transform's scale already enlarges.
        m_vHalfMenuSize = _TowerMenuSize * 0.5f;

        GUIButtonNewMonster.EventButtonPressed += EvBtnInfoPressed;
        GUIButtonPause.EventButtonPressed += EvBtnPausePressed;
    }

    public void onClickTower(Tower tower)
    {
        if (!Locked)
        {
            // The tower is stored before the checks, so a null or upgrading tower still replaces
            // the selection and IsOverTower reports it, although no buttons are shown.
            m_COTower = tower;

            if (m_COTower != null && !m_COTower.IsUpgrading)
            {
                _BtnUpgrade.onClickTower(tower);
                _BtnSell.onClickTower(tower);

                UpdateScreenPos();

                GameStatus.instance.EvShowTowerMenu(m_COTower);
            }
        }
    }

    /// <summary>
    /// Moves the menu onto the tower and makes it the selection without notifying the buttons or
    /// GameStatus.
    /// </summary>
    public void PlaceOverTower(Tower tower)
    {
        m_COTower = tower;

        if (m_COTower != null)
        {
            UpdateScreenPos();
        }
    }

    public void onSellTower(Tower tower)
    {
        _BtnUpgrade.onSellTower(tower);
        _BtnSell.onSellTower(tower);
        m_COTower = null;
    }

    public void onUnselectTower()
    {
        // Unity's bool conversion is false for a null or destroyed tower, so nothing happens when
        // nothing is selected.
        if (m_COTower)
        {
            _BtnUpgrade.onUnselectTower();
            _BtnSell.onUnselectTower();
            m_COTower = null;
        }
    }

    /// <summary>
    /// Unlike onUnselectTower, this also tells the selected tower itself to unselect.
    /// </summary>
    public void HideMenu()
    {
        if (m_COTower)
        {
            _BtnUpgrade.onUnselectTower();
            _BtnSell.onUnselectTower();
            m_COTower.UnselectTower();
            m_COTower = null;
        }

    }

    public void onUnselectTower(Tower coTower)
    {
        // Clears when nothing is selected or when coTower is the selected one; an unselect from
        // any other tower leaves the current selection alone.
        if (m_COTower == null || coTower == m_COTower)
        {
            m_COTower = null;
            _BtnUpgrade.onUnselectTower();
            _BtnSell.onUnselectTower();
        }
    }

    public void Restart()
    {
        _BtnUpgrade.Restart();
        _BtnSell.Restart();
        m_COTower = null;
    }

    public bool IsOverTower(Tower coTower)
    {
        return m_COTower == coTower;
    }

    private void UpdateScreenPos()
    {
        // The tower's position goes through the main camera to screen pixels and back through the
        // GUI camera, so the menu sits over the tower in GUI space; the screen depth is reused and
        // 50 is added on z.
        Vector3 vPos = UnityEngine.Camera.mainCamera.WorldToScreenPoint(m_COTower.transform.position);
        transform.position = GUICamera.instance.COGUICamera.ScreenToWorldPoint(vPos) + new Vector3(0, 0, 50);

        bool bUpperPos = false;
        bool bRightPos = false;

        bool bLeftPos = false;

        // Edge tests work in screen pixels with the scaled menu size: with width 960, _iPodScale 2
        // and _TowerMenuSize.x 100, a tower at x 800 gives 800 + 200 > 960, so the right-edge
        // layout is used. Right is tested first, so it wins when the tower is too close to both
        // sides.
        if (vPos.y + _TowerMenuSize.y * _iPodScale > Screen.height)
            bUpperPos = true;

        if (vPos.x + _TowerMenuSize.x * _iPodScale > Screen.width)
        {
            bRightPos = true;
        }
        else if (vPos.x - _TowerMenuSize.x * _iPodScale < 0)
        {
            bLeftPos = true;
        }

        // By default both buttons sit above the tower, upgrade to the left and sell to the right;
        // near the top they move below, and near a side edge one button goes above or below and
        // the other to the side away from the edge, pushed out by _TowerOffset.
        if (bUpperPos)
        {
            if (bRightPos)
            {
                _BtnUpgrade.transform.localPosition = new Vector3(0, -m_vHalfMenuSize.y - _TowerOffset.y, 0.0f);
                _BtnSell.transform.localPosition = new Vector3(-m_vHalfMenuSize.x - _TowerOffset.x, 0, 0.0f);
            }
            else if (bLeftPos)
            {
                _BtnSell.transform.localPosition = new Vector3(0, -m_vHalfMenuSize.y - _TowerOffset.y, 0.0f);
                _BtnUpgrade.transform.localPosition = new Vector3(m_vHalfMenuSize.x + _TowerOffset.x, 0, 0.0f);
            }
            else
            {
                _BtnUpgrade.transform.localPosition = new Vector3(-m_vHalfMenuSize.x, -m_vHalfMenuSize.y, 0.0f);
                _BtnSell.transform.localPosition = new Vector3(m_vHalfMenuSize.x, -m_vHalfMenuSize.y, 0.0f);
            }
        }
        else
        {
            if (bRightPos)
            {
                _BtnSell.transform.localPosition = new Vector3(0, m_vHalfMenuSize.y + _TowerOffset.y, 0.0f);
                _BtnUpgrade.transform.localPosition = new Vector3(-m_vHalfMenuSize.x - _TowerOffset.x, 0, 0.0f);

            }
            else if (bLeftPos)
            {
                _BtnSell.transform.localPosition = new Vector3(m_vHalfMenuSize.x + _TowerOffset.x, 0, 0.0f);
                _BtnUpgrade.transform.localPosition = new Vector3(0, m_vHalfMenuSize.y + _TowerOffset.y, 0.0f);
            }
            else
            {
                _BtnUpgrade.transform.localPosition = new Vector3(-m_vHalfMenuSize.x, m_vHalfMenuSize.y, 0.0f);
                _BtnSell.transform.localPosition = new Vector3(m_vHalfMenuSize.x, m_vHalfMenuSize.y, 0.0f);
            }
        }
    }

    private void EvBtnInfoPressed()
    {
        HideMenu();
    }

    private void EvBtnPausePressed()
    {
        HideMenu();
    }

    void OnDestroy()
    {
        // Without unsubscribing, the static events would keep calling into this destroyed
        // component.
        GUIButtonNewMonster.EventButtonPressed -= EvBtnInfoPressed;
        GUIButtonPause.EventButtonPressed -= EvBtnPausePressed;
    }
}
