/*
 * Hides this panel at start when the Active pref is 0 or missing. Its button handlers open the
 * account upgrade page and a social media page in the browser.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class HomeActivePanel : MonoBehaviour
{
    public GameObject UGPanel;
    // Start is called before the first frame update
    void Start()
    {
        if(PlayerPrefs.GetInt("Active") == 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void UpgradeAccount()
    {
        Application.OpenURL("https://licensing.example/account.php");
    }
    public void Facebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudioPage");
    }


}
