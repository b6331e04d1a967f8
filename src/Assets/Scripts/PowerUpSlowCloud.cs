/*
 * A slow cloud power-up stage that tags itself SLOW_CLOUD after base.Start and holds one
 * serialized cloud prefab reference.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Power Up Slow Cloud"), RequireComponent(typeof(ScaleObjFromZero)), RequireComponent(typeof(ScaleObjToZero))]
public class PowerUpSlowCloud : PowerUpStage
{
	[Serializable]
	public class PowerUpDataSlowClound
	{
		public GameObject _SlowCloud;
	}

	public PowerUpSlowCloud.PowerUpDataSlowClound _PowerUpData;

	public override void Start()
	{
		base.Start();
		this.m_ePowerUpType = PowerUpStage.EPowerUp.SLOW_CLOUD;
	}
}
