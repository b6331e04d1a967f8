/*
 * Moves a power-up creature backward along a spline from position 1 toward 0, on LogicManager
 * updates and only in normal game mode. While moving it damages monsters within _BSRange, spending
 * its _Health against their armor. At the spline's end it continues on a ReturnToRandPath spline,
 * or else plays "Dead" and, once that clip finishes, ends the power-up and destroys itself.
 * UpdateMoving reads the spline, so Spline must be assigned before the first update.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Monster Crasher Object")]
public class MonsterCrasher : MonoBehaviour
{
	private enum EBukkaState
	{
		MOVING,
		DYING
	}

	public RNS Spline
	{
		get
		{
			return this.m_COSpline;
		}
		set
		{
			// Follows GoToRandPath children down to the last spline, then places the object at
			// that spline's end (position 1), where movement starts.
			this.m_COSpline = value;
			GoToRandPath componentInChildren;
			while (componentInChildren = this.m_COSpline.gameObject.GetComponentInChildren<GoToRandPath>())
			{
				this.m_COSpline = componentInChildren.RandPath;
			}
			this.m_COTransform.position = this.m_COSpline.GetPosition(1f);
		}
	}

	private RNS m_COSpline;

	public float _SplineSpeed = 5f;

	private float m_fSplinePos = 1f;

	private Vector3 m_vPosition;

	public float _BSRange = 1f;

	public float _Health = 10f;

	private List<MonsterManager.CMonsterDistPair> m_vMonstersInCloud = new List<MonsterManager.CMonsterDistPair>();

	private MonsterCrasher.EBukkaState m_eBukkaState;

	private Transform m_COTransform;

	private AudioSource m_COAudio;

	private void Awake()
	{
		this.m_COTransform = base.transform;
		// Divided by 100 once here; UpdateMoving also divides by the spline's MaxDistance, so the
		// position drops at a rate per unit of spline length.
		this._SplineSpeed /= 100f;
		this.m_COAudio = base.GetComponent<AudioSource>();
		// Both subscriptions are removed in OnDestroy; otherwise the static events would keep
		// calling a destroyed object.
		GameStatus.EventGamePaused += new GameStatus.delegateEvBool(this.EvGamePaused);
		LogicManager.EventLogicUpdate += new LogicManager.delegateVoid(this.LogicUpdate);
	}

	private void OnDestroy()
	{
		LogicManager.EventLogicUpdate -= new LogicManager.delegateVoid(this.LogicUpdate);
		GameStatus.EventGamePaused -= new GameStatus.delegateEvBool(this.EvGamePaused);
	}

	private void LogicUpdate()
	{
		if (Level.instance.StageState == Level.EGameState.MODE_NORMAL)
		{
			switch (this.m_eBukkaState)
			{
			case MonsterCrasher.EBukkaState.MOVING:
				this.UpdateMoving();
				break;
			case MonsterCrasher.EBukkaState.DYING:
				this.UpdateDying();
				break;
			}
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(base.transform.position, this._BSRange);
	}

	private void UpdateMoving()
	{
		this.m_fSplinePos -= this._SplineSpeed * LogicManager.deltaTime / this.m_COSpline.MaxDistance;
		if (this.m_fSplinePos > 0.05f)
		{
			this.m_vPosition = this.m_COSpline.GetPosition(this.m_fSplinePos);
			HelperClass.instance.CalcPosY(ref this.m_vPosition);
			this.m_COTransform.position = this.m_vPosition;
			this.UpdateMonstersInRange();
		}
		else
		{
			// Below 0.05, a ReturnToRandPath spline is continued from 1 plus the leftover, so 0.04
			// becomes 1.04; without one, dying starts.
			ReturnToRandPath component = this.m_COSpline.gameObject.GetComponent<ReturnToRandPath>();
			if (component)
			{
				this.m_COSpline = component.RandPath;
				this.m_fSplinePos = 1f + this.m_fSplinePos;
			}
			else
			{
				this.m_eBukkaState = MonsterCrasher.EBukkaState.DYING;
				base.gameObject.animation.Stop();
				base.gameObject.animation.Play("Dead");
			}
		}
	}

	private void UpdateDying()
	{
		if (base.gameObject.animation["Dead"].normalizedTime >= 1f)
		{
			this.m_fSplinePos = 0f;
			TSingleton<PowerUpManager>.singleton.EndPowerMonsterCrasher();
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Each monster with DestArmor above 0 is hit with the remaining _Health, and _Health then
	/// drops by that armor. For example, 10 against armor 4 leaves 6, and 6 against armor 7 leaves
	/// -1, which starts dying. Monsters without armor are skipped.
	/// </summary>
	private void UpdateMonstersInRange()
	{
		MonsterManager.instance.GetMonstersInRange(ref this.m_vMonstersInCloud, base.transform.position, this._BSRange);
		if (this.m_vMonstersInCloud.Count > 0)
		{
			float num = 0f;
			for (int i = 0; i < this.m_vMonstersInCloud.Count; i++)
			{
				Monster coMonster = this.m_vMonstersInCloud[i].m_COObj;
				if (coMonster.DestArmor > 0f)
				{
					num = coMonster.DestArmor;
					if (coMonster.Hit(this._Health))
					{
						JDAchievements.instance.EvBukaKilledMonster();
					}
					this._Health -= num;
					if (this._Health <= 0f)
					{
						this.m_vMonstersInCloud.Clear();
						this.m_eBukkaState = MonsterCrasher.EBukkaState.DYING;
						base.gameObject.animation.Stop();
						base.gameObject.animation.Play("Dead");
						return;
					}
				}
			}
			// The reused list is cleared after each pass, and also before the early return, so it
			// starts empty on the next call.
			this.m_vMonstersInCloud.Clear();
		}
	}

	public void KillYourself()
	{
		// This guard keeps an object that is already dying from restarting its "Dead" clip.
		if (this.m_eBukkaState != MonsterCrasher.EBukkaState.DYING)
		{
			this.m_eBukkaState = MonsterCrasher.EBukkaState.DYING;
			base.gameObject.animation.Stop();
			base.gameObject.animation.Play("Dead");
		}
	}

	public void EvGamePaused(bool bPause)
	{
		if (bPause)
		{
			this.m_COAudio.Pause();
		}
		else
		{
			this.m_COAudio.Play();
		}
	}

	public void Save(string strCoinName)
	{
	}

	public void LoadCoin(string strCoinName)
	{
	}
}
