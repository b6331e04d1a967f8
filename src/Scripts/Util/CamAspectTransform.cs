/*
 * Computes the screen's height-to-width ratio, rounded to two decimals, in Awake and in every
 * Update. It publishes the result in the static _Aspect, which AspectTransform instances follow.
 * When the ratio changes, it applies the matching Aspect_* preset to this object's transform and,
 * if flagged, to _Camera's orthographic size. A ratio with no preset changes nothing but still
 * becomes current.
 */
using UnityEngine;
using System;

public class CamAspectTransform : MonoBehaviour
{
    [Serializable]
    public class Data
    {
        public Vector3 origPosition;
        public Vector3 origScale = Vector3.one;
        public Vector3 origRotation;
        public float ortoSize;
        public bool changeScale;
        public bool changePosition;
        public bool changeRotation;
        public bool changeOrtoSize;
    }

    public Camera _Camera;

    private float current_aspect;

    public Data Aspect_0_56;
    public Data Aspect_0_62;
    public Data Aspect_0_67;
    public Data Aspect_0_75;
    public Data Aspect_1_33;
    public Data Aspect_1_50;
    public Data Aspect_1_60;
    public Data Aspect_1_67;
    public Data Aspect_1_71;
    public Data Aspect_1_78;

    /// <summary>
    /// Shared by all instances and rewritten by each one every frame. It stays 0 until an
    /// instance's Awake runs.
    /// </summary>
    public static float _Aspect = 0;



    void Awake()
    {
        // Setting this in Awake lets other components read a real value in their Start, since
        // Unity runs Awake before Start.
        _Aspect = (float)Screen.height / (float)Screen.width;
        _Aspect = (float)Math.Round(_Aspect, 2);
    }

    void Start()
    {
    }

    void Update()
    {
        _Aspect = (float)Screen.height / (float)Screen.width;
        _Aspect = (float)Math.Round(_Aspect, 2);

        if (current_aspect != _Aspect)
        {
            SwitchTo(_Aspect);
        }
    }

    private void SwitchTo(Data cData)
    {
        if (cData.changePosition == true)
        {
            transform.localPosition = cData.origPosition;
        }

        if (cData.changeScale == true)
        {
            transform.localScale = cData.origScale;
        }

        if (cData.changeRotation == true)
        {
            // Unlike position and scale, rotation is applied as world Euler angles.
            transform.eulerAngles = cData.origRotation;
        }

        if (cData.changeOrtoSize)
        {
            // _Camera must be assigned whenever a preset sets changeOrtoSize.
            _Camera.orthographicSize = cData.ortoSize;
        }
    }

    /// <summary>
    /// Uses the same exact-match list as AspectTransform but raises no event.
    /// </summary>
    private void SwitchTo(float pickedAspect)
    {
        if (pickedAspect == 0.56f)
        {
            SwitchTo(Aspect_0_56);
        }
        else if (pickedAspect == 0.62f)
        {
            SwitchTo(Aspect_0_62);
        }
        else if (pickedAspect == 0.67f)
        {
            SwitchTo(Aspect_0_67);
        }
        else if (pickedAspect == 0.75f)
        {
            SwitchTo(Aspect_0_75);
        }
        else if (pickedAspect == 1.33f)
        {
            SwitchTo(Aspect_1_33);
        }
        else if (pickedAspect == 1.5f)
        {
            SwitchTo(Aspect_1_50);
        }
        else if (pickedAspect == 1.6f)
        {
            SwitchTo(Aspect_1_60);
        }
        else if (pickedAspect == 1.67f)
        {
            SwitchTo(Aspect_1_67);
        }
        else if (pickedAspect == 1.71f)
        {
            SwitchTo(Aspect_1_71);
        }
        else if (pickedAspect == 1.78f)
        {
            SwitchTo(Aspect_1_78);
        }

        current_aspect = pickedAspect;
    }

    private void SaveData(Data cData)
    {
        cData.origPosition = transform.localPosition;
        cData.origScale = transform.localScale;
        cData.origRotation = transform.localRotation.eulerAngles;

        // Without a camera, ortoSize keeps its previous value in the preset.
        if(_Camera != null)
        {
            cData.ortoSize = _Camera.orthographicSize;
        }
    }

    [ContextMenu("Save Aspect Data")]
    public void SaveAspectData()
    {
    }

    [ContextMenu("Set Aspect Data")]
    public void SetAspectData()
    {
    }
}
