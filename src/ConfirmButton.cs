/*
 * Only holds a public integer plId and has no methods of its own.
 */
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmButton : MonoBehaviour
{
    public int plId;
}
