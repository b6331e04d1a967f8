using UnityEngine;
using System.Collections.Generic;

public class StarsManager : MonoBehaviour
{
	/// <summary>
	/// One constellation group: the star components lit one by one by arriving gems, the object
	/// whose tint alpha is faded up once every star is lit, and an optional object switched on when
	/// the constellation is fully active.
	/// </summary>
	[System.Serializable]
	public class Constellation
	{
		public StarProgress[] _Stars;
		public GameObject _Constallation;
		public GameObject _MonsterOnHill;
	}
	public Constellation[] _Constellastions;
	public GameObject _HealthPool;
	public ParticleEmitter[] _HealthpoolEmitters;
	public GameObject[] _Gems;
	public AnimationCurve _AnimMoveGemInPool;
	public GameObject _FxShootGem;
	public float _MaxConstellationBlend = 0.5f;
	public float _TimeMoveGemInPool = 0.5f;
	public float _TimeFlyGemToStar = 1.0f;
	public float _TimeBtwGems = 0.5f;
	public float _TimeFadeInStar = 0.5f;
	public float _TimeFadeInConstellation = 0.5f;
	/// <summary>
	/// Range (x = min, y = max) for the random scale passed to each star that is not yet unlocked.
	/// </summary>
	public Vector2 _MinMaxScale;
	public AnimationCurve _AnimFlyXGemToStars;
	public AnimationCurve _AnimFlyYGemToStars;
	public AnimationCurve _AnimFlyZGemToStars;
	public AnimationCurve _AnimFlyGemScale;
	public GameObject _FxGemExplosion;
	public AudioSource _SfxGemExplosion;
	public AudioSource _SfxConstellationUnlocked;
	public bool _TestEnable;
	public int _TestUnlockedStars;
	public int _TestJustUnlockedStars = 6;
	public Collider _ButtonBack;
	/// <summary>
	/// Stars unlocked before this session; Start lights this many stars without animation.
	/// </summary>
	private int m_nNumUnlockedStars;
	/// <summary>
	/// Number of gems to animate this session; gem i (0-based) ends up lighting star
	/// m_nNumUnlockedStars + i in overall order.
	/// </summary>
	private int m_nJustUnlockedStars;
	/// <summary>
	/// Index of the most recently spawned gem; Update spawns the next one while m_nCurrGemActive +
	/// 1 is below m_nJustUnlockedStars.
	/// </summary>
	private int m_nCurrGemActive;
	/// <summary>
	/// Shared cursor for the next star to receive a gem; UpdateGemMovingInPool reads and advances
	/// it in the order gems reach the pool.
	/// </summary>
	private int m_nCurrConstallation;
	private int m_nCurrConstallationStar;
	private Color m_vColorConstellation = new Color(1,1,1,1);
	private Color m_vColorStar = new Color(1,1,1,1);
	private List<MovingGem> m_vMovingGems = new List<MovingGem>();
	private List<BlendingConstellation> m_vBlendingConstellation = new List<BlendingConstellation>();
	/// <summary>
	/// Time since the last gem was spawned, compared against _TimeBtwGems.
	/// </summary>
	private float m_fTimer;
	private ParticleEmitter[] m_tFxShootGem;
	private ParticleEmitter[] m_tFxGemExplosion;
	
	/// <summary>
	/// Stages each gem passes through in order: MOVING_GEM_IN_POOL, then FLYING_GEM, then
	/// FADE_IN_STAR (a single frame), then NOTHING.
	/// </summary>
	private enum EState
	{
		NOTHING = 0,
		MOVING_GEM_IN_POOL = 1,
		FLYING_GEM = 2,
		FADE_IN_STAR = 3,
	}
	
	/// <summary>
	/// Per-gem animation record; m_vPosA/m_vPosB are the start and end of the current leg, and they
	/// are reassigned when the gem leaves the pool.
	/// </summary>
	private class MovingGem
	{
		public float m_fTimer;
		public int m_nCurrGemActive;
		public Vector3 m_vPosA;
		public Vector3 m_vPosB;
		public Vector3 m_vDeltaPosAB;
		public Vector3 m_vInitScale;
		public EState m_eState;
		public int m_nCurrConstallation;
		public int m_nCurrConstallationStar;
	}
	
	private class BlendingConstellation
	{
		public float m_fTimer;
		public int m_nCurrConstallation;
		public Color m_vColorConstellation = new Color(1,1,1,1);
	}
	
