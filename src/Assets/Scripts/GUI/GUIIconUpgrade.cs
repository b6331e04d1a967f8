/*
 * Shows a tower's upgrade icon while that tower upgrades: a price label and a progress ring that
 * is refreshed from the tower's PercentToUpgrade. When upgrading ends, it hides the icon through
 * ScaleShake and then destroys its own GameObject. onClickTower binds the tower. If Update runs
 * with no tower bound, or after the tower is gone, it destroys the icon at once. ScaleShake's
 * EventEndHiding switches every renderer off when the hide animation ends.
 */
using UnityEngine;

// This class will do the job of updating the tower upgrade values.

[RequireComponent(typeof(ScaleShake))]
[AddComponentMenu("Scripts/GUI/GUIIconUpgrade")]
public class GUIIconUpgrade : MonoBehaviour 
{
	/// <summary>
	/// m_eStatus is never initialised, so it starts at UPGRADING, the first value.
	/// </summary>
	enum EStatus
	{
		UPGRADING,
		HIDING,
		DESTROYED
	}

	public 		ScaleShake 			_ScaleShake;
	public 		GameObject 			_TextUpgradePrice;
	public		MeshRenderer		_MeshObjActive;
	public		MeshRenderer		_MeshObjNotActive;
	public		MeshRenderer		_MeshUpgradeProgress;
	public 		ProgressRing 		_ProgressRing;
	public		AudioSource			_SfxPressed;
	
	private TextMesh 	m_COTextUpgradePrice; 
	private MeshRenderer m_COMeshUpgradePrice;
	private Tower 		m_COTower = null;
	private EStatus		m_eStatus;

	private void Awake()
	{
		if(transform.GetChildCount() == 0)
		{
			Debug.Log("Tower button nie ma dziecka z obrazkiem nieaktywnej wiezy");
		}
		
		m_COTextUpgradePrice = _TextUpgradePrice.GetComponent<TextMesh>(); 
		m_COMeshUpgradePrice = _TextUpgradePrice.GetComponent<MeshRenderer>();
		
		// Every renderer is off until a tower is bound, so nothing shows before onClickTower.
		_ProgressRing.enabled = false;
		_MeshObjActive.enabled = false;
		_MeshObjNotActive.enabled = false;
		_MeshUpgradeProgress.enabled = false;
		
		_ScaleShake.EventEndHiding += EventEndHiding;
	}

	private void Start()
	{
	}

    private void Update()
	{
		if(m_COTower == null)
		{
			Destroy(gameObject);
			// Destroy takes effect at the end of the frame, so Update keeps running; setting
			// DESTROYED here makes the switch skip the code that reads the null tower.
			m_eStatus = EStatus.DESTROYED;
		}

		switch(m_eStatus)
		{
			case EStatus.UPGRADING:
				// Once the tower leaves TOWER_UPGRADING, the hide starts once and the state moves
				// on, so it is not restarted every frame.
				if(m_COTower.TowerState == Tower.ETowerState.TOWER_UPGRADING)
				{
					UpdateUpgradeProgress();
				}
				else
				{
					//--- Tower is complete ---
					onUnselectTower();
					m_eStatus = EStatus.HIDING;
				}
			break;
			
			case EStatus.HIDING:
				//--- Destroy upgrade icon after hidding ---
				if(_ScaleShake.getState() == ScaleShake.EState.EStateNotVisible)
				{
					Destroy(gameObject);
					m_eStatus = EStatus.DESTROYED;
				}
			break;

			case EStatus.DESTROYED:
			break;

		}
    }

	public void PlaySoundUpgrade()
	{
		_SfxPressed.Play();
	}

	private void EvClick()
	{
	}
	
	public void onClickTower(Tower tower)
	{
		m_COTower = tower;
		InitIcon();
		UpdateUpgradeProgress();
	}
	
	/// <summary>
	/// Forces ScaleShake visible and enabled before hiding, so the hide animation plays from full
	/// size.
	/// </summary>
	public void onUnselectTower()
	{
		_ScaleShake.SetVisible();
		_ScaleShake.InitScale = false;
		_ScaleShake.enabled = true;
		_ScaleShake.StartHiding();
	}
	
	public void onSellTower(Tower tower)
	{
		_ScaleShake.StartHiding();
	}

	private void InitIcon()
	{
	 	_MeshObjActive.enabled = true;
		// Always the opposite of the active mesh, which was just enabled, so this one is off.
		_MeshObjNotActive.enabled = !_MeshObjActive.enabled;
		m_COMeshUpgradePrice.enabled = _MeshObjActive.enabled ;
		m_COTextUpgradePrice.text = m_COTower.UpgradeCost.ToString();
	}
	
	public void UpdateUpgradeProgress()
	{
		_MeshObjActive.enabled = true;
		_ProgressRing.enabled = true;
		_MeshUpgradeProgress.enabled = true;
		// Copies the tower's upgrade percentage into the ring; Update calls this every frame while
		// upgrading.
		_ProgressRing.Percent = m_COTower.PercentToUpgrade;
		_ProgressRing.enabled = true;
    }

	void EventEndHiding()
	{
		_MeshObjActive.enabled = false;
		_MeshObjNotActive.enabled = false;
		m_COMeshUpgradePrice.enabled = false ;
		_MeshUpgradeProgress.enabled = false;
		_ProgressRing.enabled = false;
	}

	public void Restart()
	{
		onUnselectTower();
	}
}
