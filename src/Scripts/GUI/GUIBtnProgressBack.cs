/*
 * Back button: releasing Escape or clicking _Collider, both only while the loading screen is
 * hidden, stores a scene name and fades the loading screen in. EvPressed picks "Planeta" when the
 * saved "ProgressMainMenu" value is 0 or absent, and "MainMenu3D" otherwise.
 */
using UnityEngine;

public class GUIBtnProgressBack : MonoBehaviour
{
    public Collider _Collider;

    void Update()
    {
        // Escape is tested first, so in a frame with both inputs the click branch is skipped.
        if(Input.GetKeyUp(KeyCode.Escape) && GUILoadingScreen2.instance.ScreenState == GUILoadingScreen2.EScreenState.HIDE)
        {
            EvPressed();
        }
        else if(Input.GetMouseButtonDown(0))
        {
            if(GUILoadingScreen2.instance.ScreenState != GUILoadingScreen2.EScreenState.HIDE)
                return;

            Ray coRay = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit coHit;

            if(_Collider.Raycast(coRay, out coHit, Mathf.Infinity) == true)
            {
                EvPressed();
            }
        }
    }

    void EvPressed()
    {
        if(SecurePrefs.GetInt("ProgressMainMenu", 0) == 0)
        {
            SecurePrefs.SetString("LoadingStageName", "Planeta");
        }
        else
        {
            SecurePrefs.SetString("LoadingStageName", "MainMenu3D");
        }

        GUILoadingScreen2.instance.ActivateFadeIn();
    }
}