	void Awake()
	{
		// Clamps the stored total to 0..180 before it is used to count unlocked stars.
		SecurePrefs.SetInt("TotalGemHiScore", Mathf.Clamp(SecurePrefs.GetInt("TotalGemHiScore", 0), 0, 180));
		m_nJustUnlockedStars = SecurePrefs.GetInt("JustUnlockedGems", 0);
		// Subtracts the new gems so that only previously earned stars are shown lit at start; e.g.
		// total 12 with 3 new gives 9 lit and 3 to animate.
		m_nNumUnlockedStars = SecurePrefs.GetInt("TotalGemHiScore", 0) - m_nJustUnlockedStars;
		// Resets the pending count so the same gems are not animated again on the next load.
		SecurePrefs.SetInt("JustUnlockedGems", 0);
		if (_TestEnable)
		{
			m_nNumUnlockedStars = _TestUnlockedStars;
			m_nJustUnlockedStars = _TestJustUnlockedStars;
		}
		// Only the first m_nJustUnlockedStars gems are shown, because gems are consumed by index
		// from 0 upward.
		for (int a=0;a<m_nJustUnlockedStars;++a)
		{
			_Gems[a].SetActiveRecursively(true);
		}
		for (int a=m_nJustUnlockedStars;a<_Gems.Length;++a)
		{
			_Gems[a].SetActiveRecursively(false);
		}
		m_tFxShootGem = _FxShootGem.GetComponentsInChildren<ParticleEmitter>();
		m_tFxGemExplosion = _FxGemExplosion.GetComponentsInChildren<ParticleEmitter>();
		// m_nCurrConstallation is still 0 here, so this reads the first constellation's tint.
		m_vColorConstellation = _Constellastions[m_nCurrConstallation]._Constallation.renderer.material.GetColor("_TintColor");
	}
	
	void Start()
	{
		// Activate constellations and stars
		for (int a=0;a<_Constellastions.Length;++a)
		{
			// Fully lights each constellation whose stars all fit into the unlocked count;
			// m_nCurrConstallationStar is a running star total here. E.g. sizes 5 and 7 with 8
			// unlocked: the first fits (0+5<=8, total becomes 5), the second does not (5+7>8).
			if (m_nCurrConstallationStar + _Constellastions[a]._Stars.Length <= m_nNumUnlockedStars)
			{
				ActivateConstellation(m_nCurrConstallation);
				m_nCurrConstallation++;
				m_nCurrConstallationStar += _Constellastions[a]._Stars.Length;
			}
			else
			{
				// Turns the running total into a star index inside the partially unlocked
				// constellation; in the example above 8-5=3 stars are lit in constellation 1.
				m_nCurrConstallationStar = m_nNumUnlockedStars - m_nCurrConstallationStar;
				break;
			}
		}

		// False when every constellation is already complete, which skips star setup and gem
		// animation.
		if (_Constellastions.Length > m_nCurrConstallation)
		{
			// Activate already unlocked stars
			for (int a=0;a<m_nCurrConstallationStar;a++)
			{
				ActivateStar(m_nCurrConstallation, a, 1);
			}
			// Deactivate remaining stars in current constallation
			for (int a=m_nCurrConstallationStar;a<_Constellastions[m_nCurrConstallation]._Stars.Length;a++)
			{
				DeactivateStar(m_nCurrConstallation, a, Random.Range(_MinMaxScale.x, _MinMaxScale.y));
			}
			// Deactivate all stars in following constallations
			for (int a=m_nCurrConstallation+1;a<_Constellastions.Length;a++)
			{
				for (int b=0;b<_Constellastions[a]._Stars.Length;b++)
				{
					DeactivateStar(a, b, Random.Range(_MinMaxScale.x, _MinMaxScale.y));
				}
			}

			// Move first gem
			if (m_nJustUnlockedStars > 0)
			{
				MovingGem tNewMovingGem = new MovingGem();
				tNewMovingGem.m_vPosB = _HealthPool.transform.position;
				tNewMovingGem.m_vPosA = _Gems[m_nCurrGemActive].transform.position;
				tNewMovingGem.m_vDeltaPosAB = tNewMovingGem.m_vPosB - tNewMovingGem.m_vPosA;
				tNewMovingGem.m_eState = EState.MOVING_GEM_IN_POOL;
				tNewMovingGem.m_nCurrGemActive = m_nCurrGemActive;
				m_vMovingGems.Add(tNewMovingGem);
				// With a single gem, the pool effects stop right away because no further gem will
				// follow.
				if (m_nCurrGemActive+1 >= m_nJustUnlockedStars)
				{
					EnableHealthpoolFx(false);
				}
			}
			else
			{
				EnableHealthpoolFx(false);
			}
		}

		// The component stays disabled until the loading screen finishes fading out, so no
		// animation runs behind it; EvFadeOutEnd re-enables it.
		GUILoadingScreen2.EvEndFadeOut += new GUILoadingScreen2.delegateEvEndFadeOut(EvFadeOutEnd);
		GUILoadingScreen2.instance.ActivateFadeOut();
		enabled = false;
	}

