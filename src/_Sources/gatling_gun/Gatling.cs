/*
 * Fires a tracer from Source toward Target at most every 0.1 s, reusing a ring of 100
 * Gatling_Bullet slots and updating only active ones each frame.
 */
using UnityEngine;

public class Gatling : MonoBehaviour
{		
	public GameObject Source;
	public GameObject Target;
	public ParticleEmitter particle;
	private Gatling_Bullet[] bullets;
	private int prev_bullet;
	private float prev_shoot_time; 
	
	private void Awake()
	{
		// Init Bullets
		bullets = new Gatling_Bullet[100];
		for(int i=0; i!=100; i++)
		{
			bullets[i] = new Gatling_Bullet();
		}
		prev_bullet = 0;
	}

	private void Start()
	{
		prev_shoot_time = Time.time; 
	}

	private void Shoot(Vector3 source, Vector3 target)
	{
		bullets[prev_bullet].Shoot(source, target, particle);
		// With at most 10 shots per second and a 2 s bullet lifetime, about 20 slots are live at
		// once, so the ring wraps onto expired bullets.
		prev_bullet = (prev_bullet + 1) % 100;
	}
	
	private void Update() 
	{
		if(Time.time > prev_shoot_time + 0.1f)
		{
			prev_shoot_time = Time.time;
			Shoot(Source.transform.position, Target.transform.position);
		}
		for(int i=0; i!=100; i++)
		{
			if(bullets[i].active)
				bullets[i].Update();			
		}
	}
}
