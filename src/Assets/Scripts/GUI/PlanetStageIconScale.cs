/*
 * Pulses the object's scale between 0.8 and 1.2 times its Awake scale, about once per second.
 */
using UnityEngine;


public class PlanetStageIconScale : MonoBehaviour {
	
	Vector3		m_vBasicScale;
	
	private	float	m_fTimer;
	private float 	m_fAmplituda		= 0.2f;
	
	void Awake()
	{
		m_vBasicScale = transform.localScale;
	}

	void Update()
	{
		transform.localScale 	= m_vBasicScale + m_vBasicScale * (m_fAmplituda * Mathf.Sin(m_fTimer));
		m_fTimer 				+= 6f * Time.deltaTime; 
	}
}
