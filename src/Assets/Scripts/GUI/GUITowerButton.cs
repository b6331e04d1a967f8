/*
 * Runs one tower-shop button: it fills the tower icon in step with how much of the tower's price
 * the player has, plays a sound and effect when the tower becomes affordable, and starts dragging
 * a new tower on a click. Update compares GameStatus money with the prefab's Tower.TowerValue each
 * frame and eases m_fPercent toward that ratio, resizing the active texture through
 * UpdateActivePercent. SetEnabledTower and EvFadeInEnd gate all of this through m_bEnabled, and
 * Locked blocks clicks.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUITowerButton")]
public class GUITowerButton : MonoBehaviour
{
    public GameObject AvailableTower;

    private bool m_bEnabled = true;

    public MeshRenderer _COMeshObjActive;
    public MeshRenderer _COMeshObjNotActive;

    public FastGUITextureC _COFastGUIActive;

    public MeshRenderer _COMeshCanBuy;

    public FastGUIFadeInOut _COCanBuyFadeInOut;

    Tower m_COTower;

    private bool m_bLocked;
    public bool Locked { get { return m_bLocked; } set { m_bLocked = value; } }

    private bool m_bEnableBounce = false;
    public bool EnableBounce
    {
        get { return m_bEnableBounce; }
        set
        {
            m_bEnableBounce = value;
            // Turning bounce off resets the timer and restores the scale captured in Awake, so the
            // icon never stays mid-bounce.
            if (!value)
            {
                m_fTimerBounce = 0.0f;
                m_COTransform.localScale = m_vInitScale;
            }
        }
    }
    public float _BounceSpeed = 7.0f;
    public float _MaxBounceAmplitude = 0.1f;

    private float[] m_fInitV = new float[2];
    private float m_fInitH;

    private float m_fDiffV;

    private float m_fIconH;

    private float m_fPercent;
    private float m_fDestPercent;
    private float m_fTimerBounce;

    private Transform m_COTransform;
    private Vector3 m_vInitScale;

    // Use this for initialization
    private void Awake()
    {
        m_COTransform = transform;
        m_vInitScale = m_COTransform.localScale;
        // The active texture's original UV range and height are cached so partial fills can be
        // computed from them and the full icon restored later.
        m_fInitV[0] = _COFastGUIActive.UvStart.y;
        m_fInitV[1] = _COFastGUIActive.UvEnd.y;
        m_fIconH = _COFastGUIActive.Wymiary.y;
        m_fDiffV = m_fInitV[1] - m_fInitV[0];
    }

    private void Start()
    {
        if (!AvailableTower)
        {
            Debug.LogError("Nie wybrano wiezy w przycisku GUI");
        }

        m_COTower = AvailableTower.GetComponent<Tower>();

        if (transform.childCount == 0)
        {
            Debug.Log("Tower button nie dziecka z obrazkiem nieaktywnej wiezy");
        }

        // Starting both at 1 means the fill only animates once the player cannot afford the tower,
        // and no just-available sound plays at load.
        m_fDestPercent = 1.0f;
        m_fPercent = 1.0f;
        _COMeshObjNotActive.enabled = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_bEnabled)
        {
            // Money over price, clamped: 75 of 100 gives 0.75, and anything at or above the price
            // gives 1.
            m_fDestPercent = GameStatus.instance.CurrentMoney / m_COTower.TowerValue;
            m_fDestPercent = Mathf.Clamp(m_fDestPercent, 0, 1);

            if (m_fPercent != m_fDestPercent)
            {
                // Each frame closes a tenth of the remaining gap, so the speed depends on the
                // frame rate.
                m_fPercent = Mathf.Lerp(m_fPercent, m_fDestPercent, 0.1f);

                // Reaching full runs once: after the snap to 1 the values are equal and this block
                // is skipped until money drops again.
                if (m_fPercent >= 0.99f && m_fDestPercent == 1.0f)
                {
                    m_fPercent = 1.0f;

                    SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_MENU_TOWER_JUST_ACTIVE);

                    // The effect is emitted half the icon width to the right of the button's
                    // position.
                    FxManager.instance.EmitFx(FxManager.EFxId.FX_TOWER_AVAILABLE, new Vector3(transform.position.x + _COFastGUIActive.Wymiary.x / 2.0f, transform.position.y, transform.position.z));
                    _COMeshObjNotActive.enabled = false;
                    _COCanBuyFadeInOut.Visible = true;

                    _COFastGUIActive.UvStart.y = m_fInitV[0];
                    _COFastGUIActive.Wymiary.y = m_fIconH;
                    _COFastGUIActive.UpdateUVs();

                    _COFastGUIActive.UpdateSize();
                }
                else
                {
                    // The not-active overlay and can-buy indicator switch only on the first
                    // partial frame, not every frame.
                    if (_COMeshObjNotActive.enabled == false)
                    {
                        _COMeshObjNotActive.enabled = true;
                        _COCanBuyFadeInOut.Visible = false;
                    }

                    // Without this snap the Lerp would approach the target forever and the fill
                    // would be recomputed every frame.
                    if (Mathf.Abs(m_fPercent - m_fDestPercent) < 0.01f)
                    {
                        m_fPercent = m_fDestPercent;
                    }
                    UpdateActivePercent();
                }
            }

            if (m_bEnableBounce)
            {
                UpdateBounce();
            }            
        }
    }

    private void UpdateBounce()
    {
        m_fTimerBounce += Time.deltaTime * _BounceSpeed;
        // Scale swings between 1 - amplitude and 1 + amplitude times the initial scale; with 0.1
        // that is 90% to 110%.
        m_COTransform.localScale = m_vInitScale + m_vInitScale * _MaxBounceAmplitude * Mathf.Sin(m_fTimerBounce);
    }

    public void UpdateActivePercent()
    {
        // This is a second Lerp step in the same frame, on top of the one in Update.
        m_fPercent = Mathf.Lerp(m_fPercent, m_fDestPercent, 0.1f);

        // A partial fill is capped at 90%: at 0.5 the texture covers the 45% of its UV range next
        // to the original UvEnd.y and 45% of the full height; only the just-available branch
        // restores the whole icon.
        _COFastGUIActive.UvStart.y = m_fInitV[1] - m_fPercent*0.9f * m_fDiffV;
        _COFastGUIActive.Wymiary.y = m_fIconH * m_fPercent*0.9f;

        _COFastGUIActive.UpdateUVs();
        _COFastGUIActive.UpdateSize();
    }

    private void EvClick()
    {
        if (!m_bLocked)
        {
            // An affordable click outside sped-up normal mode does nothing and plays no sound; a
            // disabled or unaffordable click plays the not-active sound.
            if (m_bEnabled && GameStatus.instance.CurrentMoney >= m_COTower.TowerValue)
            {
                if (LogicManager.speedUp > 0 && Level.instance.StageState == Level.EGameState.MODE_NORMAL)
                {
                    // The drag starts from the button's position offset by half the icon size,
                    // converted to screen pixels by the GUI camera.
                    Vector2 vScreenPos = GUICamera.instance.COGUICamera.WorldToScreenPoint(transform.position + new Vector3(_COFastGUIActive.Wymiary.x / 2.0f, _COFastGUIActive.Wymiary.y / 2.0f, 0));
                    Level.instance.CreateTowerToDrag(AvailableTower, vScreenPos);
                    SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_MENU_TOWER_ACTIVE);
                }
            }
            else
            {
                SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_MENU_TOWER_NOT_ACTIVE);
            }
        }
        else
        {
            SoundManager.instance.PlaySound(SoundManager.ESoundID.STAGE_MENU_TOWER_NOT_ACTIVE);
        }
    }

    public void SetVisible(bool visible_active, bool visible_not_active)
    {
    }

    public void SetEnabledTower(bool bEnabled)
    {
        m_bEnabled = bEnabled;
    }

    public int GetTowerType()
    {
        return (int)m_COTower.TowerType;
    }

    /// <summary>
    /// Enables the button and sets the can-buy indicator from the current money.
    /// </summary>
    private void EvFadeInEnd()
    {
        m_bEnabled = true;

        //check if can buy tower and start fade out if no
        if (GameStatus.instance.CurrentMoney < m_COTower.TowerValue)
        {
            _COCanBuyFadeInOut.Visible = false;
        }
        else
        {
            _COCanBuyFadeInOut.Visible = true;
        }
    }
}
