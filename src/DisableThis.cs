/*
 * Deactivates its object at start on every platform except the Windows and macOS standalone
 * players.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisableThis : MonoBehaviour
{
    void Start()
    {
        if(Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer)
        {
            gameObject.SetActive(false);
        }
     }

}
