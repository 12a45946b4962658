using TMPro;
using UnityEngine;

public class RemoveTrack : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Moves this row under the SetListMaker object, taking it out of its current list, and saves
    /// the set list as a drop does.
    /// </summary>
    public void SetParent()
    {
        gameObject.transform.parent = FindObjectOfType<UnityEngine.UI.Extensions.SetListMaker>().transform;
        StartCoroutine(FindObjectOfType<UnityEngine.UI.Extensions.SetListMaker>().DoWrite());
    }
}
