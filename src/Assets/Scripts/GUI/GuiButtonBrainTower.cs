/*
 * Drives one research button in the brain-tower menu: it shows the research price, switches
 * between its active mesh and the Tower-off child as money changes, and on a valid click pays the
 * cost and hands itself to TowerBrain. Showing and hiding go through the child ScaleShake, and
 * when hiding ends the button restores its icon layout and deactivates its whole object.
 * WasPressed is the shared state: once set, Update stops switching looks and GUIMenuTowerBrain
 * skips the button when laying out or showing the menu.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GuiButtonSell")]
public class GuiButtonBrainTower : MonoBehaviour
{
    /// <summary>
    /// The icon is split into a fixed part of this fraction and a variable part that SetIconVisible
    /// scales.
    /// </summary>
    float OffsetDelta = 0.2f;

    public GameObject AvailableTower;

    ScaleShake m_COScaleShake;
    FastGUITextureC m_COFastGUI;

    bool m_bWasPressed;

    Vector2 m_vDeltaUV;
    float m_fOffsetDeltaUV;
    float m_fOffsetDeltaSize;
    Vector2 m_vStartUV, m_vEndUV;
    float m_fSizeY;

    MeshRenderer m_COMeshActive;

    float m_fTowerCost;

    public GameObject GONotActive
    {
        get { return m_GONotActive; }
    }

    public GameObject GOPrice
    {
        get { return m_GOPrice; }
    }

    FastGUITextureC m_COFastGUINotActive;
    GameObject m_GONotActive;
    GameObject m_GOPrice;

    public bool WasPressed
    {
        get { return m_bWasPressed; }
        set { m_bWasPressed = value; }
    }    
    
    public ScaleShake COScaleShake
    {
        get { return m_COScaleShake; }
    }

    // Use this for initialization
    private void Awake()
    {
        m_COScaleShake = GetComponentInChildren<ScaleShake>();
        m_COMeshActive = GetComponent<MeshRenderer>();
        m_COFastGUI  = GetComponent<FastGUITextureC>();

        m_vStartUV = m_COFastGUI.UvStart;
        m_vEndUV = m_COFastGUI.UvEnd;

        // With UvStart.y 0, UvEnd.y 1 and Wymiary.y 64, the fixed part is 0.2 UV and 12.8 units
        // and the variable part 0.8 UV and 51.2 units.
        m_vDeltaUV = m_COFastGUI.UvEnd - m_COFastGUI.UvStart;
        m_fOffsetDeltaUV = OffsetDelta * m_vDeltaUV.y;
        m_vDeltaUV.y = (1.0f - OffsetDelta) * m_vDeltaUV.y;

        m_fSizeY = m_COFastGUI.Wymiary.y;
        m_fOffsetDeltaSize = OffsetDelta * m_fSizeY;
        m_fSizeY = (1.0f - OffsetDelta) * m_fSizeY;

        // Children named Tower-off and Price must exist; FindChild returns null otherwise and the
        // .gameObject access throws.
        m_GONotActive = gameObject.transform.FindChild("Tower-off").gameObject;
        m_GOPrice = gameObject.transform.FindChild("Price").gameObject;
        m_COFastGUINotActive = m_GONotActive.GetComponent<FastGUITextureC>();

        // EventEndHiding finishes every hide by deactivating the button.
        m_COScaleShake.EventEndHiding += new ScaleShake.delegateEvVoid(EventEndHiding);
    }

    private void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        // m_fTowerCost is 0 until InitButton runs, so before that the button always shows as
        // affordable.
        if (!m_bWasPressed && GameStatus.instance != null)
        {
            if (GameStatus.instance.CurrentMoney < m_fTowerCost && m_COMeshActive.enabled)
            {
                m_COMeshActive.enabled = false;
                GONotActive.active = true;
            }
            else if (!m_COMeshActive.enabled && GameStatus.instance.CurrentMoney >= m_fTowerCost)
            {
                m_COMeshActive.enabled = true;
                GONotActive.active = false;
            }
        }
    }

    private void EvClick()
    {
        // A click counts only once the show animation has reached the visible state, so clicks
        // while showing or hiding are ignored.
        if (!m_bWasPressed && GameStatus.instance.CurrentMoney >= m_fTowerCost && m_COScaleShake.getState() == ScaleShake.EState.EStateVisible)
        {
            GameStatus.instance.CurrentMoney -= m_fTowerCost;

            m_bWasPressed = true;
            TowerBrain.instance.EvButtonBrainTowerClick(this);
            // Hiding the whole menu starts the hide animation on every registered button, this one
            // included.
            GUIMenuTowerBrain.instance.HideMenu();
        }
    }

    public void onClickTower()
    {
        m_COScaleShake.StartShowing();
    }

    public void onUnselectTower()
    {
        m_COScaleShake.StartHiding();        
    }

    void EnableHideObject()
    {
        m_COScaleShake.StartHiding();
    }

    void EventEndHiding()
    {
        // The layout is rebuilt unless the icon is still anchored LewyDolny with unchanged UVs;
        // the rebuild restores Center anchoring, the original UVs and the full height, since
        // m_fSizeY plus the fixed part equals the height read in Awake.
        if (m_COFastGUI.Zaczepienie != FastGUITextureC.eZaczepienie.LewyDolny || m_COFastGUI.UvStart != m_vStartUV)
        {
            m_COFastGUI.Zaczepienie = FastGUITextureC.eZaczepienie.Center;
            m_COFastGUI.UvStart = m_vStartUV;
            m_COFastGUI.UvEnd = m_vEndUV;

            m_COFastGUI.Wymiary.y = m_fSizeY + m_fOffsetDeltaSize;
            m_COFastGUI.Build();

            m_COFastGUINotActive.Zaczepienie = FastGUITextureC.eZaczepienie.Center;

            m_COFastGUINotActive.Build();
        }

        // The active mesh is re-enabled before deactivation so the button shows its active look
        // when next activated.
        m_COMeshActive.enabled = true;
        gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Clears the pressed flag and starts hiding; deactivation follows when the hide animation
    /// ends.
    /// </summary>
    public void Restart()
    {
        m_bWasPressed = false;
        onUnselectTower();
    }

    public void SetIconVisible(float fPercent)
    {
        // At fPercent 0 only the fixed part shows; at 1 the UV start and height return to their
        // original values. With the example above, 0.5 gives UvStart.y 0.4 and height 38.4.
        m_COFastGUI.UvStart.y = m_vEndUV.y - m_fOffsetDeltaUV - m_vDeltaUV.y * fPercent;
        m_COFastGUI.Wymiary.y = m_fOffsetDeltaSize + m_fSizeY * fPercent;

        m_COFastGUI.Build();
    }

    public void InitAsResearchIcon()
    {
        m_COFastGUI.Zaczepienie = FastGUITextureC.eZaczepienie.LewyDolny;
        m_COFastGUI.Build();

        m_COFastGUINotActive.Zaczepienie = FastGUITextureC.eZaczepienie.LewyDolny;
        m_COFastGUINotActive.Build();
    }

    public void InitAsTowerIcon()
    {
        m_COFastGUI.Zaczepienie = FastGUITextureC.eZaczepienie.Center;
        m_COFastGUI.Build();

        m_COFastGUINotActive.Zaczepienie = FastGUITextureC.eZaczepienie.Center;

        m_COFastGUINotActive.Build();
    }
    
    public void SetUV(Vector2 uvStart, Vector2 uvEnd)
    {
        m_COFastGUI.UvStart = uvStart;
        m_COFastGUI.UvEnd = uvEnd;
        m_COFastGUI.Build();
    }

    public void InitButton()
    {
        m_fTowerCost = TowerBrain.instance.GetTowerResearchData(AvailableTower)._ResearchCost;
        // The price text drops the fraction, so 149.7 shows as 149.
        m_GOPrice.GetComponent<TextMesh>().text = ((int)m_fTowerCost).ToString();
    }
}
