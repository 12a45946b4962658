using UnityEngine;

/// <summary>
/// Used only as a marker type so SongButton can find the pop-up that lists a track's playlists.
/// </summary>
public class PresentList : MonoBehaviour
{
}
