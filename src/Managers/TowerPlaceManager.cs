using UnityEngine;

// All TowerPlaces of the stage. They start hidden and pop up one after another (at once, or when a tutorial asks);
// a tutorial also locks them, blinks them and hangs texts on them.
[AddComponentMenu("Scripts/Managers/TowerPlaceManager")]
public class TowerPlaceManager : MonoBehaviour
{
	public delegate void delegateVoid();
	public static event delegateVoid EventEndPopUpTowerPlaces;

	public static TowerPlaceManager instance = null;

	public float _PopUpDelay = 0.15f;	// between two places
	public float _PopUpTime = 0.3f;		// growing of one place

	private TowerPlace[] m_tPlaces = new TowerPlace[0];
	private Vector3[] m_tInitScales;
	private bool m_bAutoEnablePopUp = true;
	private bool m_bWaitForPopUp = false;
	private bool m_bPopUpActive = false;
	private int m_nNumShown = 0;
	private float m_fTimer = 0.0f;

	public bool AutoEnablePopUp
	{
		set { m_bAutoEnablePopUp = value; }
	}

	//----------------------------
	void Awake()
	{
		if (instance != null)
		{
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);
		}
		instance = this;

		Object[] tObjects = FindObjectsOfType(typeof(TowerPlace));
		m_tPlaces = new TowerPlace[tObjects.Length];
		m_tInitScales = new Vector3[tObjects.Length];
		for (int i = 0; i < tObjects.Length; ++i)
		{
			m_tPlaces[i] = tObjects[i] as TowerPlace;
			m_tInitScales[i] = m_tPlaces[i].transform.localScale;
		}
		Init();
	}
	//----------------------------
	// the pop-up starts after every Start has run, so a tutorial can still turn AutoEnablePopUp off
	void Update()
	{
		if (m_bWaitForPopUp && m_bAutoEnablePopUp)
		{
			ActivatePopUp();
		}
		if (m_bPopUpActive)
		{
			UpdatePopUp();
		}
	}
	//----------------------------
	// places free, without texts, hidden until the pop-up
	public void Init()
	{
		Color coWhite = Color.white;
		for (int i = 0; i < m_tPlaces.Length; ++i)
		{
			m_tPlaces[i].ResetPlace();
			m_tPlaces[i].SetBlend(ref coWhite);
			m_tPlaces[i].transform.localScale = Vector3.zero;
		}
		m_bWaitForPopUp = true;
		m_bPopUpActive = false;
	}
	//----------------------------
	public void ActivatePopUp()
	{
		m_bWaitForPopUp = false;
		m_bPopUpActive = true;
		m_nNumShown = 0;
		m_fTimer = 0.0f;
	}
	//----------------------------
	private void UpdatePopUp()
	{
		m_fTimer += Time.deltaTime;
		bool bEnd = true;
		for (int i = 0; i < m_tPlaces.Length; ++i)
		{
			float fTime = (m_fTimer - i * _PopUpDelay) / _PopUpTime;
			if (fTime > 0.0f && i >= m_nNumShown)
			{
				m_nNumShown = i + 1;
				SoundManager.instance.PlaySound(SoundManager.ESoundID.TOWER_PLACE_SHOW);
			}
			fTime = Mathf.Clamp01(fTime);
			bEnd &= fTime >= 1.0f;
			// grows with a small overshoot
			m_tPlaces[i].transform.localScale = m_tInitScales[i] * (fTime + Mathf.Sin(fTime * Mathf.PI) * 0.3f);
		}
		if (bEnd)
		{
			m_bPopUpActive = false;
			if (EventEndPopUpTowerPlaces != null)
			{
				EventEndPopUpTowerPlaces();
			}
		}
	}
	//----------------------------
	public void LockAllPlaces(bool bFree)
	{
		for (int i = 0; i < m_tPlaces.Length; ++i)
		{
			m_tPlaces[i].IsFree = bFree;
		}
	}
	//----------------------------
	public void AddTextToTowerPlace(TowerPlace coPlace, GameObject goText, Vector3 vOffset)
	{
		coPlace.AddText(goText, vOffset);
	}
	//----------------------------
	public void SetBlendToAllPlaces(ref Color coColor)
	{
		for (int i = 0; i < m_tPlaces.Length; ++i)
		{
			m_tPlaces[i].SetBlend(ref coColor);
		}
	}
	//----------------------------
	public void SetBlendToAllTextPlaces(ref Color coColor)
	{
		for (int i = 0; i < m_tPlaces.Length; ++i)
		{
			m_tPlaces[i].SetTextBlend(ref coColor);
		}
	}
	//----------------------------
	public void HideTextInAllPlaces()
	{
		for (int i = 0; i < m_tPlaces.Length; ++i)
		{
			m_tPlaces[i].RemoveText();
		}
	}
}
