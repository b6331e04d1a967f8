/*
 * Steps a material's main texture down one row of a vertical strip at fixed intervals, stops on
 * the last row, and destroys its own material copy when removed.
 */
using UnityEngine;

public class TowerRBTrail : MonoBehaviour 
{
    public float            _AnimTotalTime          = 4.0f;
    public int              _NumRows                = 1;

    private float           m_fTimer                = 0.0f;
    private int             m_nCurrentRow           = 0;
    private Vector2         m_vOffset               = new Vector2();
    private Vector2         m_vDeltaOffset          = new Vector2();

    private Material        m_COMaterial;

    private float           m_fAnimSpeed            = 1.0f;

    // Use this for initialization
    void Awake() 
    {
        m_vDeltaOffset.y = 1.0f/_NumRows;
        // Rows per second. For example, 4 rows over 4 s gives 1, so the offset moves to -0.25,
        // -0.5 and -0.75 at one-second steps and then holds.
        m_fAnimSpeed     = _NumRows/_AnimTotalTime;
        m_COMaterial     = renderer.material;
	}
	
	// Update is called once per frame
	void Update () 
    {
        m_fTimer += Time.deltaTime * m_fAnimSpeed;
        if( m_fTimer >= 1.0f )
        {
            // Subtracting 1 instead of zeroing keeps the leftover time, so the steps do not drift.
            --m_fTimer;
            if( m_nCurrentRow + 1 < _NumRows ) ++m_nCurrentRow;
            m_vOffset.y = -m_vDeltaOffset.y * m_nCurrentRow;
            m_COMaterial.SetTextureOffset("_MainTex",m_vOffset);
        }
	}
    void OnDestroy()
    {
        // renderer.material gives this renderer its own material instance, and that instance is
        // not freed along with the object.
        Destroy(m_COMaterial);
    }
}
