/*
 * Search field handler. DoSearch reruns the set-list maker's LoadSongs coroutine, started on this
 * component, and ClearBox empties the field. The maker is found at start, so it must be active
 * then.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;


public class searchBox : MonoBehaviour
{
    SetListMaker setListMaker;
    public TMP_InputField searchTextBox;
    // Start is called before the first frame update
    void Start()
    {
        setListMaker = FindObjectOfType<SetListMaker>();
        searchTextBox = GetComponentInChildren<TMP_InputField>();
    }

    public void DoSearch()
    {
       
        StartCoroutine(setListMaker.LoadSongs());
       
    }
    public void ClearBox()
    {
        searchTextBox.text = "";
    }
}
