/*
 * Shows a health bar by moving a quad's UVs over a texture split vertically into _NumFrames equal
 * strips. It picks one strip from a health fraction and re-uploads the UVs only when the strip
 * changes.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class MonsterHealthbar : MonoBehaviour
{
	public int _NumFrames = 16;

	private MeshFilter m_COMeshFilter;

	private float m_fDeltaY;

	private Vector2[] m_UV = new Vector2[4];

	private int m_nLastFrame = -1;

	private void Awake()
	{
		this.m_fDeltaY = 1f / this._NumFrames;
		this.m_COMeshFilter = base.GetComponent<MeshFilter>();
		this.m_UV[0].x = 0f;
		this.m_UV[0].y = 0f;
		this.m_UV[1].x = 1f;
		this.m_UV[1].y = 0f;
		this.m_UV[2].x = 1f;
		this.m_UV[2].y = this.m_fDeltaY;
		this.m_UV[3].x = 0f;
		this.m_UV[3].y = this.m_fDeltaY;
		this.m_COMeshFilter.mesh.uv = this.m_UV;
	}

	/// <summary>
	/// The frame is (int)((_NumFrames-1)*fPercent): with 16 frames, 0.5 gives 7, so v spans 7/16 to
	/// 8/16, and 1.0 gives the top strip, 15.
	/// </summary>
	public void SetHealthUV(float fPercent)
	{
		int nFrame = (int)((this._NumFrames - 1) * fPercent);
		if (this.m_nLastFrame != nFrame)
		{
			this.m_nLastFrame = nFrame;
			this.m_UV[0].y = nFrame * this.m_fDeltaY;
			this.m_UV[1].y = nFrame * this.m_fDeltaY;
			this.m_UV[2].y = (nFrame + 1) * this.m_fDeltaY;
			this.m_UV[3].y = (nFrame + 1) * this.m_fDeltaY;
			this.m_COMeshFilter.mesh.uv = this.m_UV;
		}
	}

	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.m_COMeshFilter.mesh);
	}
}
