/*
 * Fades a mesh in once: Awake hides the renderer and disables the component. Activate shows the
 * renderer at alpha 0, and Update then raises alpha linearly over _TimeFadeIn through the
 * material's _Color. When the time is up, alpha is left at 1 and the component destroys itself.
 */
using UnityEngine;
[RequireComponent(typeof(MeshRenderer))]
public class FadeIn : MonoBehaviour {

    public float _TimeFadeIn = 1;
    private Color m_Color = new Color(1, 1, 1, 0);
    private float m_fTimer = 0f;
    private MeshRenderer m_COMeshReneder;
    private Material m_COMaterial;
    
    private void Awake()
    {
        m_COMeshReneder = GetComponent<MeshRenderer>();
        // Renderer.material returns this renderer's own material instance, so the fade does not
        // change other objects sharing the material.
        m_COMaterial = m_COMeshReneder.material;
        m_COMeshReneder.enabled = false;
        this.enabled = false;
    }
	
	// Update is called once per frame
	void Update () {
        UpdateFadeIn();
	}

    private void UpdateFadeIn()
    {
        m_fTimer += Time.deltaTime;
        if (m_fTimer <= _TimeFadeIn)
        {
            // Example: 0.25 s into a 1 s fade gives alpha 0.25.
            m_Color.a = m_fTimer / _TimeFadeIn;
        }
        else
        {
            m_Color.a = 1;
            m_fTimer = 0;
            // Removing the component means the fade runs only once; Activate cannot be called
            // again afterwards.
            Destroy(this);
        }
        m_COMaterial.SetColor("_Color", m_Color);
    }

    public void Activate()
    {
        m_COMeshReneder.enabled = true;
        this.enabled = true;
        m_Color.a = 0;
        m_COMaterial.SetColor("_Color", m_Color);
    }
}
