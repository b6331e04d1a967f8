/*
 * Stops every child ParticleEmitter from emitting once lifeTime seconds have passed; particles
 * already alive and the object itself are left alone. A lifeTime of zero or less never triggers,
 * and SetLifeTime can restart the countdown.
 */
using UnityEngine;

// -----------------------------------------------------
// Emitter Lifetime class declaration

[AddComponentMenu("Scripts/Inne/EmitterLifeTime")]
public class EmitterLifeTime : MonoBehaviour
{
	// -----------------------------------------------------
	// public
	public float			lifeTime;
	
	// protected
	protected Component[]	m_Fx;
	
	// -----------------------------------------------------
	public void SetLifeTime(float fLifeTime)
	{
		lifeTime = fLifeTime;
	}
	
	// -----------------------------------------------------
	void Start()
	{
		// Collected once, so emitters added later are not stopped.
		m_Fx = GetComponentsInChildren(typeof(ParticleEmitter));
	}
	
	// -----------------------------------------------------
	void Update()
	{
		if(lifeTime > 0)
		{
			lifeTime -= Time.deltaTime;
					
			if(lifeTime <= 0)
			{
				// Clamped to zero so the stop runs only once.
				lifeTime = 0;
				
				foreach(ParticleEmitter fx in m_Fx)
				{
					fx.emit = false;
				}
			}
		}
	}
	
	// -----------------------------------------------------
	
}
