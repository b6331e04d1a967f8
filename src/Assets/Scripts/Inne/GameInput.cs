/*
 * Reads left-mouse and Escape input once per frame in LateUpdate and routes each press by game
 * state. Outside MODE_NORMAL, a press first tries coin and gem colliders on layer 13 and otherwise
 * goes to the GUI. In MODE_NORMAL, a press tries coins and gems, then the GUI, and only then
 * towers on layer 14, keeping the chosen tower in m_GOLastTowerPressed until UnselectTower clears
 * it. The static wrappers gate Unity's mouse calls behind IsActive for other code, while
 * LateUpdate reads Input directly and is stopped only by MouseInputLocked.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Scripts/Inne/CameraInput")]
public class GameInput : MonoBehaviour 
{
    public const float TIME_TO_SHOW_TOWER_MENU = 0.2f;
    private bool KILL_MONSTERS_BY_PRESS = false;
	    
    /// <summary>
    /// Set in Awake; a second instance logs a message and replaces the first.
    /// </summary>
    public static GameInput instance = null;

	private static bool m_bIsActive = true;
	public static bool IsActive
	{
		get {return m_bIsActive;}
		set	{	m_bIsActive = value;}
	}

	/// <summary>
	/// The three wrappers return false while IsActive is false, whatever the real button state.
	/// </summary>
	public static bool GetMouseButtonDown(int nIndex)
	{
		if(!m_bIsActive)
			return false;

		return Input.GetMouseButtonDown(nIndex);
	}
	
	public static bool GetMouseButton(int nIndex)
	{
		if(!m_bIsActive)
			return false;

		return Input.GetMouseButton(nIndex);
	}
	
	public static bool GetMouseButtonUp(int nIndex)
	{
		if(!m_bIsActive)
			return false;

		return Input.GetMouseButtonUp(nIndex);
	
	}

	/// <summary>
	/// While a tower is held here, a held press in normal mode neither collects coins nor emits the
	/// finger effect.
	/// </summary>
	private GameObject m_GOLastTowerPressed = null;
	private int m_nTouchId = 0;

	private float m_fTimerTowerPressed = 0;

	private bool m_bMouseInputLocked = false;

	public bool MouseInputLocked
	{
		get {return m_bMouseInputLocked;}
		set {m_bMouseInputLocked = value;}
	}
	
	void Awake()
	{
		if(instance != null)
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		
		instance = this;
	}
	
	void LateUpdate() 
    {
		// A locked state skips everything, Escape handling included.
		if(m_bMouseInputLocked)
		{
			return;
		}

		if(Level.instance.StageState == Level.EGameState.MODE_NORMAL||
			Level.instance.StageState == Level.EGameState.PAUSE)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				GUICamera.instance.SimulateBackPressed();
			}
		}

		// Outside normal mode no tower is hit-tested, and the tower press timer is kept at zero.
		if(Level.instance.StageState != Level.EGameState.MODE_NORMAL)
		{
			m_fTimerTowerPressed = 0;

			if(Input.GetMouseButtonDown(0))
            {
				// Create a ray from the mouse point
				Ray coRayMousePoint = Camera.main.ScreenPointToRay(Input.mousePosition);
				if(!CheckRayHitCoinsGems(coRayMousePoint))
				{
					GUICamera.instance.EvMouseLBBtnPressed(0);
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				m_fTimerTowerPressed = 0;
			}
			else if(Input.GetMouseButton(0))
			{
				// Create a ray from the mouse point
				Ray coRayMousePoint = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Holding the button sweeps the ray over coins and gems, collecting each one it
				// crosses, with a finger effect under the cursor.
				CheckRayHitCoinsGems(coRayMousePoint);

				EmitFxFingerPressed(Input.mousePosition);
			}
		}
		else if(Level.instance.StageState != Level.EGameState.MODE_PAUSED && !Level.instance.IsDragingTower())
		{
			if(Input.GetMouseButtonDown(0))
	        {
				// Create a ray from the mouse point
				Ray coRayMousePoint = Camera.main.ScreenPointToRay(Input.mousePosition);
				// A coin or gem hit wins and clears any tower selection; towers are tested only
				// when the GUI returns false for the press.
				if(!CheckRayHitCoinsGems(coRayMousePoint))
				{
					if(!GUICamera.instance.EvMouseLBBtnPressed(0))
					{
                        CheckRayHitTowers(coRayMousePoint,0);
					}
				}
				else
				{
					UnselectTower();
				}
			}

			if(Input.GetMouseButton(0) && !m_GOLastTowerPressed)
			{
				// Create a ray from the mouse point
				Ray coRayMousePoint = Camera.main.ScreenPointToRay(Input.mousePosition);
				CheckRayHitCoinsGems(coRayMousePoint);

				EmitFxFingerPressed(Input.mousePosition);
			}
		}
    }

	private bool CheckRayHitCoinsGems(Ray coRay)
	{
		// In any other state no ray is cast and the result is false, so callers pass the press on
		// to the GUI. Every collider hit sends EvMouseLBClick with its hit point, and any hit
		// makes the result true.
		if(Level.instance.StageState == Level.EGameState.MODE_NORMAL ||
			Level.instance.StageState == Level.EGameState.END_GAME)
		{
			// Check if the mouse ray hits any collider in the scene
			RaycastHit[] vHit = Physics.RaycastAll(coRay, float.PositiveInfinity, 1<<13);
			for(int i=0;i<vHit.Length;i++)
			{
				vHit[i].collider.gameObject.SendMessage("EvMouseLBClick",vHit[i].point);
			}			

			if(vHit.Length > 0)
			{
				return true;
			}
			else
				return false;
		}
		else return false;
	}

    private bool CheckRayHitTowers(Ray coRay,int nTouchIndex)
    {		
        // Colliders tagged BrainTower take priority: each one is clicked, and the normal tower
        // selection is cleared.
        RaycastHit[] vHit = Physics.RaycastAll(coRay, float.PositiveInfinity, 1<<14);

        bool bHitedTowerBrain = false;
		bool bWasHited = false;
        for (int a=0; a<vHit.Length; a++) 
        {
            if(vHit[a].collider.gameObject.tag == "BrainTower")
            {
                vHit[a].collider.gameObject.SendMessage("EvMouseLBClick",vHit[a].point);
                bHitedTowerBrain = true;
            }
        }

        if(!bHitedTowerBrain)
        {            
			if(vHit.Length == 0)
			{
				UnselectTower();
			}

			GUIMenuTowerBrain.instance.HideMenu();

			// When several eligible towers are hit, the last one in hit order ends up selected.
			foreach(RaycastHit chld in vHit)
			{
				Tower tower = chld.collider.gameObject.GetComponent<Tower>();

				if(tower.CanBePressed && !GUIMenuTowerSelect.instance.IsOverTower(tower))
				{
					bWasHited = true;
					UnselectTower();
					m_GOLastTowerPressed = chld.collider.gameObject;

					if(Input.touchCount > nTouchIndex)
						m_nTouchId = Input.touches[nTouchIndex].fingerId;
				}
			}
               
            // If the ray hit towers but none was eligible, an earlier selection still stands and
            // gets OnClick again.
            if(m_GOLastTowerPressed != null)
            {
                m_GOLastTowerPressed.GetComponent<Tower>().OnClick();
				bWasHited = true;
            }
        }
        else
        {
			UnselectTower();
        }

		if(bWasHited || bHitedTowerBrain)
		{
			return true;
		}
		else
		{
			UnselectTower();

			return false;
		}
    }

    bool CheckHitMonster(Vector3 vTouchPos)
    {
        // The field starts false, so by default nothing is hit; when true, the nearest monster
        // within 0.1 of the touch point (flattened to y = 0) takes 100 damage. The result is true
        // either way.
        if (KILL_MONSTERS_BY_PRESS)
        {
            Debug.LogWarning("DO USUNIECIA W KONCOWEJ WERSJI");
            List<MonsterManager.CMonsterDistPair> lsDistancesMonsters = new List<MonsterManager.CMonsterDistPair>();
            Vector3 vMonsterToFind = Camera.main.ScreenToWorldPoint(vTouchPos);
            vMonsterToFind.y = 0;

            MonsterManager.instance.GetMonstersInRangeSorted(ref lsDistancesMonsters, vMonsterToFind, 0.1f);
            if (lsDistancesMonsters.Count > 0)
            {

                    MonsterManager.CMonsterDistPair Monster = lsDistancesMonsters[0];
                    Monster.m_COObj.Hit(100);
            }
        }
        return true;
    }

	

	private void UnselectTower()
	{
		// The select menu is hidden only when a tower was actually selected.
		if(m_GOLastTowerPressed)
		{
			GUIMenuTowerSelect.instance.HideMenu();
			m_GOLastTowerPressed = null;
		}
	}

	void OnDrawGizmos()
	{
	}

	private void EmitFxFingerPressed(Vector3 vScreenPos)
	{
		Vector3 vPos = Camera.mainCamera.ScreenToWorldPoint(vScreenPos);
		// The effect is placed at height 1 above the world point under the cursor.
		vPos.y = 1;

		FxManager.instance.EmitFx(FxManager.EFxId.FINGER_COLL_COINS,vPos);
	}
}
