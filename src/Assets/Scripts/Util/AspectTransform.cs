/*
 * Applies transform presets chosen by screen shape. Each Aspect_* Data holds a local position,
 * scale and rotation, and each is applied only when its flag is set. Start picks a preset from the
 * screen's own height-to-width ratio. Update then follows the static ratio that CamAspectTransform
 * computes, switching only when it differs from current_aspect. Subscribers to EvAspectChanged are
 * told of every switch.
 */
using UnityEngine;
using System;

public class AspectTransform : MonoBehaviour 
{
    [Serializable]
    public class Data
    {
        public Vector3 origPosition;
        public Vector3 origScale = Vector3.one;
        public Vector3 origRotation;
        public bool changeScale;
        public bool changePosition;
        public bool changeRotation;
    }

    public delegate void delegateEvAspectChanged(float fAspect);

    /// <summary>
    /// This starts at 0, so Start switches unless the screen ratio rounds to 0.
    /// </summary>
    protected float current_aspect;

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

    public delegateEvAspectChanged EvAspectChanged;

    void Start()
    {
        // Example: 1920 wide by 1080 high gives 0.5625. Math.Round to two places turns that into
        // 0.56, which selects Aspect_0_56.
        float temp = (float)Screen.height / (float)Screen.width;
        float temp1 = (float)Math.Round(temp, 2);

        if (current_aspect != temp1)
        {
            SwitchTo(temp1);
        }
    }

    void Update()
    {
        if (current_aspect != CamAspectTransform._Aspect)
        {
            SwitchTo(CamAspectTransform._Aspect);
        }
    }

    /// <summary>
    /// Overridable for each preset. Rotation is stored as Euler angles and converted back to a
    /// local quaternion here.
    /// </summary>
    protected virtual void SwitchTo(Data cData)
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
            transform.localRotation = Quaternion.Euler(cData.origRotation);
        }        
    }

    /// <summary>
    /// Exact float comparison matches the literals because the ratio is rounded to two decimals
    /// first. A ratio with no preset leaves the transform as is, but it still becomes
    /// current_aspect and is reported to EvAspectChanged.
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
        if (EvAspectChanged != null)
            EvAspectChanged(current_aspect);
    }

    /// <summary>
    /// Copies the current local transform into a preset, the reverse of SwitchTo(Data), with
    /// rotation stored as Euler angles.
    /// </summary>
    protected void SaveData(Data cData)
    {
        cData.origPosition = transform.localPosition;
        cData.origScale = transform.localScale;
        cData.origRotation = transform.localRotation.eulerAngles;
    }

    [ContextMenu ("Save Aspect Data")]
    public void SaveAspectData()
    {
    }

    [ContextMenu ("Set Aspect Data")]
    public void SetAspectData()
    {
    }

    /// <summary>
    /// Reads the stored position of the active preset without applying it. Before any switch, or
    /// for an unmatched ratio, it returns Vector3.zero.
    /// </summary>
    public Vector3 getLocalPos()
    {
        if (current_aspect == 0.56f)
        {
            return Aspect_0_56.origPosition;
        }
        else if (current_aspect == 0.62f)
        {
            return Aspect_0_62.origPosition;
        }
        else if (current_aspect == 0.67f)
        {
            return Aspect_0_67.origPosition;
        }
        else if (current_aspect == 0.75f)
        {
            return Aspect_0_75.origPosition;
        }
        else if (current_aspect == 1.33f)
        {
            return Aspect_1_33.origPosition;
        }
        else if (current_aspect == 1.5f)
        {
            return Aspect_1_50.origPosition;
        }
        else if (current_aspect == 1.6f)
        {
            return Aspect_1_60.origPosition;
        }
        else if (current_aspect == 1.67f)
        {
            return Aspect_1_67.origPosition;
        }
        else if (current_aspect == 1.71f)
        {
            return Aspect_1_71.origPosition;
        }
        else if (current_aspect == 1.78f)
        {
            return Aspect_1_78.origPosition;
        }
        return Vector3.zero;
    }
}
