/*
 * Moves the object once, in Awake, so that an edge of its renderer bounds lines up with a screen
 * edge of GUICamera plus _Offset in pixels, then disables itself. Vertical picks the top or bottom
 * branch and Horizontal picks right or left. Cokolwiek matches neither horizontal branch, so x
 * stays unchanged. The placement is not redone when the screen size changes.
 */
using UnityEngine;

public enum eLepyVertical
{
	Gora,
	Dol
}

public enum eLepyHorizontal
{
	Prawo,
	Lewo,
	Cokolwiek
}

public class IconGlue : MonoBehaviour {
			
	public eLepyVertical Vertical;
	public eLepyHorizontal Horizontal;
	public Vector2 _Offset;
	
	// Use this for initialization
	void Awake () {
		UpdateLepy();
		this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Each branch projects a bounds corner to screen space, builds a point on the chosen screen
	/// edge at that depth, and converts it back to world space. It then shifts the position by the
	/// world-space gap on one axis. GUICamera must be assigned before Awake runs.
	/// </summary>
	private void UpdateLepy()
	{
		if(Vertical == eLepyVertical.Gora)
		{
			Vector3	pos = GUICamera.WorldToScreenPoint(this.renderer.bounds.max);
			Vector3	lastPix = GUICamera.ScreenToWorldPoint (new Vector3 (pos.y, (Screen.height) + _Offset.y, pos.z));
			Vector3 po = this.transform.position;
			po.y+= lastPix.y - this.renderer.bounds.max.y;
			this.transform.position = po;
		}
		if(Vertical == eLepyVertical.Dol)
		{
			Vector3	pos = GUICamera.WorldToScreenPoint(this.renderer.bounds.min);
			Vector3	lastPix = GUICamera.ScreenToWorldPoint (new Vector3 (pos.y, 0 + _Offset.y, pos.z));
			Vector3 po = this.transform.position;
			po.y+= lastPix.y - this.renderer.bounds.min.y;
			this.transform.position = po;
		}
		if(Horizontal == eLepyHorizontal.Prawo)
		{
			Vector3	pos = GUICamera.WorldToScreenPoint(this.renderer.bounds.max);
			Vector3	lastPix = GUICamera.ScreenToWorldPoint (new Vector3 ((Screen.width) + _Offset.x, pos.y, pos.z));
			Vector3 po = this.transform.position;
			po.x+= lastPix.x - this.renderer.bounds.max.x;
			this.transform.position = po;
		}
		if(Horizontal == eLepyHorizontal.Lewo)
		{
			Vector3	pos = GUICamera.WorldToScreenPoint(this.renderer.bounds.min);
			Vector3	lastPix = GUICamera.ScreenToWorldPoint (new Vector3 (0 + _Offset.x, pos.y, pos.z));
			Vector3 po = this.transform.position;
			po.x+= lastPix.x - this.renderer.bounds.min.x;
			this.transform.position = po;
		}
	}
	
	public Camera GUICamera;
}
