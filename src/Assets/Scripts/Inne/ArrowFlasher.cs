/*
 * Randomly flips a two-frame texture. At random intervals between _MinTime and _MaxTime it shows
 * the right half with chance _Probability, and otherwise the left half.
 */
using UnityEngine;

public class ArrowFlasher : MonoBehaviour {
	
	public float _Probability		= 0.5f;
	public float _MinTime			= 0;
	public float _MaxTime			= 1.0f;
	public bool _DisableOnAwake		= true;
	
	public MeshRenderer _Renderer;
	//-----------------------
	//-----------------------
	private float	m_fTimer		= 0;
	private float 	m_fSwitchTime	= 1.0f;
	//-----------------------
	void Start () {
		m_fSwitchTime		= Random.Range(_MinTime,_MaxTime);
		// With _DisableOnAwake set, flashing waits until Enable is called.
		enabled				= !_DisableOnAwake;
	}
	//-----------------------
	void Update () 
	{
		m_fTimer			+= Time.deltaTime;
		
		if( m_fTimer >= m_fSwitchTime )
		{
			m_fTimer		= 0;
			m_fSwitchTime	= Random.Range(_MinTime,_MaxTime);
			
			if( Random.Range(0,1.0f) >= _Probability )
			{
				_Renderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f,0));
			}
			else
			{
				_Renderer.material.SetTextureOffset("_MainTex", new Vector2(0.5f,0));
			}
		}
	}
	//-----------------------
	public void Disable()
	{
		// Disable leaves the left half showing and restarts the interval count.
		_Renderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f,0));
		m_fTimer		= 0;
		enabled			= false;
	}
	//-----------------------
	public void Enable()
	{
		enabled			= true;
	}
}
