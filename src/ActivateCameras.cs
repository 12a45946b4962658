/*
 * Leaves full-screen mode and, when more than one display is connected, activates the second
 * display for output.
 */
using UnityEngine;

public class ActivateCameras : MonoBehaviour
{
   public  void AddScreen()
    {

        Screen.fullScreen = false;
        Debug.Log("displays connected: " + Display.displays.Length);
        if (Display.displays.Length > 1)
        {
            Display.displays[1].Activate();
        }
    }
}
