/*
 * Takes pointer click, down and up events for a 3D object through the EventSystem handler
 * interfaces, with outline colours and a press scale set in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Button3D : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {

    public int outlineMaterialIndex;
    public Color outlineColor1;
    public Color outlineColor2;

    public float pressScale = 0.9f;
    /// <summary>
    /// -1 marks the scale as not yet recorded; OnEnabled stores the x scale only on its first run.
    /// </summary>
    float originalScale = -1;
    
    void OnEnabled()
    {
        if (originalScale == -1)
        {
            originalScale = transform.localScale.x;
        }
    }

	void Update () {
	
	}

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
