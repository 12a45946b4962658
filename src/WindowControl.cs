/*
 * Wires the window buttons under this object. The first child Button quits the application, and
 * the second toggles fullscreen and swaps its label glyph. GetComponentsInChildren returns buttons
 * in hierarchy order, so the order of the children decides which button does what. At least two
 * buttons must be present.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WindowControl : MonoBehaviour
{
    private Button[] controls;
    // Start is called before the first frame update
    void Start()
    {
        controls = GetComponentsInChildren<Button>();
        controls[0].onClick.AddListener(() => DoAction("closeWindow"));
        controls[1].onClick.AddListener(() => DoAction("toggleWindow"));
    }
    void DoAction(string action)
    {
        switch (action)
        {
            case "closeWindow":
                // Application.Quit is ignored in the editor.
                Application.Quit();
                break;
            case "toggleWindow":
                // The glyph is chosen from the state before the toggle, so it shows the mode being
                // entered.
                if (Screen.fullScreen)
                {
                    controls[1].gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "\uF2D2";

                }
                else
                {
                    controls[1].gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "\uF2D0";
                }
                Screen.fullScreen = !Screen.fullScreen;
               
               
                break;
        }
    }
}
