using UnityEngine;

// One upgrade level's weapon of a Tower (Tower.Tower_Weapon[]): bullet prefab, power, range and the reload.
// When loaded it tells its tower; TowerRange then fires the tower at a monster in range.
[AddComponentMenu("Scripts/Tower/TowerWeapon")]
public class TowerWeapon : MonoBehaviour
{
	public GameObject Bullet;
	public Vector3 ShootOffset;
	public float WeaponRange = 3.0f;			// diameter of the range (TowerRange.Srednica)
	public float WeaponMaxPower = 1.0f;
	public float WeaponFiringSpeed = 1.0f;		// shots per second
	public float Slow = 0.0f;
	public float SlowTime = 0.0f;
	public float BulletSpeed = 5.0f;
	public float BulletActiveTime = 0.0f;
	public float BulletScaleRadius = 1.0f;
	public FxManager.EFxId _FxShootID = FxManager.EFxId.NONE;
	public Vector3 _FxOffset;
	public float _GeneralScaleRange = 1.0f;		// a general's weapon: range multiplier for the towers it meets

	private float m_fTimeToShoot = 0.0f;
	private bool m_bReadyToShoot = false;
	private Tower m_COTower;

	public float TimeToShoot
	{
		get { return m_fTimeToShoot; }
		set { m_fTimeToShoot = value; }
	}

	public float TimeToShootPercent
	{
		get { return Mathf.Clamp01(1.0f - m_fTimeToShoot * WeaponFiringSpeed); }
	}

	public bool ReadyToShoot
	{
		set
		{
			m_bReadyToShoot = value;
			if (!value)
			{
				m_fTimeToShoot = 1.0f / WeaponFiringSpeed;
			}
		}
	}

	//----------------------------
	// the tower instantiates the weapon first and parents it afterwards, so the tower is looked up here
	void Start()
	{
		for (Transform t = transform.parent; t != null && !m_COTower; t = t.parent)
		{
			m_COTower = t.GetComponent<Tower>();
		}
		LogicManager.EventLogicUpdate += LogicUpdate;
	}
	//----------------------------
	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
	}
	//----------------------------
	void LogicUpdate()
	{
		if (m_bReadyToShoot || !m_COTower || m_COTower.TowerState != Tower.ETowerState.TOWER_ACTIVE
			|| Level.instance.StageState != Level.EGameState.MODE_NORMAL)
		{
			return;
		}
		m_fTimeToShoot -= LogicManager.deltaTime;
		if (m_fTimeToShoot <= 0.0f)
		{
			m_fTimeToShoot = 0.0f;
			m_bReadyToShoot = true;
			m_COTower.SetReadyToShoot(true);
		}
	}
}