	void Update()
	{	
		// Spawns one further gem every _TimeBtwGems seconds until all new gems are in flight.
		if (m_nCurrGemActive+1 < m_nJustUnlockedStars)
		{
			m_fTimer += Time.deltaTime;
			if (m_fTimer >= _TimeBtwGems) 
			{
				m_fTimer = 0;
				m_nCurrGemActive++;
				MovingGem tNewMovingGem = new MovingGem();
				tNewMovingGem.m_vPosB = _HealthPool.transform.position;
				tNewMovingGem.m_vPosA = _Gems[m_nCurrGemActive].transform.position;
				tNewMovingGem.m_vDeltaPosAB = tNewMovingGem.m_vPosB - tNewMovingGem.m_vPosA;
				tNewMovingGem.m_eState = EState.MOVING_GEM_IN_POOL;
				tNewMovingGem.m_nCurrGemActive = m_nCurrGemActive;
				m_vMovingGems.Add(tNewMovingGem);
				if (m_nCurrGemActive+1 >= m_nJustUnlockedStars)
				{
					EnableHealthpoolFx(false);
				}
			}
		}
		
		// Entries are never removed; finished gems stay in the list with state NOTHING.
		for (int a=0;a<m_vMovingGems.Count;a++)
		{
			switch(m_vMovingGems[a].m_eState)
			{
			case EState.NOTHING: 
				break;
			case EState.MOVING_GEM_IN_POOL:
				UpdateGemMovingInPool(a);
				break;
			case EState.FLYING_GEM:
				UpdateFlyingGem(a);
				break;
			case EState.FADE_IN_STAR:
				UpdateFadeInStar(a);
				break;
			}
		}
		
		// Iterates backwards because UpdateFadeInConstallation removes finished entries with
		// RemoveAt.
		for (int a=m_vBlendingConstellation.Count-1;a>=0;--a)
		{
			UpdateFadeInConstallation(a);
		}
	}
	
	private void EnableHealthpoolFx(bool bEnable)
	{
		for (int a=0;a<_HealthpoolEmitters.Length;++a)
		{
			_HealthpoolEmitters[a].emit = bEnable;
		}
	}
	
