/*
 * Shows or hides a titled message panel by toggling its own GameObject, writing both text meshes
 * before it appears and tracking visibility in IsShowing.
 */
using UnityEngine;

public class GenericPopup : MonoBehaviour
{
    [SerializeField] private TextMesh m_title_text_mesh;
    [SerializeField] private TextMesh m_description_text_mesh;

    public bool IsShowing { get; private set; }

    public void show_popup(string title, string description)
    {
        m_title_text_mesh.text = title;
        m_description_text_mesh.text = description;

        gameObject.SetActive(true);
        IsShowing = true;
    }

    public void dismiss()
    {
        gameObject.SetActive(false);
        IsShowing = false;
    }
}
