using UnityEngine;

// A place a tower can be dropped on (trigger collider tagged "TowerPlace"). Free when unlocked and without a tower.
// TowerPlaceManager pops the places up, locks them, and hangs tutorial texts on them.
[AddComponentMenu("Scripts/Tower/TowerPlace")]
public class TowerPlace : MonoBehaviour
{
	private bool m_bIsFree = true;		// unlocked
	private bool m_bHasTower = false;
	private GameObject m_GOText;

	public bool IsFree
	{
		get { return m_bIsFree && !m_bHasTower; }
		set { m_bIsFree = value; }
	}

	//----------------------------
	public virtual void OnDropTower()
	{
		m_bHasTower = true;
	}
	//----------------------------
	public void OnSellTower()
	{
		m_bHasTower = false;
	}
	//----------------------------
	public void RemoveText()
	{
		if (m_GOText)
		{
			Destroy(m_GOText);
			m_GOText = null;
		}
	}
	//----------------------------
	public void SetBlend(ref Color coColor)
	{
		if (renderer)
		{
			renderer.material.SetColor("_Color", coColor);
		}
	}
	//----------------------------
	public void AddText(GameObject goText, Vector3 vOffset)
	{
		RemoveText();
		m_GOText = Instantiate(goText, transform.position + vOffset, goText.transform.rotation) as GameObject;
		m_GOText.transform.parent = transform;
	}
	//----------------------------
	public void SetTextBlend(ref Color coColor)
	{
		if (m_GOText && m_GOText.renderer)
		{
			m_GOText.renderer.material.SetColor("_Color", coColor);
		}
	}
	//----------------------------
	// back to the start of the stage: no tower, unlocked, no text
	public void ResetPlace()
	{
		m_bIsFree = true;
		m_bHasTower = false;
		RemoveText();
	}
}
