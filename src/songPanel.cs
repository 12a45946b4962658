using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityTemplateProjects;

/// <summary>
/// A component with no members; attaching it adds no behaviour.
/// </summary>
public class songPanel : MonoBehaviour
{
    
}
