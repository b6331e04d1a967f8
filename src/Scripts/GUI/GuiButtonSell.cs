/*
 * Shows a sell button with the tower's sell price for the selected tower, and sells the tower only
 * after the mouse is held on it for _TimeToPress seconds. onClickTower stores the tower, shows the
 * meshes unless Locked, works out the price and scales the dialog in. While held, Update fills the
 * progress ring and calls SellTower when full; if released early, the ring drains back.
 * onUnselectTower and onSellTower only start hiding the dialog, and EvEndHiding turns the
 * renderers off once that hide ends. The price is refreshed when Tower raises its upgrade event
 * for the shown tower.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GuiButtonSell")]

public class GuiButtonSell : MonoBehaviour
{
	public static GuiButtonSell instance;
	public GameObject FxTowerSell;
	public GameObject _TextSellPrice;
	public DialogScaleInOut _ScaleShake;
	public MeshRenderer _MeshUpgradeProgress;
	public ProgressRing _ProgressRing;
	public float _TimeToPress = 0.5f;
	public float _ScaleAfterPressed = 1.2f;

	MeshRenderer m_COMeshObj;
	Tower m_COTower;
	MeshRenderer m_COMeshSellPrice;
	TextMesh m_COTextSellPrice;
	bool m_bUpdateStatus = false;
	float m_fTimePressed = 0f;
	bool m_bPressed = false;
	bool m_bLocked = false;
	Vector3 m_vInitScale;

	public bool Locked
	{
		get{ return m_bLocked; }
		// Locking only hides the renderers; unlocking shows nothing until the next onClickTower.
		// It needs the renderers that Start caches.
		set
		{
			m_bLocked = value;
			if(value)
			{
				m_COMeshObj.enabled = false;
				m_COMeshSellPrice.enabled = false;
			}
		}
	}

	void Awake()
	{
		// A second instance logs this message and then replaces the first as the static instance.
		if(instance != null)
		{
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		}
		instance = this;

		//subskrybujemy zdarzenia w klasie Tower
		Tower.EventTowerUpgrade += EventUpgradeTower;
	}
	void Start()
	{
		//pobranie komponentw
		m_COMeshObj = GetComponent<MeshRenderer>();

		//niektre komponenty ukrywamy
		m_COMeshObj.enabled = false;
		m_COTextSellPrice = _TextSellPrice.GetComponent<TextMesh>();
		m_COMeshSellPrice = _TextSellPrice.GetComponent<MeshRenderer>();
		m_COMeshSellPrice.enabled = false;
		SetVisibleProgress(false);

		//wstpne zerowanie zmiennych
		_ProgressRing.Percent = 0f;

		//subskrybujemy zdarzenia skryptu DialogScaleInOut
		_ScaleShake._EvHidingEnd += EvEndHiding;

		//ukrywamy dialog
		_ScaleShake.SetVisible(false);
	}

	void Update()
	{
		// The ring fills by held time over _TimeToPress. With the default 0.5 s, 0.25 s held gives
		// Percent 0.5.
		if(m_bPressed)
		{
			if(Input.GetMouseButton(0))
			{
				m_fTimePressed += Time.deltaTime;
				if(m_fTimePressed >= _TimeToPress)
				{
					// The time is clamped and the press cleared before selling, so SellTower runs
					// once per press.
					m_fTimePressed = _TimeToPress;
					m_bPressed = false;
					//przycisk wcinity odpowiedni czas, wykonujemy akcj
					SellTower();
				}
				_ProgressRing.Percent = m_fTimePressed / _TimeToPress;
			}
			else if(Input.GetMouseButtonUp(0))
			{
				m_bPressed = false;
				//przycisk zwolniony przed czasem
				transform.localScale = m_vInitScale;
			}
		}
		else if ((m_fTimePressed > 0f)&&(_ScaleShake.IsActive))
		{
			m_fTimePressed -= Time.deltaTime;
			if(m_fTimePressed < 0f)
			{
				m_fTimePressed = 0f;
			}
			_ProgressRing.Percent = m_fTimePressed / _TimeToPress;
		}
	}
	void EvClick()
	{
		// A press starts only when the button mesh is shown and the dialog is active, so Locked or
		// half-hidden buttons ignore clicks.
		if((m_COMeshObj.enabled) && (_ScaleShake.IsActive))
		{
			m_bPressed = true;
			// The current scale is saved so an early release can restore it after the button is
			// enlarged by _ScaleAfterPressed.
			m_vInitScale = transform.localScale;
			transform.localScale = m_vInitScale * _ScaleAfterPressed;
		}
	}
	void SellTower()
	{
		SoundManager.instance.PlaySound(SoundManager.ESoundID.TOWER_SELL);
		m_COTower.SellTower();

		// The effect is spawned at the tower's transform after SellTower has been called on it.
		if(FxTowerSell)
		{
			Instantiate(FxTowerSell, m_COTower.transform.position, FxTowerSell.transform.localRotation);
		}
	}
	public void onClickTower(Tower tower)
	{
		m_bUpdateStatus = true;
		m_COTower = tower;

		//ukazujemy wszystkie komponenty
		if(!m_bLocked)
		{
			m_COMeshObj.enabled = true;
			m_COMeshSellPrice.enabled = true;
			SetVisibleProgress(true);
		}
		// Every new selection starts with an empty ring and no held time.
		_ProgressRing.Percent = 0f;
		m_fTimePressed = 0f;
		UpdateTowerCost();

		//skalujemy dialog
		_ScaleShake.Reset();
		_ScaleShake.Visible = true;
	}
	public void onUnselectTower()
	{
		m_bUpdateStatus = false;
		m_bPressed = false;
		//ukrywamy wszystkie komponenty
		_ScaleShake.Visible = false;
	}
	public void onSellTower(Tower tower)
	{
		m_bUpdateStatus = false;
		m_bPressed = false;
		//ukrywamy wszystkie komponenty
		_ScaleShake.Visible = false;
	}
	void EvEndHiding()
	{
		m_COMeshSellPrice.enabled = false;
		m_COMeshObj.enabled = false;
		SetVisibleProgress(false);
	}

	public void Restart()
	{
		onUnselectTower();
	}

	void EventUpgradeTower(Tower coTower)
	{
		// Upgrade events from other towers are ignored.
		if((m_COTower != null) && (m_COTower == coTower))
		{
			UpdateTowerCost();
		}
	}

	void UpdateTowerCost()
	{
		// The price is truncated to an int and then rounded to the nearest 10. With TotalCost 137
		// and 50% it gives 68, remainder 8, so 70; 64 would give 60.
		int tosell = (int)(m_COTower.TotalCost * GameStatus.instance.GetPercentSellTower());
		int reszta = tosell % 10;
		if(reszta >= 5)
		{
			tosell += 10 - reszta;
		}
		else
		{
			tosell -= reszta;
		}
		m_COTextSellPrice.text = tosell.ToString();
	}

	void OnDestroy()
	{
		// Tower's event is static, so it is removed here to stop calls to a destroyed component.
		Tower.EventTowerUpgrade -= EventUpgradeTower;
	}

	void SetVisibleProgress(bool bVisible)
	{
		_MeshUpgradeProgress.enabled = bVisible;
		_ProgressRing.enabled = bVisible;
	}
}
