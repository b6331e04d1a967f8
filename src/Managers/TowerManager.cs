/*
 * Two lists are kept: towers added by EvBuyTower and taken out by EvSellTower, and generals added
 * by AddGeneral and taken out by RemoveGeneral. Destroyed entries are pruned at the start of each
 * query or broadcast. Range search and the twin-tower check measure distance on the ground plane
 * only, and the broadcasts pass sleep, wake-up, end of game and the pressable flag to every listed
 * tower.
 */
using UnityEngine;
using System.Collections.Generic;

// The towers standing on the stage (bought and dropped on a place) and the generals among them.
[AddComponentMenu("Scripts/Managers/TowerManager")]
public class TowerManager : MonoBehaviour
{
	public static TowerManager instance = null;

	private List<Tower> m_vTowers = new List<Tower>();
	private List<TowerGeneral> m_vGenerals = new List<TowerGeneral>();

	public int NumTowers
	{
		get
		{
			RemoveDestroyed();
			return m_vTowers.Count;
		}
	}

	//----------------------------
	void Awake()
	{
		if (instance != null)
		{
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		}
		instance = this;
	}
	//----------------------------
	private void RemoveDestroyed()
	{
		// !coTower is Unity's object test, so a destroyed tower is removed as well as a null one.
		m_vTowers.RemoveAll(coTower => !coTower);
		m_vGenerals.RemoveAll(coGeneral => !coGeneral);
	}
	//----------------------------
	public void EvBuyTower(Tower coTower)
	{
		RemoveDestroyed();
		// The Contains check keeps a single entry per tower.
		if (!m_vTowers.Contains(coTower))
		{
			m_vTowers.Add(coTower);
		}
		// a tower built near a standing general gets its bonus
		for (int i = 0; i < m_vGenerals.Count; ++i)
		{
			// A general skips itself, must be active and within its extended range, and the tower
			// needs a weapon; this loop runs only when a tower is bought.
			if (m_vGenerals[i] != coTower && m_vGenerals[i].IsActive && coTower.COCurrentWeapon != null
				&& DistXZ(m_vGenerals[i].transform.position, coTower.transform.position) <= m_vGenerals[i].RangeWithExtra)
			{
				coTower.EvMetGeneral(m_vGenerals[i]);
			}
		}
		if (coTower is TowerTwin)
		{
			JDAchievements.instance.EvTwinTowerBuilded();
		}
	}
	//----------------------------
	public void EvSellTower(Tower coTower)
	{
		// Destroyed towers are not pruned here; the next query does that.
		m_vTowers.Remove(coTower);
	}
	//----------------------------
	public void AddGeneral(TowerGeneral coGeneral)
	{
		if (!m_vGenerals.Contains(coGeneral))
		{
			m_vGenerals.Add(coGeneral);
		}
	}
	//----------------------------
	public void RemoveGeneral(TowerGeneral coGeneral)
	{
		m_vGenerals.Remove(coGeneral);
	}
	//----------------------------
	public List<Tower> GetTowersInRange(Vector3 vPos, float fRange)
	{
		RemoveDestroyed();
		List<Tower> vTowers = new List<Tower>();
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			if (DistXZ(m_vTowers[i].transform.position, vPos) <= fRange)
			{
				vTowers.Add(m_vTowers[i]);
			}
		}
		return vTowers;
	}
	//----------------------------
	public float GetAllTowersValue()
	{
		RemoveDestroyed();
		float fValue = 0.0f;
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			fValue += m_vTowers[i].TotalCost;
		}
		return fValue;
	}
	//----------------------------
	public void SetTowersSleep()
	{
		RemoveDestroyed();
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			m_vTowers[i].GameStatusTowerSleep();
		}
	}
	//----------------------------
	public void SetTowersWakeUp()
	{
		RemoveDestroyed();
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			m_vTowers[i].GameStatusTowerWakeUp();
		}
	}
	//----------------------------
	public void EvEndGame()
	{
		RemoveDestroyed();
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			m_vTowers[i].EvEndGame();
		}
	}
	//----------------------------
	public void AllTowersCanBePressed(bool bCanBePressed)
	{
		RemoveDestroyed();
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			m_vTowers[i].CanBePressed = bCanBePressed;
		}
	}
	//----------------------------
	// two twin towers are connected when one stands in the other's range
	public bool CheckAchiveTwinTowersConnected()
	{
		RemoveDestroyed();
		for (int i = 0; i < m_vTowers.Count; ++i)
		{
			for (int j = i + 1; j < m_vTowers.Count; ++j)
			{
				// Each pair is checked once, as j starts after i; the larger range decides, e.g.
				// ranges 3 and 5 at distance 4 connect.
				if (m_vTowers[i] is TowerTwin && m_vTowers[j] is TowerTwin
					&& DistXZ(m_vTowers[i].transform.position, m_vTowers[j].transform.position) <= Mathf.Max(m_vTowers[i].Range, m_vTowers[j].Range))
				{
					return true;
				}
			}
		}
		return false;
	}
	//----------------------------
	private float DistXZ(Vector3 vA, Vector3 vB)
	{
		// Copying B's height into A drops the vertical difference: (0,5,0) and (3,0,4) come out 5
		// apart.
		vA.y = vB.y;
		return (vA - vB).magnitude;
	}
}
