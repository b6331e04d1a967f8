using UnityEngine;

// On the stage's main camera: the zoom out when the stage starts. The camera's pose in the scene is the end of the
// zoom; the start shows the stage closer (_StartZoom of the view). Level enables it when the loading screen is gone.
[AddComponentMenu("Scripts/Kamera/CameraStageEnter")]
public class CameraStageEnter : MonoBehaviour
{
	public float			_ZoomTime	= 2f;
	public float			_StartZoom	= 0.5f;
	public AnimationCurve	_AnimZoom	= AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	private Camera	m_COCamera;
	private float	m_fEndSize;
	private float	m_fTimer;
	private bool	m_bEndRead;
	//----------------------------
	void Awake()
	{
		m_COCamera = GetComponent<Camera>();
		enabled = false;
	}
	//----------------------------
	void Update()
	{
		m_fTimer += Time.deltaTime;
		if (m_fTimer < _ZoomTime)
		{
			SetZoom(_AnimZoom.Evaluate(m_fTimer / _ZoomTime));
		}
		else
		{
			SetZoom(1f);
			enabled = false;
			GameStatus.instance.EvCameraZoomOutEnd();
		}
	}
	//----------------------------
	public void InitBegining()
	{
		m_fTimer = 0f;
		SetZoom(0f);
	}
	//----------------------------
	public void InitEnd()
	{
		SetZoom(1f);
	}
	//----------------------------
	private void SetZoom(float fPart)
	{
		if (!m_bEndRead)
		{
			m_fEndSize = m_COCamera.orthographic ? m_COCamera.orthographicSize : m_COCamera.fieldOfView;
			m_bEndRead = true;
		}
		float fSize = Mathf.Lerp(m_fEndSize * _StartZoom, m_fEndSize, fPart);
		if (m_COCamera.orthographic)
			m_COCamera.orthographicSize = fSize;
		else
			m_COCamera.fieldOfView = fSize;
	}
}
