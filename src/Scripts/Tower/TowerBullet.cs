using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("Scripts/Tower/TowerBullet" )]
public class TowerBullet : TowerBulletBase{
	//zmienne na edytowalności w Unity
	public GameObject FxFly;
	public GameObject ObjMoving;
	public GameObject ObjExploding;
	public float TimeExplosionScale;
	public GameObject ObjectTrail;
	public FxManager.EFxId _FxDie;
	
	//zmienne chronione
	protected float m_fSlow;
	protected float m_fSlowTime;
	
	protected float m_fDeltaScale;
	protected bool m_bIsKilled;
	protected bool m_bReachEndMoving;
	protected Vector3 m_vBasicScale;
	protected GameObject m_GOTrail;
	protected GameObject m_GOStartTrail;
	protected GameObject m_GOEndTrail;
	
	protected GameObject m_GOFxFly;
	protected Component[] m_FxFly;
	protected MeshRenderer m_COMeshObjMoving;
	protected MeshRenderer m_COMeshObjExploding;
	protected GameObject m_GOMovingObj;
	public float TrailLifeTime = 1.0f;
	
	public bool _PlayFxEnemyHit = true;
	//zmienne chronione
	protected float  m_fBulletSpeed = 1.0f;
	protected float	 m_fBulletScaleRadius = 1.0f;
	protected float  m_fBulletActiveTime = 1.0f;
	 
	protected float m_fCurrentScale = 1.0f;
	protected List<Monster> m_vHitObjList = new List<Monster>();
	protected List<MonsterManager.CMonsterDistPair> m_vColliders = new List<MonsterManager.CMonsterDistPair>();
	
	public float Slow
	{
		get { return m_fSlow; }
		set { m_fSlow = value; }
	}
	
	public float SlowTime
	{
		get { return m_fSlowTime; }
		set { m_fSlowTime = value; }
	}
	
	public override void Awake()
	{
		base.Awake();
		
		//zmienne cache'owane
		m_COTransform = transform;
		
		if( FxFly )//jezeli zawiera wartosc
		{
			//instancjonowanie obiektu z efektem fx
			m_GOFxFly = (GameObject)Instantiate( FxFly, m_COTransform.position, Quaternion.identity );
			
			//rodzicem jest ten obiekt
			m_GOFxFly.transform.parent = m_COTransform;
			
			//uzywane do wlaczania, wylaczania emisji fx
			m_FxFly = m_GOFxFly.GetComponentsInChildren( typeof( ParticleEmitter ) );
		}
		
		if( ObjMoving )//jezeli obiekt uzyty podczas ruchomego pocisku ustawiony jest w edytorze
		{
			//tworzymy obiekt bedacy ruchomym pociskiem
			m_GOMovingObj = Instantiate( ObjMoving, m_COTransform.position, ObjMoving.transform.rotation ) as GameObject;
			
			//rodzicem jest ten obiekt
			m_GOMovingObj.transform.parent = m_COTransform;
			
			m_COMeshObjMoving = m_GOMovingObj.GetComponent<MeshRenderer>();
		}
		else//jezeli obiekt nie zostal ustawiony w edytorze
		{
			//wyswietlamy blad, nie moze podrozowac gdy nie ustawiono podrozujacego obiektu
			Debug.LogError( "Nie ustawiono obiektu dla pocisku poruszajacego sie" );
		}		
	}

	public override void UpdateMoving()
	{
		float fDistToMove = m_fBulletSpeed * LogicManager.deltaTime;
		
		// Snapping when within one step keeps the bullet from overshooting and jittering around
		// the target. Example: speed 10 at 0.02 s per tick moves 0.2 per tick.
		if( (m_vDestPos - m_COTransform.position).magnitude > fDistToMove )//czy pocisk nie dotarl do celu
		{	
			//ruch pocisku w kierunku wrogiej jednostki
			m_COTransform.position += m_vDir * fDistToMove;
		}
		else//pocisk dotarl do celu, albo go przekroczyl
		{
			//pozycja pocisku jako pozycja koncowa 
			m_COTransform.position = m_vDestPos;
			
			//pocisk zakonczyl swoja podroz
			m_bReachEndMoving = true;
		}
		
		//wyswietlenie, uaktualnienie sladu
		UpdateTrail();
	}
	
