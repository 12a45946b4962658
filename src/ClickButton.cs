/*
 * Fires the attached Button's click handlers once, when the object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClickButton : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.Invoke();
    }

    void Update()
    {
    }
}
