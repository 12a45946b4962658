using TMPro;
using UnityEngine;

/// <summary>
/// Used only as a marker type so other scripts can find the set list title text.
/// </summary>
public class SetListName : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
