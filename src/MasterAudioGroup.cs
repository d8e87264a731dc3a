/*
 * A per-group volume factor that MasterAudio multiplies into each variation's volume.
 */
using UnityEngine;

public class MasterAudioGroup : MonoBehaviour
{
	public float groupMasterVolume = 1f;
}
