/*
 * An earthquake power-up stage. It tags itself EARTHQUAKE after base.Start runs and carries
 * serialized settings for active time, amplitude and power.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Earthquake"), RequireComponent(typeof(ScaleObjFromZero)), RequireComponent(typeof(ScaleObjToZero))]
public class PowerUpEarthquake : PowerUpStage
{
	[Serializable]
	public class PowerUpDataEarthquake
	{
		public float _EarthquakeActiveTime = 1f;

		public float _EarthquakeAmplitude = 0.1f;

		public float _EarthquakePower = 15f;
	}

	public PowerUpEarthquake.PowerUpDataEarthquake _PowerUpData;

	public override void Start()
	{
		base.Start();
		this.m_ePowerUpType = PowerUpStage.EPowerUp.EARTHQUAKE;
	}
}
