/*
 * Hides its own object at start when its great-grandparent has a songPanel component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckLocation : MonoBehaviour
{
    void Start()
    {
        if (transform.parent.parent.parent.GetComponent<songPanel>())
        {
            gameObject.SetActive(false);
        }
    }


}
