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
    /// Moves this row under the FullSongList object, taking it out of its current list.
    /// </summary>
    public void SetParent()
    {
        gameObject.transform.parent = FindObjectOfType<FullSongList>().transform;
    }
}
