/*
 * A money rain power-up stage. It tags itself MONEY_RAIN after base.Start and holds serialized
 * data: a rectangle given by two corners, a coin count, an active time and a whole-stage flag.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Money Rain"), RequireComponent(typeof(ScaleObjToZero)), RequireComponent(typeof(ScaleObjFromZero))]
public class PowerUpMoneyRain : PowerUpStage
{
	[Serializable]
	public class PowerUpDataMoneyRain
	{
		public Vector3 _LeftTopRect;

		public Vector3 _RightBottomRect;

		public float _NumCoins = 10f;

		public float _ActiveTime = 10f;

		public bool _WholeStage = true;
	}

	public PowerUpMoneyRain.PowerUpDataMoneyRain _PowerUpData;

	public override void Start()
	{
		base.Start();
		this.m_ePowerUpType = PowerUpStage.EPowerUp.MONEY_RAIN;
	}
}
