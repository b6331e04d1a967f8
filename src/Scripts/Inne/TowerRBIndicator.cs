/*
 * Shows a pulsing mesh at a tower's weapon point while a monster is within the tower's range, and
 * fades its alpha in and out. Awake caches the components and hides the renderer. Start places the
 * mesh, takes the renderer's material and sets its "_Color" alpha to zero, and subscribes to the
 * tower's upgrade delegate so the mesh follows the new weapon offset. Update runs a four-state
 * machine only while the parent tower is active, and each state polls MonsterManager from the
 * position of the tower's range object.
 */
using UnityEngine;

[RequireComponent(typeof(MoveMaterialOffset))]
public class TowerRBIndicator : MonoBehaviour 
{
    /// <summary>
    /// HIDE and ACTIVE hold steady and only watch the range. FADE_IN and FADE_OUT move m_fBlend
    /// between 0 and 1, and either one can reverse into the other partway through a fade.
    /// </summary>
    private enum EState
    {
        HIDE,
        FADE_IN,
        FADE_OUT,
        ACTIVE
    }

    /// <summary>
    /// Alpha change per second; at 2.0 a full fade takes 0.5 s.
    /// </summary>
    public float            _BlendSpeed                 = 2.0f;

    public Tower            _ParentTower;

    private MeshRenderer    m_CORenderer;

    private Transform       m_COTransform;
    private EState          m_eState                    = EState.HIDE;
    private float           m_fBlend                    = 0.0f;
    private Color           m_COCOlor;
    private Material        m_COMaterial;
    private MoveMaterialOffset m_COAnim;
    private Transform       m_COTransformTowerRange;

    // Use this for initialization
    void Awake() 
    {
        m_CORenderer                = this.GetComponent<MeshRenderer>();
        m_CORenderer.enabled        = false;
        m_COAnim                    = this.GetComponent<MoveMaterialOffset>();
        m_COTransform               = this.transform;
    }
	void Start () 
    {
        _ParentTower._DelegateTowerUpgrade  += EvTowerUpgrade;
        m_COTransform.position              = _ParentTower.transform.position + _ParentTower.WeaponOffset;
        m_COMaterial                        = this.gameObject.renderer.material;
        m_COCOlor                           = m_COMaterial.GetColor("_Color");
        // Alpha starts at 0, so the mesh is invisible when the renderer is first enabled.
        m_COCOlor.a                         = m_fBlend;
        m_COMaterial.SetColor("_Color",m_COCOlor);
        m_COAnim.enabled                    = false;

        // Range checks are centred on this object's position, not on the tower's own transform.
        m_COTransformTowerRange             = _ParentTower._TowerRangeActive.transform;
	}
    void Update()
    {
        // While the tower is inactive, the state and alpha stay where they are.
        if( _ParentTower.IsActive )
        {
            switch( m_eState )
            {
                case EState.HIDE:       UpdateHide();       break;
                case EState.FADE_IN:    UpdateFadeIn();     break;
                case EState.ACTIVE:     UpdateActive();     break;
                case EState.FADE_OUT:   UpdateFadeOut();    break;
            }
        }
    }

    private void UpdateHide()
    {
        if( MonsterManager.instance.IstMonsterInRange( m_COTransformTowerRange.position, _ParentTower.Range, _ParentTower ) )
        {
            // The renderer and offset animation are switched on here, and switched off only when a
            // fade-out reaches zero.
            m_CORenderer.enabled    = true;
            m_COAnim.enabled        = true;
            m_eState                = EState.FADE_IN;
        }
    }
    private void UpdateActive()
    {
        if( !MonsterManager.instance.IstMonsterInRange( m_COTransformTowerRange.position, _ParentTower.Range, _ParentTower ) )
        {
            m_eState = EState.FADE_OUT;
        }
    }
    private void UpdateFadeIn()
    {
        if( !MonsterManager.instance.IstMonsterInRange( m_COTransformTowerRange.position, _ParentTower.Range, _ParentTower ) )
        {
            m_eState = EState.FADE_OUT;
        }
        else
        {
            // Example: at _BlendSpeed 2 and 60 fps, each frame adds about 0.033, so alpha reaches
            // 1 after about 30 frames and is clamped there.
            m_fBlend += _BlendSpeed * Time.deltaTime;
            if( m_fBlend >= 1.0f )
            {
                m_fBlend = 1.0f;
                m_eState = EState.ACTIVE;
            }

            m_COCOlor.a = m_fBlend;
            m_COMaterial.SetColor("_Color",m_COCOlor);
        }
    }
    private void UpdateFadeOut()
    {
        // A monster coming back during a fade-out reverses into FADE_IN from the current alpha
        // instead of restarting at zero.
        if( MonsterManager.instance.IstMonsterInRange( m_COTransformTowerRange.position, _ParentTower.Range, _ParentTower ) )
        {
            m_eState = EState.FADE_IN;
        }
        else
        {
            m_fBlend -= _BlendSpeed * Time.deltaTime;
            if( m_fBlend <= 0.0f )
            {
                m_fBlend = 0.0f;
                m_eState = EState.HIDE;

                m_CORenderer.enabled = false;
                m_COAnim.enabled        = false;
            }

            m_COCOlor.a = m_fBlend;
            m_COMaterial.SetColor("_Color",m_COCOlor);
        }
    }

    /// <summary>
    /// Hooked to the tower's upgrade delegate in Start; it recomputes the position so the indicator
    /// sits at the tower's current weapon offset after an upgrade.
    /// </summary>
    public void EvTowerUpgrade()
    {
        m_COTransform.position = _ParentTower.transform.position + _ParentTower.WeaponOffset;
    }
}
