using UnityEngine;

public static class AudioUtil
{
	/// <summary>
	/// How much of the source's clip has played, in percent (0 to 100).
	/// </summary>
	public static float GetAudioPlayedPercentage(AudioSource source)
	{
		return source.time / source.clip.length * 100f;
	}
}
