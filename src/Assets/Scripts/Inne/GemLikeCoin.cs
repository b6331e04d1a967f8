/*
 * Drives a coin thrown out of a boss: Activate places it at the boss and aims it sideways to the
 * boss's spline, then LogicUpdate, subscribed to LogicManager in Start, runs a small state
 * machine. While in STATE_FADE_IN it flies in arcs that shrink with each landing; once
 * STATE_ACTIVE it raises EventFlyLikeGemEnded and disables itself. The state machine advances only
 * in MODE_NORMAL or END_GAME, but the transform is synced to m_vPosition on every tick. All
 * runtime state lives in m_PrivateData so that Save and LoadCoin can store and restore it through
 * JellyPrefs.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Inne/GemLikeCoin")]
public class GemLikeCoin : MonoBehaviour 
{           
    public System.Action EventFlyLikeGemEnded;

    public float ActiveTime = 10.0f;
    /// <summary>
    /// The first hop's horizontal length is random between MinThrowDist and MaxThrowDist.
    /// </summary>
    public float MinThrowDist = 0.25f;
    public float MaxThrowDist = 0.4f;
    public float FlyTime = 1.0f;
    /// <summary>
    /// Activate draws the first hop's timer between FlyTime and this value; later hops use FlyTime
    /// exactly.
    /// </summary>
    public float _MaxFlyTime = 1.0f;
    public float FlyAmplitude = 2.0f;
    /// <summary>
    /// Each landing multiplies the hop length by DampingFallDist, and a new hop starts only if it
    /// is still at least MinFallDist. With the defaults, 0.05 × 0.9 = 0.045 &lt; 0.2, so there is
    /// no bounce after the first flight.
    /// </summary>
    public float FallDist = 0.05f;
    public float DampingFallDist = 0.9f;
    public float MinFallDist = 0.2f;

    private Vector3 m_vBasicScale;

    public int _ShadowSpriteId = 24;
    /// <summary>
    /// Added to the z of the level's bottom-right bound in Start; a coin whose arc drops below that
    /// z lands at once.
    /// </summary>
    public float _OffsetFromBottomScreen = 1.5f;
    public float _ScaleOutTime = 0.5f;

    private Transform m_COTransform;

    /// <summary>
    /// Serializable so the whole coin state can be written and read as one object by JellyPrefs.
    /// </summary>
    private PrivateData m_PrivateData = new PrivateData();

    public enum ECoinState 
    {
        STATE_FADE_IN,
        STATE_ACTIVE,
        SCALE_OUT
    }

    [System.Serializable]
    public class PrivateData
    {
        public ECoinState m_eCoinState;
        public float m_ActiveTime = 10.0f;
        public float m_fFlyTimer = 0.0f;
        public float m_fCoinScale = 1.0f;
        public float m_fCurrFallDist = 0.0f;
        public float m_fCurrFlyAmplitude = 0.0f;
        public float m_fScaleOutTime;
        public Vector3 m_vBottomRightlevelBound;

        public Vector3 m_vFIDestPos = new Vector3();
        public Vector3 m_vFIStartPos = new Vector3();
        public Vector3 m_vPosition;
        public Vector3 m_vVecUp = Vector3.up;

        public Vector3 m_vVecUpShadow = Vector3.up;
        /// <summary>
        /// Direction the shadow is pushed in, scaled by the current hop height.
        /// </summary>
        public Vector3 m_vVecShadow = new Vector3(1.0f, 0.0f, -1.0f);
    }

    public bool IsActive
    {
        get { return m_PrivateData.m_eCoinState == ECoinState.STATE_ACTIVE;  }
    }

    void Awake()
    {            
        m_COTransform = transform;
        m_vBasicScale = m_COTransform.localScale;
    }

    void Start()
    {        
        // Read in Start, so Level.instance must already exist when the coin starts.
        m_PrivateData.m_vBottomRightlevelBound = Level.instance.RightBottomScreenBound; 
        m_PrivateData.m_vBottomRightlevelBound.z += _OffsetFromBottomScreen;

		LogicManager.EventLogicUpdate += LogicUpdate;
    }

    void OnDestroy()
    {
		LogicManager.EventLogicUpdate -= LogicUpdate;
    }

	void LogicUpdate() 
	{
		// The handler stays subscribed until OnDestroy, so a disabled coin must ignore ticks here.
		if(!enabled)
			return;

		if(Level.instance.StageState == Level.EGameState.MODE_NORMAL ||
			Level.instance.StageState == Level.EGameState.END_GAME)
		{
			switch(m_PrivateData.m_eCoinState)
			{
			case ECoinState.STATE_FADE_IN:
				UpdateFly();
				break;
			case ECoinState.STATE_ACTIVE:
				UpdateActive();            
				break;
			case ECoinState.SCALE_OUT:
				UpdateScaleOut();
				break;
			}
		}

		// Runs even when the state machine is paused, so the transform always matches the stored
		// position.
		m_COTransform.position = m_PrivateData.m_vPosition;
		HelperClass.instance.CalcPosY(m_COTransform);
	}

    void DrawShadow()
    {
        if (m_PrivateData.m_fFlyTimer <= 0.0f)
        {
            SpriteManager.instance.DrawSpriteTS(
                                                m_PrivateData.m_vPosition
                                                + m_PrivateData.m_vVecUpShadow,
                                                m_PrivateData.m_fCoinScale,
                                                1.0f,
                                                _ShadowSpriteId);
        }
        else
        {
            // fTime runs from 0 to 1 as the timer counts down, and sin(π·t) peaks at t = 0.5. With
            // FlyTime 1 and 0.5 left, the height equals the full amplitude.
            float fTime = (1.0f - m_PrivateData.m_fFlyTimer / FlyTime);
            float fHeight = m_PrivateData.m_fCurrFlyAmplitude * Mathf.Sin(3.141592f * fTime);
            SpriteManager.instance.DrawSpriteTS(
                                                m_PrivateData.m_vPosition
                                                + m_PrivateData.m_vVecUpShadow + m_PrivateData.m_vVecShadow * fHeight,
                                                m_PrivateData.m_fCoinScale,
                                                1.0f,
                                                _ShadowSpriteId);
        }

    }

    void UpdateFly()
    {
        if (m_PrivateData.m_fFlyTimer > 0.0f)
        {
            m_PrivateData.m_fFlyTimer -= LogicManager.deltaTime;
			if(m_PrivateData.m_fFlyTimer > 0.0f)
            {
                float fTime = (1.0f - m_PrivateData.m_fFlyTimer / FlyTime);
                // The horizontal move is linear along m_vFIDestPos, and the arc is added along +z,
                // sin(π·t) high.
                m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDestPos * fTime + Vector3.forward * m_PrivateData.m_fCurrFlyAmplitude * Mathf.Sin(3.141592f * fTime);
                // Dipping past the bottom bound ends the flight on the spot, with no final snap
                // and no further bounce.
                if (m_PrivateData.m_vPosition.z < m_PrivateData.m_vBottomRightlevelBound.z)
                {
                    m_PrivateData.m_fFlyTimer = 0.0f;
                    m_PrivateData.m_eCoinState = ECoinState.STATE_ACTIVE;
                }
            }
            else
            {
                m_PrivateData.m_fFlyTimer = 0.0f;
                // On timeout the coin snaps to the exact end of the hop before any bounce is
                // considered.
                m_PrivateData.m_vPosition = m_PrivateData.m_vFIStartPos + m_PrivateData.m_vFIDestPos;
                m_PrivateData.m_eCoinState = ECoinState.STATE_ACTIVE;
   
                m_PrivateData.m_fCurrFallDist *= DampingFallDist;
                if (m_PrivateData.m_fCurrFallDist >= MinFallDist)
                {
                    m_PrivateData.m_fCurrFlyAmplitude *= DampingFallDist;
                    m_PrivateData.m_vFIStartPos = m_PrivateData.m_vPosition;
                    // A bounce goes diagonally toward −z, left or right at random, with its arc
                    // height reduced by the same damping.
                    if (Random.value > 0.5f)
                    {
                        m_PrivateData.m_vFIDestPos = new Vector3(1.0f, 0.0f, -1.0f);
                    }
                    else
                    {
                        m_PrivateData.m_vFIDestPos = new Vector3(-1.0f, 0.0f, -1.0f);
                    }
                    m_PrivateData.m_vFIDestPos.Normalize();
                    m_PrivateData.m_vFIDestPos *= m_PrivateData.m_fCurrFallDist;

                    m_PrivateData.m_fFlyTimer = FlyTime;
                    m_PrivateData.m_eCoinState = ECoinState.STATE_FADE_IN;
                }
            }
        }
    }

    /// <summary>
    /// Raises the event on its first active tick and then disables the coin, so it fires once per
    /// activation; m_ActiveTime is not counted down.
    /// </summary>
    void UpdateActive()
    {
        if (EventFlyLikeGemEnded != null)
        {
            EventFlyLikeGemEnded();
        }

        enabled = false;
    }

    void UpdateScaleOut()
    {
        // Uses Time.deltaTime, not LogicManager.deltaTime. Scale falls linearly: with
        // _ScaleOutTime 0.5 and 0.25 left, the coin is at half its Awake scale.
        m_PrivateData.m_fScaleOutTime -= Time.deltaTime;
        if (m_PrivateData.m_fScaleOutTime > 0.0f)
        {
            m_COTransform.localScale = m_vBasicScale * (m_PrivateData.m_fScaleOutTime / _ScaleOutTime);
        }
        else
        {
            m_COTransform.localScale = Vector3.zero;
            enabled = false;
        }
    }

    /// <summary>
    /// Builds a horizontal perpendicular to the spline direction, either (−z, x) or (z, −x). Above
    /// the bottom bound the side is random; at or below it, the side with non-negative z is taken,
    /// so the throw never heads further down. The result is then sized to a random throw distance
    /// and turned by up to ±45° about y. A zero direction normalizes to zero, and the coin then
    /// hops in place.
    /// </summary>
    public void SetSplineDir(Vector3 vSplineDir)
    {
        vSplineDir.y = 0.0f;
        if (m_PrivateData.m_vPosition.z > m_PrivateData.m_vBottomRightlevelBound.z)
        {
            if (Random.value >= 0.5f)
            {
                m_PrivateData.m_vFIDestPos.x = - vSplineDir.z;
                m_PrivateData.m_vFIDestPos.z = vSplineDir.x;
            }
            else
            {
                m_PrivateData.m_vFIDestPos.x = vSplineDir.z;
                m_PrivateData.m_vFIDestPos.z = -vSplineDir.x;
            }
        }
        else
        {
            if (vSplineDir.x <= 0.0f)
            {
                m_PrivateData.m_vFIDestPos.x = vSplineDir.z;
                m_PrivateData.m_vFIDestPos.z = -vSplineDir.x;
            }
            else
            {
                m_PrivateData.m_vFIDestPos.x = -vSplineDir.z;
                m_PrivateData.m_vFIDestPos.z = vSplineDir.x;
            }            
        }
        m_PrivateData.m_vFIDestPos.Normalize();
        m_PrivateData.m_vFIDestPos *= Random.Range(MinThrowDist, MaxThrowDist);

        Quaternion vQ = Quaternion.Euler(0.0f, Random.Range(-45.0f, 45.0f), 0.0f);
        m_PrivateData.m_vFIDestPos = vQ * m_PrivateData.m_vFIDestPos;
        m_PrivateData.m_vFIDestPos.y = 0.0f;
    }

    public void EvMouseLBClick()
    {
        
    }

    public void Activate(MonsterBoss boss )
    {
        enabled = true;
        m_PrivateData.m_eCoinState = ECoinState.STATE_FADE_IN;
        m_COTransform.localScale = Vector3.zero;
        m_COTransform.position = boss.transform.position;
        // m_vPosition is set before SetSplineDir is called, because that method compares it with
        // the bottom bound.
        m_PrivateData.m_vPosition = m_COTransform.position;
        
        m_PrivateData.m_fFlyTimer = Random.Range(FlyTime, _MaxFlyTime);
        m_PrivateData.m_vFIStartPos = m_COTransform.position;
        m_PrivateData.m_ActiveTime = ActiveTime;

        m_PrivateData.m_fCurrFallDist = FallDist;
        m_PrivateData.m_fCurrFlyAmplitude = FlyAmplitude;

        // The direction is a finite difference 0.05 either side of the boss; only the lower sample
        // is clamped at 0.
        float fSplinePos1 = boss.SplinePos - 0.05f;
        if (fSplinePos1 < 0.0f)
        {
            fSplinePos1 = 0.0f;
        }

        float fSplinePos2 = boss.SplinePos + 0.05f;        
        Vector3 vSplineDir = boss.Spline.GetPosition(fSplinePos2) - boss.Spline.GetPosition(fSplinePos1);
        SetSplineDir(vSplineDir);
    }

    public void Save(string strCoinName)
    {
        JellyPrefs.SaveObject(strCoinName, m_PrivateData);
    }

    public void LoadCoin(string strCoinName)
    {
        // The stored state replaces the whole object, and its position is applied at once rather
        // than on the next tick.
        m_PrivateData = JellyPrefs.LoadObject(strCoinName, typeof(PrivateData)) as PrivateData;
        m_COTransform.position = m_PrivateData.m_vPosition;
    }
}
