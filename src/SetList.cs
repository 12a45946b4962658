using TMPro;
using UnityEngine;


/// <summary>
/// Keeps the track count label in step with the SongButton children each frame.
/// </summary>
public class SetList : MonoBehaviour
{
    SLCount slc;
    public int songCount;
    SongButton sb;
    TextMeshProUGUI t;


    // Start is called before the first frame update
    void Start()
    {
        slc = FindObjectOfType<SLCount>();
        t = slc.GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        SongButton[] songButtons;
        songButtons = GetComponentsInChildren<SongButton>();
        songCount = songButtons.Length;
        t.text = "Tracks: " + songCount.ToString();
    }
    public void RidAll()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
   
}
