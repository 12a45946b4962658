/*
 * Handles account activation and the premium check against a licensing web service, and keeps the
 * result in player prefs. The int pref Active holds the level: missing or 0 shows the email and
 * key form, 1 is a free account and 2 is premium, and HomeMenu reads it to set limits. Start also
 * manages the string pref multiScreen, a timestamp stored as Unix seconds times 25, and shows
 * either an out-of-date notice or the time left before the check lapses. DoUpload registers the
 * email, key and device ID, and ButtonUG asks the server whether the key has been upgraded, then
 * stores the new level and timestamp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System;

public class HWID : MonoBehaviour
{
    public GameObject secondScreenIntro;
    public GameObject UpgradePanel;
    public GameObject news;
    public TMP_InputField email;
    public TMP_InputField key;
    public TextMeshProUGUI message;
    public Button thisButton;
    /// <summary>
    /// Unity's per-device identifier, sent as the hwid field and compared with the second part of
    /// the upgrade reply.
    /// </summary>
    string myID;
    public GameObject homeInfo;
    // Start is called before the first frame update
    void Start()
    {

        Debug.Log("displays connected: " + Display.displays.Length);
       myID = SystemInfo.deviceUniqueIdentifier;
        //check time of sub
        DateTimeOffset now = new DateTimeOffset(DateTime.Now);
        // The current Unix time in seconds, used for the expiry comparison and the countdown
        // below.
        long unixSeconds = now.ToUnixTimeSeconds();
        Debug.Log("prefs is " + PlayerPrefs.GetInt("multiScreen"));

        if (PlayerPrefs.HasKey("multiScreen"))
        {
   
            // The stored value is divided by 25 to get back seconds. It counts as out of date once
            // it is more than seven days (604800 seconds) old; for example, a value saved eight
            // days ago is below now minus 604800.
            if(float.Parse(PlayerPrefs.GetString("multiScreen")) / 25f < unixSeconds - 604800)
            {
                news.GetComponentInChildren<TextMeshProUGUI>().text = "your account is out of date";
            }
            else
            {
                //sbscriotn in seconds - current time - seven days
                TimeSpan t = TimeSpan.FromSeconds(((float.Parse(PlayerPrefs.GetString("multiScreen")) / 25f)) - (unixSeconds - 604800));
                // The time left is the saved time minus (now minus seven days); for example, a
                // value saved two days ago shows "5 days 00h 00m".
                string answer = string.Format("{0:D1} days {1:D2}h {2:D2}m",
                 t.Days,
                 t.Hours,
                t.Minutes);
                news.GetComponentInChildren<TextMeshProUGUI>().text = "Please hit the Check Upgrade in the next\n" + answer;
            }
        } else
        {
            
                // On the first launch the current time is stamped, so the seven-day window starts
                // now.
                float _sdays = unixSeconds * 25;
                PlayerPrefs.SetString("multiScreen", _sdays.ToString());
           
        }

        // A saved level is copied to HomeMenu.accountType, and the home info panel is shown.
        if(PlayerPrefs.HasKey("Active"))
        {
            FindObjectOfType<HomeMenu>().accountType = PlayerPrefs.GetInt("Active");
            homeInfo.SetActive(true);
        }
        Debug.Log("active is " + PlayerPrefs.GetInt("Active"));
        // Any activated level hides the activation form and shows the news panel.
        if (PlayerPrefs.GetInt("Active") > 0)
        {
            message.text = " ";
            email.gameObject.SetActive(false);
            key.gameObject.SetActive(false);
            thisButton.gameObject.SetActive(false);
            news.SetActive(true);

        }
        // Premium hides the upgrade panel and shows the second-screen intro, but only on the
        // desktop players.
        if(PlayerPrefs.GetInt("Active") > 1)
        {
            if ((Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer))
            {
                secondScreenIntro.SetActive(true);
            }
            UpgradePanel.SetActive(false);
        }

    }

    /// <summary>
    /// Only logs. HomeMenu.Start calls it when Active is above 0.
    /// </summary>
    public void GetNews()
    {
        Debug.Log("getting news");

    }
    /// <summary>
    /// The desktop registration coroutine posts the email, key, reason addUser and device ID. The
    /// reply counts as accepted when its first comma-separated field equals the key that was
    /// entered.
    /// </summary>
    public IEnumerator Upload()
    {
        WWWForm form = new WWWForm();
        form.AddField("email",email.text);
        form.AddField("key", key.text);
        form.AddField("reason", "addUser");
        form.AddField("hwid", myID);

        using (UnityWebRequest uwr = UnityWebRequest.Post("https://licensing.example/Validate.php", form))
        {
            yield return uwr.SendWebRequest();

            // Only network errors count as failure here; an HTTP error reply falls through to the
            // key comparison below.
            if (uwr.isNetworkError)
            {

                message.text = "An error has occured. Please check your connection.";
                
                Debug.Log("Error While Sending: " + uwr.error);
            }
            else
            {
                
                if (uwr.downloadHandler.text.Split(',')[0] == key.text)
                {
                    Debug.Log("Returned strng is valid");
                    // Success sets level 1 and saves the email and key, which Upgrade sends later,
                    // then reloads scene 0 so the Start methods run again with the new level.
                    PlayerPrefs.SetInt("Active", 1);
                    PlayerPrefs.SetString("Email", email.text);
                    PlayerPrefs.SetString("Key", key.text);
                    email.gameObject.SetActive(false);
                    key.gameObject.SetActive(false);
                    thisButton.gameObject.SetActive(false);
                    SceneManager.LoadScene(0);

                }
                else
                {
                    Debug.Log("Received: " + uwr.downloadHandler.text);
                    message.text = "Please activate your account at www.singalong.example : Received: " + uwr.downloadHandler.text;
                }
            }
        }
    }
    /// <summary>
    /// Registration used on every platform other than the desktop players. It matches Upload except
    /// for the host name and for adding the error text to the network error message.
    /// </summary>
    public IEnumerator UploadAndroid()
    {
        WWWForm form = new WWWForm();
        form.AddField("email", email.text);
        form.AddField("key", key.text);
        form.AddField("reason", "addUser");
        form.AddField("hwid", myID);

        using (UnityWebRequest uwr = UnityWebRequest.Post("https://www.licensing.example/Validate.php", form))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError)
            {

                message.text = "An error has occured. Please check your connection." + uwr.error;

                Debug.Log("Error While Sending: " + uwr.error);
            }
            else
            {

                if (uwr.downloadHandler.text.Split(',')[0] == key.text)
                {
                    Debug.Log("Returned strng is valid");
                    PlayerPrefs.SetInt("Active", 1);
                    PlayerPrefs.SetString("Email", email.text);
                    PlayerPrefs.SetString("Key", key.text);
                    email.gameObject.SetActive(false);
                    key.gameObject.SetActive(false);
                    thisButton.gameObject.SetActive(false);
                    SceneManager.LoadScene(0);

                }
                else
                {
                    Debug.Log("Received: " + uwr.downloadHandler.text);
                    message.text = "Pleas activate your account at www.singalong.example : Received: " + uwr.downloadHandler.text;
                }
            }
        }
    }

    //button upgrade
    public void ButtonUG()
    {
        StartCoroutine(Upgrade());
    }
    /// <summary>
    /// Posts the saved email and key with reason checkUpgrade and the device ID, and splits the
    /// reply on '|'. For example, a reply made of the saved key, '|' and this device ID grants
    /// premium (level 2), and any other reply sets level 1.
    /// </summary>
    public IEnumerator Upgrade()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", PlayerPrefs.GetString("Email"));
        form.AddField("key", PlayerPrefs.GetString("Key"));
        form.AddField("reason", "checkUpgrade");
        form.AddField("hwid", myID);
        
        using (UnityWebRequest uwr = UnityWebRequest.Post("https://licensing.example/Validate.php", form))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError)
            {

                message.text = "An error has occured. Please check your connection.";

                Debug.Log("Error While Sending: " + uwr.error);
            }
            else
            {
                Debug.Log("upgrade check returned");

                string[] sA = uwr.downloadHandler.text.Split('|');
                if (sA[0] == PlayerPrefs.GetString("Key") && sA[1] == myID)
                {
                    DateTimeOffset now = new DateTimeOffset(DateTime.Now);
                    long unixSeconds = now.ToUnixTimeSeconds();

                    //send current date
                    float _days = unixSeconds * 25;
                    // Both outcomes restamp multiScreen with the current time, so a completed
                    // check restarts the seven-day window that Start counts down.
                    PlayerPrefs.SetString("multiScreen", _days.ToString());
                    secondScreenIntro.SetActive(true);
                    UpgradePanel.SetActive(false);
                    PlayerPrefs.SetInt("Active", 2);
                    message.text = "Your account is Premium";
                    news.GetComponentInChildren<TextMeshProUGUI>().text = "";
                    news.GetComponentInChildren<TextMeshProUGUI>().text = "you should hit the 'Check Upgrade' button to ensure your account stays up to date.\n\nThis will prevent Baraoke from being deactivated and reverting to the free version.";
                }
                else
                {
                    DateTimeOffset now = new DateTimeOffset(DateTime.Now);
                    long unixSeconds = now.ToUnixTimeSeconds();
                    float _days = unixSeconds * 25;
                    PlayerPrefs.SetString("multiScreen", _days.ToString());
                    // A failed upgrade check drops the account to free, shows the server reply as
                    // an error code and brings back the upgrade panel.
                    PlayerPrefs.SetInt("Active", 1);
                    news.GetComponentInChildren<TextMeshProUGUI>().text = "";
                    message.text = "Your account has not been upgraded. If you have paid for an upgrade, please go to your account at www.singalong.example to get in touch with this error code:\n\n " + uwr.downloadHandler.text;
                    UpgradePanel.SetActive(true);
                    news.GetComponentInChildren<TextMeshProUGUI>().text = "You are using a free account. Get unlimited tracks and playlists with a premium account.";
                }
            }
        }

    }
    /// <summary>
    /// Sets the free level directly, without any server call.
    /// </summary>
    public void Level1()
    {
        PlayerPrefs.SetInt("Active", 1);
    }
    public void DoUpload()
    {
        // The desktop players use Upload, and every other platform uses UploadAndroid.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            StartCoroutine(Upload());
        }
        else
        {
            StartCoroutine(UploadAndroid());
        }
    }
    public void Deactivate()
    {

        // With Active removed, GetInt returns 0, so the next launch shows the activation form
        // again.
        PlayerPrefs.DeleteKey("Active");
        Application.Quit();
    }
}
