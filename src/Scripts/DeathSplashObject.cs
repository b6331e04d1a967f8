/*
 * Animates one splash. The child grows from zero to a random scale through SmoothDamp. After a
 * random delay the object falls under accumulated gravity, grows by _FadeoutScale per second and
 * fades out, then destroys itself.
 */
using UnityEngine;

public class DeathSplashObject : MonoBehaviour {
	public Transform _JellyChild;

	public float _SplashTimeMin = 0.1f;
	public float _SplashTimeMax = 0.2f;
	public float _ChildScaleMin = 0.2f;
	public float _ChildScaleMax = 0.5f;
	public float _FadeoutTimeMin = 1.0f;
	public float _FadeoutTimeMax = 2.0f;

	public Vector3 _Gravity;
	public float _FadeoutSpeed;
	public Vector3 _FadeoutScale;

	public string _ColorChannelName = "_Color";

	float _SplashTime;
	float _FadeoutTime;
	float _TargetScale;
	float _TempScale;
	Vector3 _Speed;

	// Use this for initialization
	void Start () {
		_TargetScale = Random.Range(_ChildScaleMin, _ChildScaleMax);
		_SplashTime = Random.Range(_SplashTimeMin, _SplashTimeMax);
		_JellyChild.localScale = new Vector3(0.0f, 0.0f, 0.0f);

		_FadeoutTime = Time.time + Random.Range(_FadeoutTimeMin, _FadeoutTimeMax);
	}
	
	// Update is called once per frame
	void Update () {
		float x = Mathf.SmoothDamp(_JellyChild.localScale.x, _TargetScale, ref _TempScale, _SplashTime);

		_JellyChild.localScale = Vector3.one * x;

		if (Time.time >  _FadeoutTime)
		{
			_Speed += _Gravity * Time.deltaTime;
			transform.Translate(_Speed * Time.deltaTime);

			transform.localScale += _FadeoutScale*Time.deltaTime;
			Material material = _JellyChild.renderer.material;
			// Alpha falls by _FadeoutSpeed per second from the material's current alpha, and the
			// colour is forced to white. With the default channel, a speed of 0.5 starting from
			// alpha 1 removes the object after about 2 seconds.
			float fAlpha = material.color.a - _FadeoutSpeed*Time.deltaTime;
			material.SetColor(_ColorChannelName, new Color(1.0f, 1.0f, 1.0f, fAlpha));
			if (fAlpha <= 0.0f) Destroy(gameObject);
		}
	}
}
