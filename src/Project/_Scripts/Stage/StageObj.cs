/*
 * Base for stage objects that respond to a left mouse click.
 */
using UnityEngine;

public class StageObj : MonoBehaviour
{
	public virtual void EvMouseLBClick()
	{

	}
}
