using UnityEngine;

public class GenTest : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Left arrow plays GuiGenTalk and right arrow plays GuiGenWow. The object needs an
		// Animation with both clips.
		if(Input.GetKeyDown(KeyCode.LeftArrow))
        {
            animation.Play("GuiGenTalk");
        }
		else if(Input.GetKeyDown(KeyCode.RightArrow))
        {
			animation.Play("GuiGenWow");
        }
	}
}
