/*
 * A component with no members; attaching it adds no behaviour.
 */
using UnityEngine;
using TMPro;

public class PlayTime : MonoBehaviour
{
   
}
