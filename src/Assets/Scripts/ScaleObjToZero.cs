using UnityEngine;

// Scales the object down to zero once enabled (or added), then does _EndAction.
// On prefabs it is kept disabled until the object has to vanish.
[AddComponentMenu("Scripts/Inne/ScaleObjToZero")]
public class ScaleObjToZero : MonoBehaviour
{
	public enum EAction
	{
		NONE,
		OBJECT_DEACTIVATE
	}

	public EAction	_EndAction;
	public float	_ScaleTime = 0.5f;

	private Vector3	m_vInitScale;
	private float	m_fTimer;
	//----------------------------
	void OnEnable()
	{
		m_vInitScale	= transform.localScale;
		m_fTimer		= 0f;
	}
	//----------------------------
	void Update()
	{
		m_fTimer += Time.deltaTime;
		transform.localScale = m_vInitScale * (1f - Mathf.Clamp01(m_fTimer / _ScaleTime));
		if (m_fTimer >= _ScaleTime)
		{
			enabled = false;
			if (_EndAction == EAction.OBJECT_DEACTIVATE)
				gameObject.SetActiveRecursively(false);
		}
	}
}
