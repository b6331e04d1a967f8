/*
 * A meteor shower power-up stage. It tags itself METEOR_SHOWER after base.Start and holds
 * serialized data: meteor prefab, meteor count, active time, shoot range, and a shoot position
 * hidden in the inspector.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Meteor Shower"), RequireComponent(typeof(ScaleObjFromZero)), RequireComponent(typeof(ScaleObjToZero))]
public class PowerUpMeteorShower : PowerUpStage
{
	[Serializable]
	public class PowerUpDataMeteorShower
	{
		[HideInInspector]
		public Vector3 _ShootPos;

		public GameObject _Meteor;

		public float _NumMeteors = 10f;

		public float _ActiveTime = 10f;

		public float _ShootRange = 1f;
	}

	public PowerUpMeteorShower.PowerUpDataMeteorShower _PowerUpData;

	public override void Start()
	{
		base.Start();
		this.m_ePowerUpType = PowerUpStage.EPowerUp.METEOR_SHOWER;
	}
}
