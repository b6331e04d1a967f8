/*
 * Flies a single meteor in a straight line to the ground spot where it was placed, on LogicManager
 * update and draw events. SetStartEnd, called after Awake, takes the current position as the
 * target and computes the start point. While falling it draws a shadow. On arrival it plays a
 * sound and effects, starts an earthquake and, in normal mode, damages monsters within
 * _MeteorRange. It then fades its renderers over _FadeTime and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Meteor"), RequireComponent(typeof(ScaleObjFromZero))]
public class PowerUpMeteor : MonoBehaviour
{
	private enum EMeteorState
	{
		FALLING,
		FADE_OUT
	}

	public GameObject _FxFlames;

	private Vector3 m_vStartPos;

	private Vector3 m_vDestPos;

	private Vector3 m_vDir;

	public float _Speed = 5f;

	public int _ShadowSpriteId = 25;

	public FxManager.EFxId _FxExplosion = FxManager.EFxId.METEOR;

	public SoundManager.ESoundID _HitSFX = SoundManager.ESoundID.METEOR_HIT_GROUND;

	public float _MeteorRange = 2f;

	public float _MeteorPower = 4f;

	public float _FadeTime = 0.5f;

	private Vector3 m_vPostion = default(Vector3);

	private Vector3 m_vVecUpShadow = Vector3.up;

	private Vector3 m_vVecShadow = new Vector3(1f, 0f, -0.5f);

	private float m_fFadeTimer = 0.5f;

	private PowerUpMeteor.EMeteorState m_eMeteorState;

	private Color m_Color = new Color(1f, 1f, 1f, 1f);

	private Transform m_COTransform;

	private Component[] m_MeshRenderers;

	public Vector3 Postion
	{
		get
		{
			return this.m_vPostion;
		}
		set
		{
			this.m_vPostion = value;
		}
	}

	private void Awake()
	{
		this.m_COTransform = base.transform;
		// (1,0,-0.5) normalizes to about (0.894, 0, -0.447); DrawShadow scales it by the remaining
		// distance, so the shadow closes on the target as the meteor lands.
		this.m_vVecShadow.Normalize();
		this.m_vVecUpShadow *= HelperClass.instance.TOW_DEF_MAX_Y + HelperClass.instance.TOW_DEF_MIN_Y / 2f;
		this.m_fFadeTimer = this._FadeTime;
	}

	private void Start()
	{
		this.m_MeshRenderers = base.GetComponentsInChildren(typeof(MeshRenderer));
		LogicManager.EventLogicUpdate += new LogicManager.delegateVoid(this.LogicUpdate);
		LogicManager.EventLogicDraw += new LogicManager.delegateVoid(this.DrawLogic);
	}

	private void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= new LogicManager.delegateVoid(this.LogicUpdate);
		LogicManager.EventLogicDraw -= new LogicManager.delegateVoid(this.DrawLogic);
	}

	private void LogicUpdate()
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL || Level.instance.StageState == Level.EGameState.END_GAME)
		{
			switch (this.m_eMeteorState)
			{
			case PowerUpMeteor.EMeteorState.FALLING:
				this.UpdateFallDown();
				break;
			case PowerUpMeteor.EMeteorState.FADE_OUT:
				this.UpdateFadeOut();
				break;
			}
			// The transform follows m_vPostion only here, so a value set through Postion shows on
			// the next logic tick.
			this.m_COTransform.position = this.m_vPostion;
		}
	}

	public void DrawLogic()
	{
		switch (this.m_eMeteorState)
		{
		case PowerUpMeteor.EMeteorState.FALLING:
			this.DrawShadow(1f);
			break;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(this.m_vPostion, this._MeteorRange);
	}

	private void DrawShadow(float fAlpha)
	{
		float magnitude = (this.m_vDestPos - this.m_vPostion).magnitude;
		SpriteManager.instance.DrawSpriteT(this.m_vDestPos + this.m_vVecUpShadow + this.m_vVecShadow * magnitude, fAlpha, this._ShadowSpriteId);
	}

	private void UpdateFallDown()
	{
		// MoveTowards returns the target exactly once it is within one step, so the equality test
		// below fires on arrival.
		this.m_vPostion = Vector3.MoveTowards(this.m_vPostion, this.m_vDestPos, this._Speed * LogicManager.deltaTime);
		if (this.m_vPostion == this.m_vDestPos)
		{
			SoundManager.instance.PlaySound(this._HitSFX);
			this.m_vPostion = this.m_vDestPos;
			TSingleton<PowerUpManager>.singleton.StartPowerEarthquake(0f, 1f);
			if (this._FxFlames)
			{
				// The flames stop emitting and are passed to FxManager.AddFx before the meteor is
				// destroyed.
				FxManager.instance.EnableEmitingFx(this._FxFlames, false);
				FxManager.instance.AddFx(this._FxFlames);
			}
			FxManager.instance.EmitFx(this._FxExplosion, this.m_vPostion);
			// In END_GAME the meteor still lands and fades but deals no damage; kills count for
			// the achievement only outside bonus stages.
			if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
			{
				List<MonsterManager.CMonsterDistPair> list = new List<MonsterManager.CMonsterDistPair>();
				MonsterManager.instance.GetMonstersInRange(ref list, base.transform.position, this._MeteorRange);
				if (list.Count > 0)
				{
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].m_COObj.Hit(this._MeteorPower) && !Level.instance.IsBonusStage)
						{
							JDAchievements.instance.EvMeteorKilledMonster();
						}
					}
					list.Clear();
				}
			}
			this.m_eMeteorState = PowerUpMeteor.EMeteorState.FADE_OUT;
		}
	}

	private void UpdateFadeOut()
	{
		this.m_fFadeTimer -= LogicManager.deltaTime;
		if (this.m_fFadeTimer > 0f)
		{
			// Alpha falls linearly: with _FadeTime 0.5, after 0.2 s the timer is 0.3 and alpha is
			// 0.6. Reading material gives each renderer its own material instance.
			this.m_Color.a = this.m_fFadeTimer / this._FadeTime;
			Component[] meshRenderers = this.m_MeshRenderers;
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				MeshRenderer meshRenderer = (MeshRenderer)meshRenderers[i];
				meshRenderer.material.SetColor("_Color", this.m_Color);
			}
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void SetStartEnd(Vector3 vRightTop, float fAngle)
	{
		// The target z is kept at least 0.1 below vRightTop.z. With target z 1 and fAngle π/4
		// radians, (4/tan, 0, 4) = (4, 0, 4) normalizes to (0.707, 0, 0.707), and the start lies
		// 11 units that way, about (7.78, 0, 7.78) from the target.
		this.m_vDestPos = this.m_COTransform.position;
		if (this.m_vDestPos.z >= vRightTop.z)
		{
			this.m_vDestPos.z = vRightTop.z - 0.1f;
		}
		float num = 5f - this.m_vDestPos.z;
		float num2 = num / Mathf.Tan(fAngle);
		this.m_vStartPos.x = num2;
		this.m_vStartPos.z = num;
		this.m_vStartPos.y = 0f;
		float num3 = 11f;
		this.m_vStartPos.Normalize();
		this.m_vStartPos = this.m_vDestPos + this.m_vStartPos * num3;
		this.m_vPostion = this.m_vStartPos;
		this.m_vDir = this.m_vDestPos - this.m_vStartPos;
		this.m_COTransform.position = this.m_vPostion;
	}

	public void Save(string strCoinName)
	{
	}

	public void LoadCoin(string strCoinName)
	{
	}
}
