/*
 * A monster crasher power-up stage, tagged MONSTER_CRASHER after base.Start, that holds the
 * crasher prefab and a spline.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Power Up Monster Crasher"), RequireComponent(typeof(ScaleObjFromZero)), RequireComponent(typeof(ScaleObjToZero))]
public class PowerUpMonsterCrasher : PowerUpStage
{
	[Serializable]
	public class PowerUpDataMonsterCrasher
	{
		public GameObject _MonsterCrasher;

		public RNS _MonsterSpline;
	}

	public PowerUpMonsterCrasher.PowerUpDataMonsterCrasher _PowerUpData;

	public override void Start()
	{
		base.Start();
		this.m_ePowerUpType = PowerUpStage.EPowerUp.MONSTER_CRASHER;
	}

	/// <summary>
	/// Replaces the configured spline with the one the carrying monster follows.
	/// </summary>
	public override void SetMonsterCarring(Monster monster)
	{
		this._PowerUpData._MonsterSpline = monster.Spline;
	}
}