	/// <summary>
	/// Eases the gem from its resting spot to the pool along _AnimMoveGemInPool. When the time is
	/// up it assigns the gem its target star and starts the flight.
	/// </summary>
	private void UpdateGemMovingInPool(int nIndex)
	{
		m_vMovingGems[nIndex].m_fTimer += Time.deltaTime;
		if (m_vMovingGems[nIndex].m_fTimer >= _TimeMoveGemInPool) 
		{
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].transform.position = m_vMovingGems[nIndex].m_vPosB;
			m_vMovingGems[nIndex].m_fTimer = 0;
			m_vMovingGems[nIndex].m_eState = EState.FLYING_GEM;
			// Emit shoot gem effect
			EmitParticles(_FxShootGem, m_tFxShootGem, m_vMovingGems[nIndex].m_vPosB);
			// Set new points
			m_vMovingGems[nIndex].m_vPosA = m_vMovingGems[nIndex].m_vPosB;
			// Takes the shared cursor first and then advances it, so each gem gets a distinct star
			// in arrival order. E.g. with 5 stars and cursor 4, this gem gets star 4 and the
			// cursor rolls over to constellation+1, star 0.
			m_vMovingGems[nIndex].m_nCurrConstallation = m_nCurrConstallation;
			m_vMovingGems[nIndex].m_nCurrConstallationStar = m_nCurrConstallationStar;
			m_nCurrConstallationStar++;
			if (_Constellastions[m_nCurrConstallation]._Stars.Length <= m_nCurrConstallationStar)
			{
				m_nCurrConstallation++;
				m_nCurrConstallationStar = 0;
			}
			m_vMovingGems[nIndex].m_vPosB = _Constellastions[m_vMovingGems[nIndex].m_nCurrConstallation]._Stars[m_vMovingGems[nIndex].m_nCurrConstallationStar].transform.position;
			m_vMovingGems[nIndex].m_vDeltaPosAB = m_vMovingGems[nIndex].m_vPosB - m_vMovingGems[nIndex].m_vPosA;
			// Records the scale at launch so _AnimFlyGemScale multiplies it rather than
			// compounding frame by frame.
			m_vMovingGems[nIndex].m_vInitScale = _Gems[m_vMovingGems[nIndex].m_nCurrGemActive].transform.localScale;
		}
		else
		{
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].transform.position = m_vMovingGems[nIndex].m_vPosA + m_vMovingGems[nIndex].m_vDeltaPosAB * _AnimMoveGemInPool.Evaluate(m_vMovingGems[nIndex].m_fTimer / _TimeMoveGemInPool);
		}
	}
	
	/// <summary>
	/// Moves the gem from the pool to its star using a separate curve per axis on the pool-to-star
	/// offset, which allows an arcing path. On arrival it hides the gem and plays the explosion.
	/// </summary>
	private void UpdateFlyingGem(int nIndex)
	{
		m_vMovingGems[nIndex].m_fTimer += Time.deltaTime;
		if (m_vMovingGems[nIndex].m_fTimer >= _TimeFlyGemToStar) 
		{
			// The trail renderer sits on the gem itself, so this unparents the gem object.
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].GetComponent<TrailRenderer>().transform.parent = null;
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].GetComponent<MeshRenderer>().enabled = false;
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].transform.position = m_vMovingGems[nIndex].m_vPosB;
			m_vMovingGems[nIndex].m_fTimer = 0;
			m_vMovingGems[nIndex].m_eState = EState.FADE_IN_STAR;
			// Emit gem explosion
			EmitParticles(_FxGemExplosion, m_tFxGemExplosion, m_vMovingGems[nIndex].m_vPosB);
			_SfxGemExplosion.Play();
		}
		else
		{
			// Normalized flight time in 0..1; e.g. 0.25 s into a 1 s flight evaluates the curves
			// at 0.25.
			float tCurTime = m_vMovingGems[nIndex].m_fTimer / _TimeFlyGemToStar;
			Vector3 tDeltaPos = m_vMovingGems[nIndex].m_vDeltaPosAB;
			tDeltaPos.x *= _AnimFlyXGemToStars.Evaluate(tCurTime);
			tDeltaPos.y *= _AnimFlyYGemToStars.Evaluate(tCurTime);
			tDeltaPos.z *= _AnimFlyZGemToStars.Evaluate(tCurTime);
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].transform.localScale = m_vMovingGems[nIndex].m_vInitScale * _AnimFlyGemScale.Evaluate(tCurTime);
			_Gems[m_vMovingGems[nIndex].m_nCurrGemActive].transform.position = m_vMovingGems[nIndex].m_vPosA + tDeltaPos;
		}
	}
	
	/// <summary>
	/// Runs for a single frame. It lights the target star, and if that star is the constellation's
	/// last (index + 1 &gt;= star count) it queues the constellation's tint fade and plays the
	/// unlock sound.
	/// </summary>
	private void UpdateFadeInStar(int nIndex)
	{
		ActivateStar(m_vMovingGems[nIndex].m_nCurrConstallation, m_vMovingGems[nIndex].m_nCurrConstallationStar, 1);
		if (_Constellastions[m_vMovingGems[nIndex].m_nCurrConstallation]._Stars.Length <= m_vMovingGems[nIndex].m_nCurrConstallationStar + 1)
		{
			BlendingConstellation tNewBlend = new BlendingConstellation();
			tNewBlend.m_nCurrConstallation = m_vMovingGems[nIndex].m_nCurrConstallation;
			tNewBlend.m_vColorConstellation = _Constellastions[tNewBlend.m_nCurrConstallation]._Constallation.renderer.material.GetColor("_TintColor");
			m_vBlendingConstellation.Add(tNewBlend);
			_SfxConstellationUnlocked.Play();
		}
		m_vMovingGems[nIndex].m_eState = EState.NOTHING;
	}
	
	/// <summary>
	/// Ramps the constellation's tint alpha linearly from 0 to _MaxConstellationBlend. E.g. with
	/// max 0.5 and duration 0.5 s, at 0.25 s the alpha is 0.25. At the end it sets the exact
	/// maximum and drops the entry.
	/// </summary>
	private void UpdateFadeInConstallation(int nIndex)
	{
		m_vBlendingConstellation[nIndex].m_fTimer += Time.deltaTime;
		if (m_vBlendingConstellation[nIndex].m_fTimer >= _TimeFadeInConstellation) 
		{
			m_vBlendingConstellation[nIndex].m_fTimer = 0;
			m_vBlendingConstellation[nIndex].m_vColorConstellation.a = _MaxConstellationBlend;
			_Constellastions[m_vBlendingConstellation[nIndex].m_nCurrConstallation]._Constallation.renderer.material.SetColor("_TintColor", m_vBlendingConstellation[nIndex].m_vColorConstellation);
			m_vBlendingConstellation.RemoveAt(nIndex);
		}
		else
		{
			m_vBlendingConstellation[nIndex].m_vColorConstellation.a = _MaxConstellationBlend * (m_vBlendingConstellation[nIndex].m_fTimer / _TimeFadeInConstellation);
			_Constellastions[m_vBlendingConstellation[nIndex].m_nCurrConstallation]._Constallation.renderer.material.SetColor("_TintColor", m_vBlendingConstellation[nIndex].m_vColorConstellation);
		}
	}
	
	/// <summary>
	/// Moves the shared effect object to vPos, then fires one burst on each cached child emitter.
	/// </summary>
	private void EmitParticles(GameObject goEmitter, ParticleEmitter[] tEmitters, Vector3 vPos)
	{
		goEmitter.transform.position = vPos;
		for (int a=0;a<tEmitters.Length;a++)
		{
			tEmitters[a].Emit();
		}
	}
	
	/// <summary>
	/// Shows a constellation at its final state with no animation: full tint blend, its optional
	/// object switched on and every star lit. Out-of-range indices are ignored.
	/// </summary>
	private void ActivateConstellation(int nIndex)
	{
		if (nIndex < _Constellastions.Length)
		{
			m_vColorConstellation = _Constellastions[nIndex]._Constallation.renderer.material.GetColor("_TintColor");
			m_vColorConstellation.a = _MaxConstellationBlend;
			_Constellastions[nIndex]._Constallation.renderer.material.SetColor("_TintColor", m_vColorConstellation);
			if ((bool)_Constellastions[nIndex]._MonsterOnHill)
			{
				_Constellastions[nIndex]._MonsterOnHill.SetActiveRecursively(true);
			}
			for (int a=0;a<_Constellastions[nIndex]._Stars.Length;a++)
			{
				ActivateStar(nIndex, a, 1);
			}
		}
	}
	
	private void ActivateStar(int nConstellationIndex, int nStarIndex, float fBlend)
	{
		m_vColorStar.a = fBlend;
		// Star visuals are delegated to StarProgress; the blend value is passed through.
		_Constellastions[nConstellationIndex]._Stars[nStarIndex].SetStarActive(fBlend);
	}
	
	private void DeactivateStar(int nConstellationIndex, int nStarIndex, float fScale)
	{
		_Constellastions[nConstellationIndex]._Stars[nStarIndex].SetStarNotActive(fScale);
	}
	
	private void DisactivateStar(int nConstellationIndex, int nStarIndex, float fBlend)
	{
		m_vColorStar.a = fBlend;
		_Constellastions[nConstellationIndex]._Stars[nStarIndex].SetStarNotActive(fBlend);
	}
	
	/// <summary>
	/// Handler for the loading screen's fade-out end; re-enabling lets Update begin the gem
	/// sequence.
	/// </summary>
	private void EvFadeOutEnd()
	{
		enabled = true;
	}
	
	void OnDestroy()
	{
		// Unsubscribes from the static event; a new delegate with the same target and method
		// compares equal, so this removes the handler added in Start.
		GUILoadingScreen2.EvEndFadeOut -= new GUILoadingScreen2.delegateEvEndFadeOut(EvFadeOutEnd);
	}
	
	/// <summary>
	/// Editor helper: rebuilds each star array from the constellation object's children in child
	/// order and renames them Star1, Star2, and so on. Constellations with no object keep their
	/// existing array.
	/// </summary>
	[ContextMenu("InitConstellations")]
	public void InitConstellations()
	{
		for (int a=0;a<_Constellastions.Length;++a)
		{
			if (_Constellastions[a]._Constallation)
			{
				_Constellastions[a]._Stars = new StarProgress[_Constellastions[a]._Constallation.transform.GetChildCount()];
				for (int b=0; b<_Constellastions[a]._Stars.Length;++b)
				{
					_Constellastions[a]._Stars[b] = _Constellastions[a]._Constallation.transform.GetChild(b).GetComponent<StarProgress>();
					_Constellastions[a]._Stars[b].name = "Star" + (b+1).ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Editor helper: fills _Gems from the children of the pool's "Gems" child in child order. That
	/// order decides which gems Awake shows and animates first.
	/// </summary>
	[ContextMenu("InitGems")]
	public void InitGems()
	{
		if (_HealthPool)
		{
			Transform trGems = _HealthPool.transform.FindChild("Gems");
			if (trGems)
			{
				_Gems = new GameObject[trGems.childCount];
				for (int a=0;a<_Gems.Length;++a)
				{
					_Gems[a] = trGems.GetChild(a).gameObject;
				}
			}
		}
	}
}
