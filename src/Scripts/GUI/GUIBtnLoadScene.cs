/*
 * Starts loading a stage when a left-button press raycasts _Collider. The stage name is stored
 * under "LoadingStageName" in SecurePrefs, and then the loading screen fades in. Presses are
 * ignored unless that screen is in its HIDE state.
 */
using UnityEngine;

public class GUIBtnLoadScene : MonoBehaviour
{
    public string _StageName;
    public Collider _Collider;

    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            if(GUILoadingScreen2.instance.ScreenState != GUILoadingScreen2.EScreenState.HIDE)
                return;

            Ray coRay = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit coHit;

            if(_Collider.Raycast(coRay, out coHit, Mathf.Infinity) == true)
            {
                SecurePrefs.SetString("LoadingStageName", _StageName);
                GUILoadingScreen2.instance.ActivateFadeIn();
            }
        }
    }
}