	public override void CheckHitMoving()
	{
		// The hit radius is the moving mesh's half width on X. The list is sorted, so index 0 is
		// the closest monster. This needs ObjMoving to have been set for Awake.
		MonsterManager.instance.GetMonstersInRangeSorted( ref m_vColliders, m_COTransform.position, m_COMeshObjMoving.renderer.bounds.extents.x );
		//czy pocisk dotknal jakiejs jednostki
		if( m_vColliders.Count > 0 )
		{
			//obsluga trafienia jednostki
			OnHitMoving( m_vColliders[0].m_COObj );
		}
		else//gdy jednostka nie zostala trafiona
		{
			//czy pocisk doleciał do swojej destynacji
			if( m_bReachEndMoving )
			{
				// Zero active time means no explosion, so the bullet just ends at its destination.
				if(m_fBulletActiveTime <= 0.0f)//czy pocisk ma wartosc aktywnosci rowna zero
				{
					// Every ending uses this order: stop emitting, hand effects over, play the
					// death effect, then destroy.
					EnableFxFly( false );
					UnparentFxFly();
					EmitFXDie();
					EvDestroy();
				}
				else
				{
					InitExplosion();//inicjuj wybuch pocisku
				}
			}
		}
	}
	
	public void UpdateTrail()
	{
		//czy wyświetlany jest sled pocisku
		if( m_GOTrail )
		{
			Vector3 vEndShoot = new Vector3( m_COTransform.position.x, HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y, m_COTransform.position.z );
			m_GOEndTrail.transform.position = m_COTransform.position;
			
			vEndShoot.x = m_vStartPos.x;
			vEndShoot.y = HelperClass.instance.TOW_DEF_MIN_Y + HelperClass.instance.TOW_DEF_MAX_Y ;
			vEndShoot.z = m_vStartPos.z;
			m_GOStartTrail.transform.position = m_vStartPos;
		}
	}
	
	public override void UpdateExploding()
	{
		m_fBulletActiveTime -= LogicManager.deltaTime;//zmniejsz wartosc istnienia pocisku
		
		// TimeExplosionScale is an instance field consumed here, so growth happens once. The tick
		// that crosses zero sets the scale to exactly the radius.
		if(m_fBulletActiveTime > 0.0f && TimeExplosionScale > 0.0f)//dopóki moze dzialac..istic jako obiekt
		{
			TimeExplosionScale -= LogicManager.deltaTime;
			if(TimeExplosionScale > 0.0f)
			{
				m_fCurrentScale += m_fDeltaScale * LogicManager.deltaTime;
			}
			else
			{
				m_fCurrentScale = m_fBulletScaleRadius;
			}
			
			m_COTransform.localScale = new Vector3( m_fCurrentScale, m_fCurrentScale, m_fCurrentScale );
		}
	}
	
	public override void CheckHitExploding()
	{
		if( m_fBulletActiveTime > 0.0f )//dopóki moze dzialac..istic jako obiekt
		{
			MonsterManager.instance.GetMonstersInRangeSorted( ref m_vColliders, m_COTransform.position, m_COMeshObjExploding.renderer.bounds.extents.x );
			if( m_vColliders.Count > 0 )
			{
				for( int i=0; i<m_vColliders.Count; ++i )
				{
					// A monster gets the first-time hit (slow and hit sound) only on the first
					// tick it is inside the explosion. Later ticks deal damage only.
					if( m_vHitObjList.Contains( m_vColliders[i].m_COObj ) )
					{
						OnHitExploding( m_vColliders[i].m_COObj, false );
					}
					else
					{
						m_vHitObjList.Add( m_vColliders[i].m_COObj );
						OnHitExploding( m_vColliders[i].m_COObj, true );
					}
				}
			}
			// Cleared so the list holds no monster references between ticks.
			m_vColliders.Clear();
		}
		else
		{
			EvDestroy();//samounicestwienie
		}
	}
	
