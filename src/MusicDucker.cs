/*
 * Lowers the music's volume while a ducking sound plays, then ramps it back up. DuckMusicForTime
 * sets shared static state, and a coroutine polls that state every 0.1 seconds.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("DarkTonic/MasterAudio/MusicDucker"), RequireComponent(typeof(AudioSource))]
public class MusicDucker : MonoBehaviour
{
	private enum AudioDuckingMode
	{
		NotDucking,
		SetToDuck,
		Ducked
	}

	private const float DELAY_BETWEEN_DUCKING_FRAMES = 0.1f;

	public float duckedVolumeMultiplier = 0.5f;

	private static MusicDucker.AudioDuckingMode duckingMode = MusicDucker.AudioDuckingMode.NotDucking;

	private static float timeToStartUnducking;

	private static float timeToFinishUnducking;

	private float originalMusicVolume;

	private float duckRange;

	private float initialDuckVolume;

	private void Awake()
	{
		MusicDucker.duckingMode = MusicDucker.AudioDuckingMode.NotDucking;
		base.useGUILayout = false;
	}

	private void Start()
	{
		this.originalMusicVolume = base.audio.volume;
		// With an original volume of 1 and a multiplier of 0.5, the ducked volume is 0.5 and the
		// range to restore is 0.5.
		this.initialDuckVolume = this.duckedVolumeMultiplier * this.originalMusicVolume;
		this.duckRange = this.originalMusicVolume - this.initialDuckVolume;
		base.StartCoroutine(this.CoStart());
	}

	private IEnumerator CoStart()
	{
		for (;;)
		{
			// Loops for the lifetime of the component, one poll per CoUpdate.
			yield return base.StartCoroutine(this.CoUpdate());
		}
	}

	private IEnumerator CoUpdate()
	{
		yield return new WaitForSeconds(MusicDucker.DELAY_BETWEEN_DUCKING_FRAMES);
		this.AudioDucking();
	}

	private void AudioDucking()
	{
		switch (MusicDucker.duckingMode)
		{
		// Drops to the ducked level on the first poll after a duck request.
		case MusicDucker.AudioDuckingMode.SetToDuck:
			base.audio.volume = this.initialDuckVolume;
			MusicDucker.duckingMode = MusicDucker.AudioDuckingMode.Ducked;
			break;
		case MusicDucker.AudioDuckingMode.Ducked:
			if (Time.time >= MusicDucker.timeToFinishUnducking)
			{
				base.audio.volume = this.originalMusicVolume;
				MusicDucker.duckingMode = MusicDucker.AudioDuckingMode.NotDucking;
			}
			else if (Time.time >= MusicDucker.timeToStartUnducking)
			{
				// A linear ramp over the second half of the duck: for a 2 second duck starting at
				// 10, the volume holds until 11, is 0.75 at 11.5, and is full at 12.
				base.audio.volume = this.initialDuckVolume + (Time.time - MusicDucker.timeToStartUnducking) / (MusicDucker.timeToFinishUnducking - MusicDucker.timeToStartUnducking) * this.duckRange;
			}
			break;
		}
	}

	/// <summary>
	/// Calling this again while ducked restarts the timing and snaps the volume back to the ducked
	/// level.
	/// </summary>
	public static void DuckMusicForTime(float duckLength)
	{
		MusicDucker.duckingMode = MusicDucker.AudioDuckingMode.SetToDuck;
		MusicDucker.timeToFinishUnducking = Time.time + duckLength;
		MusicDucker.timeToStartUnducking = Time.time + duckLength * 0.5f;
	}
}
