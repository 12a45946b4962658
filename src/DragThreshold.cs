/*
 * Multiplies the event system's drag threshold by this canvas's scale factor once at start, so a
 * drag must travel proportionally more pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragThreshold : MonoBehaviour
{
    Canvas myCanvas;
    int defaultDrag;

    void Start()
    {
        defaultDrag = EventSystem.current.pixelDragThreshold;
        

        myCanvas = gameObject.GetComponent<Canvas>();
        // The cast truncates: a default of 5 at scale 1.5 gives 7.
        EventSystem.current.pixelDragThreshold = (int)(defaultDrag * myCanvas.scaleFactor);

    }
}