	public void InitExplosion()
	{
		//usuwanie ruchomego pocisku
		Destroy( m_COMeshObjMoving.gameObject );
		
		//tworzy sie obiek kiedy pocisk nie moze podrozowac, doleciał do celu
		if( ObjExploding )//jezeli obiekt uzyty podczas ruchomego pocisku ustawiony jest w edytorze
		{
			//tworzymy obiekt bedacy obiektem eksplodujacym
			GameObject goChild = Instantiate( ObjExploding, m_COTransform.position, ObjExploding.transform.rotation ) as GameObject;
			//rodzicem jest ten obiekt bedacy pociskiem
			goChild.transform.parent = transform;
			
			m_COMeshObjExploding = goChild.GetComponent<MeshRenderer>();
		}
		else//jezeli obiekt nie zostal ustawiony w edytorze
		{
			//wyswietlamy blad, jezeli obiekt wybucha, nie ma obiektu tzn eksplozji
			Debug.LogError( "Obiekt exploduje a nie ma ustawionego obiektu ekspolozji" );
		}
		
		m_eBulletState = EBulletState.STATE_EXPLODING;
		
		// Power becomes a per-second rate here, because GetPower multiplies it by deltaTime while
		// exploding. A monster at the centre for the whole active time therefore takes the weapon
		// power once. Example: power 10 and active time 2 give 5 per second. Both callers reach
		// this only with active time above zero.
		m_vBasicScale = m_COTransform.localScale;
		//modyfikacja uderzenia
		m_fBulletPower = m_fBulletPower / m_fBulletActiveTime;
		
		//wylaczanie emisji fx w trakcie wybuchu
		EnableFxFly( false );
		
		//oderwanie od rodzica
		UnparentFxFly();
		
		//emisja cieczki fx w chwili zakonczenia ruchu 
		EmitFXDie();

		if(TimeExplosionScale > 0.0f)
		{
			// Growth speed that takes the scale from its current value to BulletScaleRadius over
			// TimeExplosionScale seconds. Example: scale 1, radius 3 and time 0.5 give 4 per
			// second.
			m_fDeltaScale = (m_fBulletScaleRadius -  m_fCurrentScale)/ TimeExplosionScale;
		}
		else
		{
			// With no growth time the bullet jumps straight to full size.
			m_COTransform.localScale = m_vBasicScale * m_fBulletScaleRadius;
		}
	}
	
	
	public float GetExplosionRadius()
	{
		// Zero until an explosion object exists.
		if( m_COMeshObjExploding )
		{
			return m_COMeshObjExploding.renderer.bounds.extents.x;
		}
		
		return 0.0f;
	}
	
	public override float InitBullet( TowerWeapon weapon, Monster monster, Tower tower )
	{
		return InitBullet( weapon, monster.Position, tower );
	}
	
