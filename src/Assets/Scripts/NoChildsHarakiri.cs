/*
 * Each frame, destroys inactive children, and destroys itself once no children remain. Destroy is
 * deferred, so the child count holds during the loop.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Inne/NoChildsHarakiri")]
public class NoChildsHarakiri : MonoBehaviour
{
	private GameObject goChild;

	private void Update()
	{
		if (base.transform.GetChildCount() == 0)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			for (int i = 0; i < base.transform.GetChildCount(); i++)
			{
				this.goChild = base.transform.GetChild(i).gameObject;
				if (!this.goChild.active)
				{
					UnityEngine.Object.Destroy(this.goChild);
				}
			}
		}
	}
}
