using UnityEngine;


/* FrameRateManager Behaviour
	Component to display the game instance's frame rate on a TextMesh.
	*/
[ AddComponentMenu( "Scripts/Tools/FrameRateManager" ) ]
public class FrameRateManager : MonoBehaviour { // begin public class FrameRateManager : MonoBehaviour
	private float			lastInterval = 0f;
	private float			frames = 0; // frames over the every updateInterval seconds
	private float			fps; // actual fps the game Instance is playing back at
	private TextMesh	labelText; // text to display the actual fps
	private double		oldTime;
	private double		deltaTime;
	private double		curTime;
	
	// How often the fps will be updated.
	private double		updateInterval = 0.5;
	
	private void Start() { // begin private void Start()
		// Seeds deltaTime at 1/30 s (about 0.0333) before any frame is measured.
		deltaTime = (1.0)/(30.0);
		labelText = this.GetComponent( typeof( TextMesh ) ) as TextMesh; // grab the textmesh attached to this object
		// The component disables itself at start, so per-frame callbacks stay off until something
		// re-enables it.
		base.enabled = false;
	} // end private void Start()
} // end public class FrameRateManager : MonoBehaviour