	public override float InitBullet( TowerWeapon weapon, Vector3 vTarget, Tower tower )
	{
		m_COParentTower = tower;
	
		//pozycja docelowa jest pozycja aktualna wroga
		m_vDestPos = vTarget;
		
		// The bullet is placed at the tower plus the weapon's muzzle offset. The returned value is
		// the distance measured before m_vDir is normalised.
		m_vStartPos = tower.transform.position + weapon.ShootOffset;
		//ustalenie pozycji poczatkowej
		m_COTransform.position = m_vStartPos;
		//ustalanie kierunku do ktorego bedziemy sie poruszac
		m_vDir = (m_vDestPos - m_vStartPos);
		//obliczanie dystansu od srodka wierze z  bronia do pozycji wroga
		float fDistToEnemy = m_vDir.magnitude;
		//ustalanie kierunku jako kierunku w ktorym trzeba sie poruszyc
		m_vDir.Normalize();

		//ustawianie wartosci
		m_fBulletPower = weapon.WeaponMaxPower;
		
		m_fBulletSpeed = weapon.BulletSpeed;
		m_fBulletScaleRadius = weapon.BulletScaleRadius;
		m_fBulletActiveTime = weapon.BulletActiveTime;
		m_fSlow = weapon.Slow;
		m_fSlowTime = weapon.SlowTime;
		
		if( ObjectTrail )//jezeli obiekt tworzacy slad pocisku, nie jest NULLem
		{
			//instancjonowanie obiektu sladu na podstawie PREFABu
			m_GOTrail = Instantiate( ObjectTrail ) as GameObject;
			//rodzicem jest ten okiekt
			m_GOTrail.transform.parent = transform;
			
			//poczatkowa pozycja
			m_GOStartTrail = m_GOTrail.transform.FindChild( "Laser_Start" ).gameObject;
			m_GOEndTrail = m_GOStartTrail.transform.FindChild( "Laser_End" ).gameObject;
			if( !(m_GOEndTrail && m_GOStartTrail) )
			{
				Debug.Log( "Nie znalazl konca lub poczatku" );
			}
			//obliczanie skos z jakim trzeba obrocic trail
			Vector3 v3Forward = new Vector3();//wektor forward wierzy
			// The rotation that turns -X onto the flight direction is applied to the trail start.
			v3Forward.x = -1.0f;
			//ustalanie kata o jaki bedzie obrocona
			Quaternion AngleRotationStart = new Quaternion();
			//ustalanie kierunku obrotu od wektora "v3Forward" do wektora kierunku(m_vDir)wyzanaczonego przez pocisk i wroga
			AngleRotationStart.SetFromToRotation( v3Forward ,m_vDir );
			//ustawianie obrotu trailu
			m_GOStartTrail.transform.rotation = AngleRotationStart;
			
			//poczatkowa pozycja na wiezy z bronia, skad pocisk wychodz
			v3Forward = m_vStartPos;
			// Both trail ends start at the muzzle raised to TOW_DEF_MAX_Y. UpdateTrail then keeps
			// the end on the bullet.
			v3Forward.y = HelperClass.instance.TOW_DEF_MAX_Y;
			
			//ustalanie pozycji poczatku trailu
			m_GOStartTrail.transform.position = v3Forward;
			//ustalanie pozycji konca trailu
			m_GOEndTrail.transform.position = v3Forward;
		}
		
		//funkcja zwraca odleglosc od wroga
		return fDistToEnemy;
	}
	
	public override float GetPower( Monster monster )
	{
		if( m_eBulletState == EBulletState.STATE_EXPLODING )
		{
			// Linear falloff: full rate at the centre and zero at explosion radius plus monster
			// radius. Example: radius 1, monster radius 0.5 and distance 0.75 give half the rate.
			if( m_COMeshObjExploding )
			{
				//obliczamy dystans od wroga do miejsca wybuchu obiektu pocisku
				//dystans od pocisku do wroga 
				return 	m_fBulletPower * LogicManager.deltaTime *
						( 1.0f - ( ( m_COTransform.position - monster.Position ).magnitude / (m_COMeshObjExploding.renderer.bounds.extents.x + monster.Radius) ) );
			}
			else
			{
				//wybuch, traci wiekszosc sil
				return m_fBulletPower * LogicManager.deltaTime;
			}
		}
		else//pocisk nie wybucha, nie ma efektu wybuchu, duza szansa na trafienie w cel
		{
			// While moving, the whole power is dealt in one hit.
			return m_fBulletPower;
		}
	}
	
	public void EnableFxFly( bool enable_fx )
	{
		if( m_GOFxFly )
		{
			//wlaczanie, wylaczanie efektow FX
			foreach( ParticleEmitter emitter in m_FxFly )
			{
				emitter.emit = enable_fx;
			}	
		}
	}
	
