using UnityEngine;

public class DeathSplashManager : MonoBehaviour {
	public GameObject[] _Splashes;
	public Vector3 _SpawnSize;
	public float _Delay = 0.05f;

	//dodalem dzwiek. Ale na razie dam opcje zeby mozna bylo go w ogole nie uzywac ;)
	public bool 			_PlaySample;
	public SoundManager.ESoundID _SoundManagerSample;

	// Use this for initialization
	void Start () {
		// The spawn point is forced here, overriding wherever the object was placed.
		transform.position = new Vector3(0.0f, 1.0f, 1.1f);
		// Invoke finds the method by name, so renaming SpawnSplashes silently stops spawning; the
		// sample plays at once.
		Invoke("SpawnSplashes", _Delay);
		if (_PlaySample)
		{
			SoundManager.instance.PlaySound(_SoundManagerSample);
		}
	}
	
	// Update is called once per frame
	void Update () {	
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position, _SpawnSize);
	}

	void SpawnSplashes()
	{
		for (int i=0; i<_Splashes.Length; i++)
		{
			float x = transform.position.x + Random.Range(-1.0f*_SpawnSize.x/2, _SpawnSize.x/2);
			float y = transform.position.y + Random.Range(-1.0f*_SpawnSize.y/2, _SpawnSize.y/2);
			float z = transform.position.z + Random.Range(-1.0f*_SpawnSize.z/2, _SpawnSize.z/2);

			// Each splash sits 0.01 higher than the previous one, e.g. index 4 is raised 0.04.
			Instantiate(_Splashes[i], new Vector3(x,y+i*0.01f,z), transform.rotation);
		}
	}
}
