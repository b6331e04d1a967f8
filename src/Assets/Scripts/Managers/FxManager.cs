/*
 * FxManager builds one reusable instance of each effect in _Fxs during Awake, parents it under
 * itself and indexes it by EFxId. EmitFx moves that instance and fires one burst, and
 * EnableEmitingFx toggles continuous emission. RemoveAllFx destroys every child and rebuilds the
 * pool from _Fxs. Each id must appear once in _Fxs, because Dictionary.Add throws on a duplicate
 * key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FxData
{
	public GameObject _Fx;
	public FxManager.EFxId _FxId;

	private GameObject m_GOFx = null;
	private Component[] m_tCoFx;
	private Component[] m_tCoAnimFx;
	
	public FxData()
	{

	}

	public void Init()
	{
		// With no prefab, an error is logged and the emitter list stays unset.
		if(_Fx)
		{
			m_GOFx = GameObject.Instantiate(_Fx,Vector3.zero,_Fx.transform.rotation)as GameObject;
			m_GOFx.transform.parent = FxManager.instance.transform;

			m_tCoFx = m_GOFx.GetComponentsInChildren(typeof(ParticleEmitter));
			m_tCoAnimFx = m_GOFx.GetComponentsInChildren(typeof(ParticleAnimator));

			foreach(ParticleAnimator particleAnim in m_tCoAnimFx)
			{
				// Turning off autodestruct keeps the pooled instance alive after its particles
				// die, so it can be reused.
				particleAnim.autodestruct = false;
			}

			// Emission starts off and runs only when asked.
			EnableEmiting(false);
		}
		else
		{
			Debug.LogError("W tablie fx -> Fx Manager nie ma przypisanego fx");
		}
	}

	public void EnableEmiting(bool bEnable)
	{
		foreach(ParticleEmitter particleFx in m_tCoFx)
		{	
			particleFx.emit = bEnable;
		}
	}

	public void EnableEmiting(bool bEnable, Vector3 vPos)
	{
		foreach(ParticleEmitter particleFx in m_tCoFx)
		{	
			// Moves each emitter separately, not the instance root that Emit moves.
			particleFx.transform.position = vPos;
			particleFx.emit = bEnable;
		}
	}

	public void Emit(Vector3 vPosition)
	{
		m_GOFx.transform.position = vPosition;
		
		foreach(ParticleEmitter particleFx in m_tCoFx)
		{	
			// Each emitter releases one burst with its own configured count.
			particleFx.Emit();
		}
	}
}

[AddComponentMenu("Scripts/Managers/FxManager")]
public class FxManager : MonoBehaviour 
{	
	public enum EFxId
	{
		NONE,
		RED_FIRE,
		RED_HIT,
		RB_FIRE,
		RB_HIT,
		BLUE_FIRE,
		BLUE_HIT,
		SLOW_FIRE,
		SLOW_HIT,
		MONSTER_RED_DIE,
		MONSTER_BLUE_DIE,
		RED_BIG_DADDY_DIE,		
		TESLA_FIRE,
		LASER_FIRE,
		TWIN_FIRE,
		METEOR,
		FX_UNDERCONSTRACTION_RED,
		FX_UNDERCONSTRACTION_BLUE,
		FX_UNDERCONSTRACTION_RED_BLUE,
		FX_TOWER_AVAILABLE,
		BLUE_BIG_DADDY_DIE,
		BLUE_LV2_FIRE,
		BLUE_LV3_FIRE,
		BLUE_LV4_FIRE,
		COIN_TAKE,
		RB_LV2_FIRE,
		RB_LV3_FIRE,
		RB_LV4_FIRE,
		RED_LV2_HIT,
		RED_LV3_HIT,
		RED_LV4_HIT,
		EARTHQUAKE,
		COIN_TAKE_100,
		TOWER_UPGRADE,
		FINGER_COLL_COINS,
	}

	public static FxManager instance;
	private Dictionary<FxManager.EFxId,FxData> m_vHashFx = new Dictionary<FxManager.EFxId,FxData>();

	public FxData[] _Fxs;

	public FxManager()
	{
	}

	void Awake()
	{
		if(instance != null)
			Debug.Log("Error:  Already an instance of a manager.  Should only be one", this);

		instance = this;

		for(int i=0;i<_Fxs.Length;i++)
		{
			_Fxs[i].Init();
			m_vHashFx.Add(_Fxs[i]._FxId,_Fxs[i]);
		}
	}

	public void EmitFx(FxManager.EFxId eFxId, Vector3 vPosition)
	{
		// An unknown id only logs an error; the EnableEmitingFx overloads index directly and throw
		// KeyNotFoundException instead.
		if(m_vHashFx.ContainsKey(eFxId))
		{
			m_vHashFx[eFxId].Emit(vPosition);	
		}		
		else
		{
			Debug.LogError("Nie ma takiego FX");
		}
	}

	public void EnableEmitingFx(FxManager.EFxId eFxId, bool bEmit)
	{
		m_vHashFx[eFxId].EnableEmiting(bEmit);
	}

	public void EnableEmitingFx(FxManager.EFxId eFxId, Vector3 vPos, bool bEmit)
	{
		m_vHashFx[eFxId].EnableEmiting(bEmit,vPos);
	}

	public void AddFx(GameObject goFx)
	{
		goFx.transform.parent = transform;
	}

	public void RemoveAllFx()
	{
		// Removes every child, including objects attached by AddFx, before Init instantiates fresh
		// copies.
		for(int i=transform.GetChildCount()-1;i>=0;--i)
		{
			Destroy(transform.GetChild(i).gameObject);
		}

		m_vHashFx.Clear();

		for(int i = 0; i < _Fxs.Length; i++)
		{
			_Fxs[i].Init();
			m_vHashFx.Add(_Fxs[i]._FxId,_Fxs[i]);
		}
	}

	public void EnableEmitingFx(GameObject goFx, bool bEnabled)
	{
		// Works on any given object, not on the pooled instances.
		Component[] tCoFx = goFx.GetComponentsInChildren(typeof(ParticleEmitter));

		foreach(ParticleEmitter particleFx in tCoFx)
		{	
			particleFx.emit = bEnabled;
		}
	}

	public void CheckParticlesIfActive(string strName)
	{
		foreach(Transform chld in this.transform)
		{
			// Among direct children with this name, destroys the objects of emitters that are not
			// currently emitting.
			if(chld.name == strName)
			{
				ParticleEmitter[] emitterParticle = chld.GetComponentsInChildren<ParticleEmitter>();
				for(int i=0;i<emitterParticle.Length;i++)
				{
					if(emitterParticle[i].emit == false)
						Destroy(emitterParticle[i].gameObject);
				}
			}
		}
	}
}