	public void EmitFXDie()
	{
		if ( _FxDie != FxManager.EFxId.NONE )
		{
			FxManager.instance.EmitFx( _FxDie, m_COTransform.position );
		}
	}
	
	public void UnparentFxFly()
	{
		//oderwanie od rodzica
		if( m_GOFxFly )
		{
			// Called before EvDestroy so the fly effect and trail are handed to FxManager while
			// they still exist. A trail with TrailLifeTime of zero or less stays a child and is
			// destroyed with the bullet.
			FxManager.instance.AddFx( m_GOFxFly );
		}
		
		//czy wysietlany jest sled pocisku
		if( ObjectTrail )
		{
			// Moves the trail end to the final bullet position before it is handed over.
			UpdateTrail();
			if(TrailLifeTime > 0.0f)
			{
				//dodanie komponentu do obiektu usuwania go po pewnym czasie
				LifeTime LTObject =	m_GOTrail.AddComponent<LifeTime>();
				//ustawienie czasu zycia obiektu
				LTObject.SetLifeTime( TrailLifeTime );
				//dodanie do managera
				FxManager.instance.AddFx( m_GOTrail );
			}
		}
	}
	
	void OnDrawGizmos()
	{
		switch( m_eBulletState )
		{
		case EBulletState.STATE_MOVING:
			//rysowanie kuli
			if( m_COMeshObjMoving ) Gizmos.DrawSphere(m_COTransform.position, m_COMeshObjMoving.renderer.bounds.extents.x );
			break;
		case EBulletState.STATE_EXPLODING:
			//rysowanie kul
			if( m_COMeshObjExploding )
			{
				Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
				Gizmos.DrawWireSphere(m_COTransform.position, m_COMeshObjExploding.renderer.bounds.extents.x );
			}
			break;
		}
	}
	
	public virtual void OnHitMoving( Monster monster )
	{
		//czy pocisk nie ma widocznego zakresu...zerowa wartosc promienia "zasiegu"
		if( COParentTower.CheckTarget( monster ) )
		{
			// Without an explosion this direct hit is the only one, so it carries the slow. With
			// an explosion, the explosion gives the first-time hit instead, because m_vHitObjList
			// is still empty.
			if( m_fBulletActiveTime == 0.0f )
			{
				HitMonster( monster , true );
			}
			else
			{
				HitMonster( monster, false );
			}
				
			// Runs after HitMonster so the direct hit still uses the full, undivided power. The
			// bullet is moved onto the monster so the explosion is centred there.
			if( m_eBulletState == EBulletState.STATE_MOVING && m_fBulletActiveTime > 0.0f )//czy pocisk jest w stanie ruch i ma pewien promien wybuchu
			{
				//inicjacja  obiektu wybuchajacego
				m_COTransform.position = monster.Position;
				InitExplosion(); 
			}
			else if( m_eBulletState == EBulletState.STATE_MOVING )//w wypadku gdy pocisk nie wybucha a trafi w cel
			{
				m_bIsKilled = true;
				EnableFxFly( false );
				UnparentFxFly();
				EmitFXDie();
				EvDestroy();
			}
		}
	}
	
	public virtual void OnHitExploding( Monster monster, bool bHitFirstTime )
	{
		if( COParentTower.CheckTarget( monster ) )
		{
			//wykonanie efektu trafienia
			HitMonster( monster, bHitFirstTime );
		}
	}
	
	public override void HitMonster( Monster monster, bool bHitFirstTime )
	{
		// Slow and hit sound apply only on a first hit. Repeat hits pass damage alone.
		if( bHitFirstTime )
		{
			if( _PlayFxEnemyHit )
			{
				SoundManager.instance.PlaySound( monster.SfxHit );
			}
			if( monster.EvHitByBullet( GetPower( monster ), SlowTime, Slow ) )
				COParentTower.EvKillMonster( monster );
		}
		else
		{
			if( monster.EvHitByBullet( GetPower( monster ) ) )
				COParentTower.EvKillMonster( monster );
		}
	}
}
