/*
 * A click handler that turns the stage selector one step forward or back, as chosen by
 * _SelectNextStage.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/BackToMainMenu")]
public class GUISelectNextPrevStage : MonoBehaviour
{
    public bool _SelectNextStage = true;

    private void Awake()
    {
    }

    private void EvClick()
    {
        if (_SelectNextStage)
        {
            StageSelector.instance.RotateToNextStage();
        }
        else
        {
            StageSelector.instance.RotateToPrevStage();
        }
    }
}
