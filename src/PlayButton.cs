/*
 * Declares a component with no members, so attaching it adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Diagnostics;
using UnityTemplateProjects;
using Debug = UnityEngine.Debug;
using NAudio.SoundFont;
using UnityEngine.Audio;

public class PlayButton : MonoBehaviour
{
}
