/*
 * Drives the upgrade button of the tower menu. onClickTower binds the tapped tower and starts the
 * _ScaleShake show animation. While a tower is bound, Update keeps the active or greyed mesh in
 * step with CanBuy, and EvClick buys when allowed. onUnselectTower and onSellTower stop the status
 * updates and start the hide animation. The meshes go off only when _EvHidingEnd arrives, so they
 * stay visible while the menu animates out. Setting Locked hides the meshes, and they stay off
 * until unlocked and another tower is tapped.
 */
using UnityEngine;

// The "upgrade" button of the tower menu (GUIMenuTowerSelect), beside GuiButtonSell. Shows the upgrade price;
// a tap buys the selected tower's next level when the money is there, and leaves an upgrade icon (GUIIconUpgrade)
// over the tower while it upgrades.
[AddComponentMenu("Scripts/GUI/GUIButtonUpgrade")]
public class GUIButtonUpgrade : MonoBehaviour
{
	public static GUIButtonUpgrade instance;
	public GameObject _IconUpgrade;				// GUIIconUpgrade prefab
	public GameObject _TextUpgradePrice;
	public MeshRenderer _MeshObjNotActive;		// shown instead of the button when the upgrade can't be bought
	public DialogScaleInOut _ScaleShake;

	MeshRenderer m_COMeshObj;
	MeshRenderer m_COMeshUpgradePrice;
	TextMesh m_COTextUpgradePrice;
	Tower m_COTower;
	bool m_bUpdateStatus = false;
	bool m_bLocked = false;

	public bool Locked
	{
		set
		{
			m_bLocked = value;
			if (value)
			{
				ShowMeshes(false);
			}
		}
	}

	//----------------------------
	void Awake()
	{
		if (instance != null)
		{
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		}
		// The last Awake wins: a second instance only logs, then replaces the first.
		instance = this;
		m_COMeshObj = GetComponent<MeshRenderer>();
		m_COTextUpgradePrice = _TextUpgradePrice.GetComponent<TextMesh>();
		m_COMeshUpgradePrice = _TextUpgradePrice.GetComponent<MeshRenderer>();
	}
	//----------------------------
	void Start()
	{
		ShowMeshes(false);
		_ScaleShake._EvHidingEnd += EvEndHiding;
		_ScaleShake.SetVisible(false);
	}
	//----------------------------
	void Update()
	{
		if (m_bUpdateStatus && !m_bLocked && m_COTower)
		{
			bool bCanBuy = CanBuy();
			if (m_COMeshObj.enabled != bCanBuy)
			{
				m_COMeshObj.enabled = bCanBuy;
				_MeshObjNotActive.enabled = !bCanBuy;
			}
		}
	}
	//----------------------------
	void EvClick()
	{
		// A tap counts only with a bound tower, while unlocked and while the menu animation
		// reports active.
		if (!m_bUpdateStatus || m_bLocked || !m_COTower || !_ScaleShake.IsActive)
		{
			return;
		}
		if (CanBuy())
		{
			Tower coTower = m_COTower;
			coTower.BuyUpgrade();
			GUIIconUpgrade coIcon = CreateIcon(coTower);
			coIcon.PlaySoundUpgrade();
			GUIMenuTowerSelect.instance.HideMenu();
		}
		else
		{
			SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_MENU_TOWER_NOT_ACTIVE);
		}
	}
	//----------------------------
	bool CanBuy()
	{
		// Affordable only if the tower has a next level, isn't already upgrading, and the money
		// covers the cost. With 150 coins and an UpgradeCost of 150 it can be bought.
		return m_COTower.IsUpgradeable && !m_COTower.IsUpgrading && GameStatus.instance.CurrentMoney >= m_COTower.UpgradeCost;
	}
	//----------------------------
	void ShowMeshes(bool bVisible)
	{
		m_COMeshObj.enabled = bVisible;
		m_COMeshUpgradePrice.enabled = bVisible;
		// The greyed mesh is always switched off here; onClickTower and Update set it afterwards.
		_MeshObjNotActive.enabled = false;
	}
	//----------------------------
	public void onClickTower(Tower tower)
	{
		m_COTower = tower;
		m_bUpdateStatus = true;
		// When locked the meshes stay hidden, but the price text and the show animation below
		// still run.
		if (!m_bLocked)
		{
			ShowMeshes(true);
			m_COMeshObj.enabled = CanBuy();
			_MeshObjNotActive.enabled = !m_COMeshObj.enabled;
		}
		// A tower with no further level shows no price.
		m_COTextUpgradePrice.text = tower.IsUpgradeable ? tower.UpgradeCost.ToString() : string.Empty;

		// Going back to the hidden start state first makes every tap replay the show animation
		// from its beginning.
		_ScaleShake.Reset();
		_ScaleShake.Visible = true;
	}
	//----------------------------
	public void onUnselectTower()
	{
		m_bUpdateStatus = false;
		_ScaleShake.Visible = false;
	}
	//----------------------------
	public void onSellTower(Tower tower)
	{
		m_bUpdateStatus = false;
		// Unlike onUnselectTower, the tower is dropped, so Update and EvClick ignore it until
		// another tower is tapped.
		m_COTower = null;
		_ScaleShake.Visible = false;
	}
	//----------------------------
	public void Restart()
	{
		onUnselectTower();
	}
	//----------------------------
	void EvEndHiding()
	{
		ShowMeshes(false);
	}
	//----------------------------
	// the upgrade icon stands where this button is (GUIMenuTowerSelect placed it over the tower)
	public void CreateUpgradeIcon(Tower coTower)
	{
		CreateIcon(coTower);
	}
	//----------------------------
	GUIIconUpgrade CreateIcon(Tower coTower)
	{
		GameObject goIcon = Instantiate(_IconUpgrade, transform.position, _IconUpgrade.transform.rotation) as GameObject;
		// Put under the menu's parent rather than under the menu itself.
		goIcon.transform.parent = GUIMenuTowerSelect.instance.transform.parent;
		GUIIconUpgrade coIcon = goIcon.GetComponent<GUIIconUpgrade>();
		coIcon.onClickTower(coTower);
		return coIcon;
	}
	//----------------------------
	void OnDestroy()
	{
		// Unsubscribes so _ScaleShake no longer calls back into this destroyed button.
		_ScaleShake._EvHidingEnd -= EvEndHiding;
	}
}
