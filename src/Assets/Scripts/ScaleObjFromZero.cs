using UnityEngine;

// Scales the object up from zero to its scale each time it is enabled (added, activated, or a pooled monster reused).
// Runs by itself; MyUpdate lets a spawner add the time that passed before the object existed.
[AddComponentMenu("Scripts/Inne/ScaleObjFromZero")]
public class ScaleObjFromZero : MonoBehaviour
{
	public float _ScaleTime = 0.5f;

	private Transform	m_COTransform;
	private Vector3		m_vDestScale;
	private float		m_fTimer;
	//----------------------------
	void Awake()
	{
		m_COTransform = transform;
	}
	//----------------------------
	void OnEnable()
	{
		// the scale set before enabling is the one to reach (kept when it is still zero)
		if (m_COTransform.localScale != Vector3.zero)
			m_vDestScale = m_COTransform.localScale;
		m_COTransform.localScale = Vector3.zero;
		m_fTimer = 0f;
	}
	//----------------------------
	void Update()
	{
		MyUpdate(Time.deltaTime);
	}
	//----------------------------
	public void MyUpdate(float fDeltaTime)
	{
		if (m_fTimer >= _ScaleTime)
			return;
		m_fTimer += fDeltaTime;
		m_COTransform.localScale = m_vDestScale * Mathf.Clamp01(m_fTimer / _ScaleTime);
	}
}
