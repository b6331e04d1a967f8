/*
 * Moves the object over _MoveTime seconds once MoveForward is called, with both ends already set
 * by SetFromTo, then snaps to the end and disables itself.
 */
using UnityEngine;

// Slides its object (a tower icon) from one world position to another; enabled only while moving.
[AddComponentMenu("Scripts/GUI/MoveObjFromTo")]
public class MoveObjFromTo : MonoBehaviour
{
	public float _MoveTime = 0.3f;
	public AnimationCurve _Anim = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

	private Vector3 m_vFrom;
	private Vector3 m_vTo;
	private float m_fTimer = 0.0f;
	private Transform m_COTransform;

	//----------------------------
	void Awake()
	{
		m_COTransform = transform;
		enabled = false;
	}
	//----------------------------
	void Update()
	{
		m_fTimer += Time.deltaTime;
		if (m_fTimer < _MoveTime)
		{
			// With 0.3 s, after 0.15 s the ease-in-out curve gives 0.5, so the object is halfway.
			m_COTransform.position = Vector3.Lerp(m_vFrom, m_vTo, _Anim.Evaluate(m_fTimer / _MoveTime));
		}
		else
		{
			m_COTransform.position = m_vTo;
			enabled = false;
		}
	}
	//----------------------------
	public void SetFromTo(Vector3 vFrom, Vector3 vTo)
	{
		m_vFrom = vFrom;
		m_vTo = vTo;
	}
	//----------------------------
	public void MoveForward()
	{
		m_fTimer = 0.0f;
		m_COTransform.position = m_vFrom;
		enabled = true;
	}
}
