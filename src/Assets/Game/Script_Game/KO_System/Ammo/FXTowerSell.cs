/*
 * Stretches the object vertically and fades its mesh out over ActiveTime seconds, then destroys
 * the object. Start shifts the object left by half the FastGUITextureC width, takes the child mesh
 * and fills an all-white color array with one entry per vertex. Update then grows the y scale at a
 * fixed rate and writes the remaining-time fraction into every vertex alpha through SetBlend.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/FXTowerSell")]
[RequireComponent(typeof(FastGUITextureC))]
public class FXTowerSell : MonoBehaviour 
{
	#region variable
	/*pubic*/
	public  float					MaxScale     = 0.1f;
	public  float                   ActiveTime   = 2.0f;

	/*protected*/

	/*private*/
	private float					m_fDeltaScale;
	private Vector3					m_vBaseScale = new Vector3();
	private FastGUITextureC			m_COFastGUI;
	private Color[]  				m_tColors;
	private Mesh					m_COMesh;
	private float					m_fTimer;
	private Transform				m_COTransform;
	#endregion
	
	#region initialization

	// Use this for initialization
	void Start()
	{
		m_COTransform = transform;

		m_COMesh = new Mesh();
		// Growth rate per second, so the y scale gains MaxScale in total over the effect; with the
		// defaults 0.1 / 2 = 0.05 per second.
		m_fDeltaScale = MaxScale / ActiveTime;
		m_vBaseScale = m_COTransform.localScale;
		m_COFastGUI = GetComponentInChildren<FastGUITextureC>();

		float fTmpOffset = m_COFastGUI.Wymiary.x / 2.0f;

		m_COTransform.position -= new Vector3(fTmpOffset, 0.0f, 0.0f);

		// The temporary Mesh is released and replaced by the child's MeshFilter mesh, which
		// OnDestroy destroys in turn.
		Destroy(m_COMesh);
		m_COMesh = GetComponentInChildren<MeshFilter>().mesh;

		m_fTimer = ActiveTime;

		m_tColors = new Color[m_COMesh.vertices.Length];
		for(int i = 0; i < m_tColors.Length; i++)
		{
			m_tColors[i] = new Color(1,1,1,1);
		}

	}
	
	#endregion

	#region update
	// Update is called once per frame
	void Update () 
	{
		m_fTimer -= Time.deltaTime;
		if (m_fTimer > 0)
		{
			m_vBaseScale.y += m_fDeltaScale * Time.deltaTime;
			m_COTransform.localScale = m_vBaseScale;
			// Alpha is the fraction of time left, for example 0.5 s left of 2 s gives 0.25.
			SetBlend(m_fTimer / ActiveTime);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	void OnDestroy()
	{
		Destroy(m_COMesh);
	}
	#endregion
	
	#region normalne
	private void SetBlend(float fBlend)
	{
		for(int i = 0; i < m_tColors.Length; i++)
		{
			m_tColors[i].a = fBlend;
		}
		m_COMesh.colors = m_tColors;
	}
	#endregion
}
