/*
 * Keeps a ring of gem objects around the pool's position, lets monsters in range take them, and
 * bobs the remaining gems and a counter text along z with a sine wave. Awake builds two child
 * holders and sizes the slot array. Start spawns one gem per slot and subscribes LogicUpdate to
 * LogicManager's tick, and OnDestroy unsubscribes it. Each PoolSlot holds at most one gem, and
 * m_nCurrGemsNum counts the filled slots. TakeGem, AddGem and Load keep that count in step with
 * the slots. Gems dropped by monsters wait under the free holder until AddGem or Restart brings
 * them back, and SaveGame and Load store that split in SecurePrefs.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Stage/GemsPool")]
public class GemsPool : MonoBehaviour
{
	// Informacje o slotache
	private class FlowData
	{
		public float m_fBasicZ;
		public float m_fOffset;	

		public FlowData(float fZ, float fOffset)
		{
			m_fBasicZ = fZ;
			m_fOffset = fOffset;
		}
	}
	
	/// <summary>
	/// One fixed place on the ring. m_vPosition is the rest position taken when the slot is built
	/// and is reused when a gem is put back. A null GOGem marks the slot as empty.
	/// </summary>
	private class PoolSlot
	{				
		public FlowData m_Flow;
		public Vector3 m_vPosition;
		
		private GameObject m_GOGem;
		private Gem m_COGem;
		
		public PoolSlot(GameObject goGem, float fZ, float fOffset)
		{
			m_Flow = new FlowData(fZ, fOffset);
			
			GOGem = goGem;
				
			m_COGem = goGem.GetComponent<Gem>();
			m_vPosition = GOGem.transform.position;
		}		
		
		public GameObject GOGem
		{
			get
			{
				return m_GOGem;
			}
			
			// Assigning through this setter keeps COGem matched to the gem, so setting null clears
			// both and the slot reads as free to GetFreeSlot.
			set
			{
				m_GOGem =  value;
				if (value != null)
				{
					m_COGem = value.GetComponent<Gem>();
				}
				else
				{
					m_COGem = null;
				}
			}
		}
		
		public Gem COGem
		{
			get
			{
				return m_COGem;
			}
		}
	}
	
	public GameObject PoolGem;	
	
	public int GemsNum 			= 10;	
	public float PoolRadius 	= 1.0f;
	
	public float MaxAmplitudeFlow   = 0.1f; // maksymalne wychylenie 0.1f
	public float TimeFlow			= 2.0f; // czas dla jednego pelnego wychylenia
	public float TextFlowAmplitude  = 0.1f;
	
	// do raycasta
	public float BSRadius = 0.5f;
		
	/// <summary>
	/// One clip per gem taken, picked by how many gems have already gone, so a full drain uses
	/// GemsNum entries.
	/// </summary>
	public AudioSource[] _SfxGemsTaken = new AudioSource[10];
	
	/// <summary>
	/// Last value written to the counter text, so the string is rebuilt only when the integer
	/// changes.
	/// </summary>
	private int m_nCurrentMoney; // ostatnia wartosc money z GameStatus'a
	private int m_nCurrGemsNum = 10;	
		
	// wszystkie moje slotki z informacja o tym, gdzie sa itd
	private PoolSlot[] m_tPoolSlots;
	
	private float m_fFlowSpeed;
	private Vector3 m_vBasicScale;
	private Vector3 m_vTextPos;
	private Vector3 m_vTmpVec = new Vector3();
	/// <summary>
	/// Result list that MonsterManager fills; LogicUpdate clears it after each use so the next tick
	/// starts empty.
	/// </summary>
	private List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>();
	private FlowData m_pTextFlowData = new FlowData(0.0f, 0.0f);
	// Managers
	private GameObject m_GOSlaveGems;
	private GameObject m_GOFreeGems; // no czyli te, które spadły przy smierci;
	
	private TextMesh m_COTextNumWaves;	
	
	private Component[] m_COFxEndGame;
	private Component[] m_COFxEndGamePerfect;
	private Transform	m_COTransform;
	
	private bool m_bStartFinished; 
	
	public int NumGemsInThePool
	{
		get
		{
			return m_nCurrGemsNum;
		}
	}
	
	public bool StartFinished
	{
		get
		{
			return m_bStartFinished;
		}
	}
	
	// Use this for initialization
	void Awake()
	{	
		m_COTransform = transform;		
		// Angular speed of the bob: one full sine cycle every TimeFlow seconds. For example,
		// TimeFlow 2 gives π radians per second.
		m_fFlowSpeed = (2.0f * Mathf.PI) / TimeFlow;		
		m_GOSlaveGems = new GameObject();
		m_GOFreeGems = new GameObject();
		m_GOSlaveGems.transform.parent = m_COTransform;
		m_GOSlaveGems.name = "SlaveGemsManager";
		m_GOSlaveGems.transform.localPosition = Vector3.zero;
		
		m_GOFreeGems.transform.parent = m_COTransform;
		m_GOFreeGems.name = "FreeGemsManager";
		m_GOFreeGems.transform.localPosition = Vector3.zero;
		
		// The pool starts full, and Start fills every one of these GemsNum slots.
		m_nCurrGemsNum = GemsNum;
		m_tPoolSlots = new PoolSlot[GemsNum];		
	}
	
	void Start()
	{			
		float fAngle = 0.0f;
		// Gems are spread evenly on an ellipse whose z radius is half its x radius. With GemsNum
		// 10 and PoolRadius 1, slot 1 sits at 36°, about x 0.809 and z 0.294 from the centre.
		float fAngleStep = 2.0f * Mathf.PI / (GemsNum);
		float r = PoolRadius;
		float r2 = r / 2.0f;
		float x = 0.0f;
		float y = 0.0f;	
		int i = 0;
		Vector3 vPos = Vector3.zero;		

		for(i = 0; i < GemsNum; i++)
		{
			x = r * Mathf.Cos(fAngle);
			y = r2 * Mathf.Sin(fAngle);
			
			vPos.x = m_COTransform.position.x + x;
			vPos.z = m_COTransform.position.z + y;			
			// CalcPosY sets the y through the ref vector, while x and z come from the ring.
			HelperClass.instance.CalcPosY(ref vPos);

			GameObject goGemsPoolObj = (GameObject)GameObject.Instantiate(PoolGem, vPos, PoolGem.transform.rotation);
			goGemsPoolObj.transform.parent = m_GOSlaveGems.transform;
			
			Gem coGem 		= goGemsPoolObj.GetComponent<Gem>();
			coGem.COGemsPool 	= this;
			coGem.PoolPos 	= coGem.transform.position;
			coGem.PoolIndex	= i;
						
			fAngle += fAngleStep;
			
			// Each slot's starting phase is 360/GemsNum degrees past the previous one (36° for
			// 10), so neighbouring gems bob out of step. The rest z is the spawned gem's z.
			m_tPoolSlots[i] = new PoolSlot(goGemsPoolObj, goGemsPoolObj.transform.position.z, ((360.0f / GemsNum) * i) * Mathf.Deg2Rad);
		}
		
		if(m_tPoolSlots.Length > 0)
		{
			// onMonsterDropGem puts this scale back on dropped gems.
			m_vBasicScale = m_tPoolSlots[0].GOGem.transform.localScale;
		}
		
		m_nCurrentMoney = (int)GameStatus.instance.CurrentMoney;
		
		m_COTextNumWaves = gameObject.GetComponentInChildren<TextMesh>();
		
		if(m_COTextNumWaves)
		{
			m_pTextFlowData.m_fBasicZ = m_COTextNumWaves.transform.position.z;
			m_vTextPos = m_COTextNumWaves.transform.position;
			m_vTextPos.y = m_COTextNumWaves.transform.position.y;
			
			m_COTextNumWaves.text = ((int)GameStatus.instance.DestMoney).ToString();
		}
		
		// Both end-of-game effects are collected once and switched off until EvEndGame turns one
		// of them on.
		m_COFxEndGame = m_COTransform.FindChild("Particle System - END").gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
		m_COFxEndGamePerfect = m_COTransform.FindChild("Particle System - END-Perfect").gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
		this.EnableFxEndGame(false);
		this.EnableFxEndGamePerfect(false);
		
		m_bStartFinished = true;
		
		// Subscribing here means LogicUpdate runs only after the slots exist. OnDestroy removes
		// the handler so LogicManager stops calling into a destroyed pool.
		LogicManager.EventLogicUpdate += LogicUpdate;
	}
	
	void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= LogicUpdate;
	}
	
	void LogicUpdate()
	{
		// A paused tick skips both the gem handover and the bob animation.
		if(Level.instance.StageState == Level.EGameState.PAUSE)
		{
			return;
		}

		if(m_nCurrGemsNum > 0)
		{
			// While gems remain, each monster within BSRadius is offered the first filled slot's
			// gem, one gem per monster per tick at most.
			MonsterManager.instance.GetMonstersInRange(ref m_vColliders, m_COTransform.position, BSRadius);
			
			if( m_vColliders.Count > 0 )
			{
				Monster monCo;
				int j;
				for(j = 0; j < m_vColliders.Count; j++)
				{			
					monCo = m_vColliders[j].m_COObj;
					
					if(m_nCurrGemsNum > 0)
					{
						int nTmpSlot = GetActiveSlot();
						// Ordinary monsters can take a gem anywhere inside BSRadius.
						if( !monCo.IsBoss )
						{						
							if( monCo.TakeGem(m_tPoolSlots[nTmpSlot].GOGem, this))
							{
								m_tPoolSlots[nTmpSlot].GOGem = null;
								
								// The clip index counts gems already gone before the decrement.
								// With 10 of 10 left it plays clip 0, and with 1 left it plays
								// clip 9.
								_SfxGemsTaken[GemsNum - m_nCurrGemsNum].Play();

								m_nCurrGemsNum--;								
							}
						}
						else
						{		
							// Bosses must also be close horizontally. Copying the monster's y
							// means only x and z count, and the distance must be under half of
							// BSRadius, which is 0.25 with the default 0.5.
							Vector3 vPos = m_COTransform.position;
							vPos.y = monCo.Position.y;
							
							 // no magnitude lepiej, jezeli juz sie korzysta z y-cow to sie ich uzywa :)
							if( Vector3.Magnitude( vPos - monCo.Position) < (0.5f * BSRadius) &&
								monCo.TakeGem(m_tPoolSlots[nTmpSlot].GOGem, this))
							{									
								m_tPoolSlots[nTmpSlot].GOGem = null;
								_SfxGemsTaken[GemsNum - m_nCurrGemsNum].Play();

								m_nCurrGemsNum--;															
							}
						}						
					}					
										
					// Every monster in range is marked as passed, whether or not it took a gem.
					monCo.HasPassedPool = true; 
				}
				m_vColliders.Clear();
			}
		}
		else
		{
			// Once the pool is empty, the monsters this query returns are only marked as passed.
			MonsterManager.instance.GetMonstersInRangeNotPaseedHealthpool(ref m_vColliders, m_COTransform.position, BSRadius);	
			
			if( m_vColliders.Count > 0 )
			{
				for(int i = 0; i < m_vColliders.Count; i++)
				{						
					m_vColliders[i].m_COObj.HasPassedPool = true;
				}
				m_vColliders.Clear();
			}		
		}


		if(m_COTextNumWaves)
		{
			if(m_nCurrentMoney != (int)GameStatus.instance.DestMoney)
			{
				// The text shows DestMoney, not the number of gems.
				m_COTextNumWaves.text = ((int)GameStatus.instance.DestMoney).ToString();			
				m_nCurrentMoney = (int)GameStatus.instance.DestMoney;
			}
			// plynie z lekkim wahaniem i delikatnie gdzies tam caly czas plynie w basenie, w gore i dol, w gore i w dol :D		
			
			m_pTextFlowData.m_fOffset += m_fFlowSpeed * LogicManager.deltaTime;			
			
			// Wrapping keeps the phase inside 0 to 2π so it stays small, and the sine value is
			// unchanged.
			if(m_pTextFlowData.m_fOffset > (2.0f * Mathf.PI))
			{
				m_pTextFlowData.m_fOffset -= 2.0f * Mathf.PI;
			}
			
			m_vTextPos.z =  m_pTextFlowData.m_fBasicZ + 
					TextFlowAmplitude * Mathf.Sin(m_pTextFlowData.m_fOffset);
				
			m_COTextNumWaves.transform.position = m_vTextPos;
		}
					
		for(int i = 0; i < m_tPoolSlots.Length; i++)
		{
			
			m_tPoolSlots[i].m_Flow.m_fOffset += m_fFlowSpeed * LogicManager.deltaTime;
			
			if(m_tPoolSlots[i].m_Flow.m_fOffset > (2.0f * Mathf.PI))
			{
				m_tPoolSlots[i].m_Flow.m_fOffset -= 2.0f * Mathf.PI;
			}
			
			// Empty slots keep advancing their phase, so a gem put back later bobs in step with
			// its slot.
			if(m_tPoolSlots[i].GOGem)
			{	
				m_vTmpVec = m_tPoolSlots[i].m_vPosition;
				m_vTmpVec.z = m_tPoolSlots[i].m_Flow.m_fBasicZ + MaxAmplitudeFlow * Mathf.Sin(m_tPoolSlots[i].m_Flow.m_fOffset);
				// Only z bobs; x and y stay at the slot's rest position, and the Gem moves itself
				// through UpdatePosInPool.
				m_tPoolSlots[i].COGem.UpdatePosInPool(m_vTmpVec);	
			}
		}
	}
	
	void OnDrawGizmos() 
	{
		Gizmos.color = Color.red;		
		Gizmos.DrawWireSphere (transform.position, BSRadius);
	}
	
	// Dodaje obiekt do basenu, jezeli null, to tworzy nowy obiekt,
	// w przeciwnym razie dodaje obiekt po podniesieniu przez gracza.
	public void AddGem(GameObject go_gem)
	{
		// Does nothing when the pool is already full, so the count never goes past GemsNum.
		if(m_nCurrGemsNum < GemsNum)
		{
			m_nCurrGemsNum++;
			// znalezc pierwszy slot bez obiektu:
			Gem coGem;
			if(go_gem == null)
			{
				// A null argument creates a fresh gem in the first empty slot.
				int nTmpSlot = GetFreeSlot();
				
				go_gem = (GameObject)Instantiate(PoolGem, m_tPoolSlots[nTmpSlot].m_vPosition, PoolGem.transform.rotation);
				go_gem.transform.parent = m_GOSlaveGems.transform;
				
				coGem = go_gem.GetComponent<Gem>();
				coGem.COGemsPool = this;
				coGem.PoolIndex = nTmpSlot;
				coGem.PoolPos = coGem.transform.position;
				m_tPoolSlots[nTmpSlot].GOGem = go_gem;
			}
			else
			{
				coGem = go_gem.GetComponent<Gem>();
				// A returning gem is switched back to pool state and loses its collider.
				coGem.GemState = Gem.EGemState.IN_THE_POOL;
				go_gem.transform.parent = m_GOSlaveGems.transform;
				if(go_gem.collider)
				{
					GameObject.Destroy(go_gem.collider);
				}				
				
				// The gem goes back to the slot recorded in its PoolIndex if that slot is still
				// empty. Otherwise it moves to the first empty slot, and its PoolIndex and PoolPos
				// are updated.
				if( !m_tPoolSlots[coGem.PoolIndex].GOGem)
				{
					go_gem.transform.position = m_tPoolSlots[coGem.PoolIndex].m_vPosition;
					m_tPoolSlots[coGem.PoolIndex].GOGem = go_gem;
				}
				else		
				{
					Debug.LogError("lepiej to sprawdzic, nie powinien tu wejsc");
					int nTmpSlot = GetFreeSlot();
					coGem.PoolIndex = nTmpSlot;
					coGem.PoolPos = m_tPoolSlots[nTmpSlot].m_vPosition;
					go_gem.transform.position = m_tPoolSlots[nTmpSlot].m_vPosition;
					
					m_tPoolSlots[nTmpSlot].GOGem = go_gem;
				}
			}
		}
	}
	
	// Wywolywane przez monstera
	public void TakeGem(Monster monster)
	{
		// Unlike the tick path and the overload below, this one plays no sound. The gem leaves its
		// slot only if the monster accepts it.
		if(m_nCurrGemsNum > 0)
		{
			int nTmpSlot = GetActiveSlot();
			
			if(nTmpSlot != -1)
			{
				if( monster.TakeGem(m_tPoolSlots[nTmpSlot].GOGem, this))
				{
					m_tPoolSlots[nTmpSlot].GOGem = null;
					m_nCurrGemsNum--;		
				}
			}
		}
	}	

	// bierze obiekt jakikolwiek
	public GameObject TakeGem()
	{
		// Hands the first filled slot's gem to the caller and empties that slot. Returns null when
		// no gem is left.
		if(m_nCurrGemsNum > 0)
		{
			int nTmpSlot = GetActiveSlot();
			
			if(nTmpSlot != -1)
			{	
				_SfxGemsTaken[GemsNum - m_nCurrGemsNum].Play();

				m_nCurrGemsNum--;
				
				GameObject goTmpGem = m_tPoolSlots[nTmpSlot].GOGem;
				m_tPoolSlots[nTmpSlot].GOGem = null;
				return goTmpGem;
			}
		}
		
		return null;			
	}
	
	public void onMonsterDropGem(GameObject go_gem, Gem coGem)
	{
		// Parks a dropped gem under the free holder, restores the scale taken in Start and marks
		// it FREE, so Restart and SaveGame can find it there.
		go_gem.transform.parent 	= m_GOFreeGems.transform;
		go_gem.transform.localScale = m_vBasicScale;
		coGem.GemState = Gem.EGemState.FREE;
	}
	
		
	public void EnableFxEndGame(bool bEnable)
	{
		foreach(ParticleEmitter emitter in m_COFxEndGame)
		{
			emitter.emit = bEnable;
		}	
	}
	
	public void EnableFxEndGamePerfect(bool bEnable)
	{
		foreach(ParticleEmitter emitter in m_COFxEndGamePerfect)
		{
			emitter.emit = bEnable;
		}		
	}	
	
	public void EvEndGame()
	{
		// The perfect effect plays when no life was lost, the plain one when some life remains,
		// and neither when life is zero or below.
		if(GameStatus.instance.CurrentLife > 0)
		{
			if(GameStatus.instance.CurrentLife == Level.instance.initLife)
			{
				this.EnableFxEndGame(false);
				this.EnableFxEndGamePerfect(true);
			}
			else
			{
				this.EnableFxEndGame(true);
				this.EnableFxEndGamePerfect(false);
			}
		}
		else
		{
			this.EnableFxEndGame(false);
			this.EnableFxEndGamePerfect(false);
		}
	}
	
	public void Restart()
	{
		// zbierz te na polu
		for(int i = m_GOFreeGems.transform.GetChildCount() - 1; i >= 0; i--)
		{		
			// This loop walks backwards because AddGem moves each gem out of this holder, which
			// shrinks the child list as it goes.
			AddGem(m_GOFreeGems.transform.GetChild(i).gameObject);
		}
		
		// lecz brakuje te w basenie
		for(int i = m_nCurrGemsNum; i < GemsNum; i++)
		{
			// New gems then fill the rest. For example, with 7 gems after the first loop, three
			// are created; i starts from the count read once, so AddGem's own increment doesn't
			// shorten the loop.
			AddGem(null);
		}
		
		EnableFxEndGame(false);
		EnableFxEndGamePerfect(false);
	}
	
	/// <summary>
	/// Returns the first slot with no gem, or -1 when every slot is filled. Under Unity's object
	/// comparison, a destroyed gem also counts as no gem here.
	/// </summary>
	private int GetFreeSlot()
	{
		for(int i = 0; i < GemsNum; i++)
		{
			if(!m_tPoolSlots[i].GOGem)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns the first filled slot, or -1 when there is none, so takers always draw from the
	/// lowest index.
	/// </summary>
	private int GetActiveSlot()
	{
		for(int i = 0; i < GemsNum; i++)
		{
			if(m_tPoolSlots[i].GOGem)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public void SaveGame()
	{
		// Free gem positions are keyed by the parent object's name plus the gem's index, so pools
		// under different parents keep separate entries.
		SecurePrefs.SetInt("NumOfFreeGems", m_GOFreeGems.transform.GetChildCount());
		SecurePrefs.SetInt("TotActiveGems", m_nCurrGemsNum);
		
		for(int i = 0; i < m_GOFreeGems.transform.GetChildCount(); i++)
		{
			Transform obj = m_GOFreeGems.transform.GetChild(i);	
			HelperClass.SaveVectorToPrefs(obj.position, this.transform.parent.name + "GemFree" + i.ToString() + "Pos");
		}	
	}
	
	public void Load()
	{
		// Start must have run first, because this reads gems from the slots. The free-gem count
		// key is deleted after reading, so a second Load without a new save finds no free gems.
		int nFreeGems = SecurePrefs.GetInt("NumOfFreeGems", 0);
		SecurePrefs.DeleteKey("NumOfFreeGems");
		int nTotActiveGem = SecurePrefs.GetInt("TotActiveGems", 0);
		Vector3 vPos = new Vector3();
		int nTmpSlot = 0;
		
		for(int i = 0; i < nFreeGems; i++)
		{
			// Each saved free gem is taken from the first filled slot, moved to its saved position
			// and parked as free.
			m_nCurrGemsNum--;
			HelperClass.LoadVectorFromPrefs(ref vPos, this.transform.parent.name + "GemFree" + i.ToString() + "Pos");
			
			nTmpSlot = GetActiveSlot();
			m_tPoolSlots[nTmpSlot].GOGem.transform.position = vPos;
			onMonsterDropGem(m_tPoolSlots[nTmpSlot].GOGem, m_tPoolSlots[nTmpSlot].COGem);
			
			// wyrzucam obiekt z basenu
			m_tPoolSlots[nTmpSlot].GOGem = null;	
		}
		
		// Pool gems beyond the saved active count are destroyed. For example, from 10 with 2 saved
		// free and 5 active, the first loop leaves 8 and this loop destroys 3.
		while(nTotActiveGem < m_nCurrGemsNum)
		{
			nTmpSlot = GetActiveSlot();
			
			GameObject.Destroy(m_tPoolSlots[nTmpSlot].GOGem);
			m_tPoolSlots[nTmpSlot].GOGem = null;
			
			m_nCurrGemsNum--;			
		}
	}
}
