/*
 * AnimationStart plays the destruction clip and the meteor sound. EventPoint1 stops that sound,
 * plays the ground-hit sound and switches the listed emitters and meshes on or off.
 */
using UnityEngine;


public class DestructionOfTheHut : MonoBehaviour {

	public		Animation	_Animation;
	public		AudioSource	MeteorSound;
	public		ParticleEmitter[]	EmittersToEnable;
	public		ParticleEmitter[]	EmittersToDisable;
	public		MeshRenderer[]		MeshesToEnable;
	public		MeshRenderer[]		MeshesToDisable;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void EventPoint1()
	{
		MeteorSound.Stop();
		SoundManager.instance.PlaySound( SoundManager.ESoundID.METEOR_HIT_GROUND );
		
		for(int i = 0; i < EmittersToEnable.Length; ++i)
		{
			EmittersToEnable[i].emit = true;
		}
		
		for(int i = 0; i < EmittersToDisable.Length; ++i)
		{
			EmittersToDisable[i].emit = false;
		}
		
		for(int i = 0; i < MeshesToEnable.Length; ++i)
		{
			MeshesToEnable[i].enabled = true;
		}
		
		for(int i = 0; i < MeshesToDisable.Length; ++i)
		{
			MeshesToDisable[i].enabled = false;
		}
	}
	
	
	void AnimationStart()
	{
		_Animation.Play("DestructionOfTheHut");
		MeteorSound.Play();
		
		// Emitters listed for disabling are turned on here so that EventPoint1 can switch them off
		// later.
		for(int i = 0; i < EmittersToDisable.Length; ++i)
		{
			EmittersToDisable[i].emit = true;
		}
	}
}
