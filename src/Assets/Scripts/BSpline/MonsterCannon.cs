/*
 * Holds a list of shot settings; when onMonsterReachEndPath runs, it fires the monster along a
 * randomly chosen entry and spawns the cannon's shot effect.
 */
using System;

using UnityEngine;

[Serializable]
public class CanonPathData
{
	public GameObject ShootPath;
	public float SplinePosition;
	public float Spread;
	public float MaxZ = 1.0f;
	public float FlyTime = 1.0f;
}

[AddComponentMenu("Scripts/Inne/MonsterCannon")]
public class MonsterCannon : MonoBehaviour
{
	public CanonPathData[] ShootePaths;
	public GameObject Cannon;
	
	private Cannon m_COCannon;
	
	// Use this for initialization
	private void Start ()
	{
		m_COCannon = this.Cannon.GetComponent<Cannon>();
	}
	
	private void onMonsterReachEndPath(Monster monster)
	{
		if(ShootePaths.Length > 0)
		{
			// With int arguments the maximum is excluded, so any index from 0 to Length − 1 can be
			// chosen; an empty list skips both the shot and the effect.
			int nRnd = UnityEngine.Random.Range(0, ShootePaths.Length);

			monster.ShootMonster(ShootePaths[nRnd].ShootPath, ShootePaths[nRnd].SplinePosition, ShootePaths[nRnd].Spread, ShootePaths[nRnd].MaxZ, ShootePaths[nRnd].FlyTime);
			
			//efekt wystrzelenia monstera
			GameObject go = Instantiate(m_COCannon.FxShoot) as GameObject;
			// The effect becomes a child of the cannon, placed at FxOffsetPos in the cannon's
			// local space.
			go.transform.parent = Cannon.transform;
			go.transform.localPosition = m_COCannon.FxOffsetPos;
		}
	}
}
