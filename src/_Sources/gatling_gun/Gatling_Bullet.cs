/*
 * One tracer that starts moving along +z, homes in on its target during its last second, and each
 * frame emits a particle with random velocity inside a 0.2 sphere, size 0 to 0.5 and 0.4 energy
 * until it hits or its 2 s lifetime ends.
 */
using UnityEngine;

public class Gatling_Bullet
{
	public bool			active;
	private Vector3 	dir;
	private Vector3 	pos;
	private Vector3 	target_pos;
	private ParticleEmitter particle;
	private float 		ttl;
	
	public Gatling_Bullet()
	{
		active = false;
	}
	
	// Shooting
	public void Shoot(Vector3 source, Vector3 target, ParticleEmitter parti)
	{
		particle = parti;
		dir = new Vector3(0, 0, 1);
		pos = source;
		target_pos = target;
		active = true;
		ttl = 2.0f;
	}
	
	// Update
	public void Update()
	{
		// Speed is the length of dir times 1.5 units per second.
		pos += dir * Time.deltaTime * 1.5f;
		
		// In the last second RotateTowards turns dir toward this offset by up to 0.14 rad per
		// frame and also moves its length toward the remaining distance by up to 1, so speed
		// changes too.
		Vector3 rv = target_pos - pos;
		
		ttl -= Time.deltaTime;
		
		// Hit / Out of time
		if(rv.sqrMagnitude < 0.2f || ttl <= 0.0f)
		{
			// A hit is a squared distance under 0.2, about 0.45 units; nothing is emitted on the
			// frame the bullet deactivates.
			active = false;
			return;
		}
		
		// Re-Direct :D
		if(ttl < 1.0f)
			dir = Vector3.RotateTowards(dir, rv, 0.14f, 1.0f);
		
		// Particles
		particle.Emit(pos, Random.onUnitSphere * 0.2f, Random.value / 2.0f, 0.4f, new Color(1.0f, 1.0f, 1.0f, 1.0f));
	}
}
