using UnityEngine;

/// <summary>
/// Used only as a marker type so SetList can find its track count label.
/// </summary>
public class SLCount : MonoBehaviour
{
}
