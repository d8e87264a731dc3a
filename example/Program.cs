/*
 * Builds a scene by hand and then drives it with Engine.RunFrames between calls. The scene has a
 * MasterAudio object with a FinaleAudio group of three variations, a playing music source with a
 * MusicDucker, and a particle object. Only frames run Awake and Start, so the first PlaySound
 * comes before MasterAudio is woken and the later ones come after. Report prints which variations
 * play after each call, and the music volume is printed at three points while time moves on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does the engine's part: lays the objects out as a scene would, sets their inspector fields and
/// runs frames through the stand-in, then calls MasterAudio as a game script would.
/// </summary>
public static class Program
{
	public static void Main()
	{
		MasterAudio master = new GameObject("MasterAudio").AddComponent<MasterAudio>();
		master.LogSounds = true;
		master.musicDuckingSounds = new List<MasterAudio.SoundType> { MasterAudio.SoundType.Finale };
		GameObject group = new GameObject("FinaleAudio");
		// The group must be a child of the MasterAudio object, named FinaleAudio; the tests show a
		// warning and a skipped group when that node or its MasterAudioGroup is missing.
		group.transform.parent = master.transform;
		group.AddComponent<MasterAudioGroup>().groupMasterVolume = 0.5f;
		for (int i = 0; i < 3; i++)
		{
			GameObject variation = new GameObject("Finale" + i);
			variation.transform.parent = group.transform;
			AudioSource source = variation.AddComponent<AudioSource>();
			// 22050 * (6 + i) samples at 44100 Hz gives clips of 3, 3.5 and 4 s, and the volumes
			// set below are 1, 0.9 and 0.8.
			source.clip = AudioClip.Create("finale" + i, 22050 * (6 + i), 1, 44100, false);
			source.volume = 1f - 0.1f * i;
		}
		GameObject music = new GameObject("Music");
		AudioSource musicSource = music.AddComponent<AudioSource>();
		musicSource.clip = AudioClip.Create("music", 44100 * 600, 1, 44100, false);
		musicSource.volume = 0.8f;
		musicSource.Play();
		music.AddComponent<MusicDucker>();
		Console.WriteLine("PlaySound before the first frame returned " + MasterAudio.PlaySound(MasterAudio.SoundType.Finale));
		// 0.1 s is five frames of 0.02 s, and the first of them wakes MasterAudio and MusicDucker.
		Engine.RunFrames(0.1f);
		Console.WriteLine("SoundsReady: " + MasterAudio.SoundsReady);
		Program.Report("PlaySound returned " + MasterAudio.PlaySound(MasterAudio.SoundType.Finale), group.transform);
		Engine.RunFrames(0.1f);
		GameObject player = new GameObject("Player");
		player.transform.position = new Vector3(1f, 2f, 3f);
		Program.Report("PlaySoundVariable at 50% at Player returned " + MasterAudio.PlaySoundVariable(MasterAudio.SoundType.Finale, 0.5f, player.transform), group.transform);
		// The Report after this should list no variation, as the stopped sources no longer play.
		MasterAudio.StopAllOfSound(MasterAudio.SoundType.Finale);
		Program.Report("After StopAllOfSound", group.transform);
		GameObject sparks = new GameObject("Sparks");
		ParticleSystem particles = sparks.AddComponent<ParticleSystem>();
		MasterAudio.TriggerParticleEmission(sparks.transform, 12);
		Console.WriteLine("Particles emitted: " + particles.particleCount);
		Engine.RunFrames(0.5f);
		Console.WriteLine("Music volume while ducked: " + musicSource.volume);
		Engine.RunFrames(1f);
		Console.WriteLine("Music volume while fading: " + musicSource.volume);
		Engine.RunFrames(1.5f);
		Console.WriteLine("Music volume after: " + musicSource.volume);
	}

	/// <summary>
	/// Prints the line, then each variation that is playing, with its volume and place.
	/// </summary>
	private static void Report(string line, Transform group)
	{
		Console.WriteLine(line);
		for (int i = 0; i < group.childCount; i++)
		{
			AudioSource source = group.GetChild(i).audio;
			if (source.isPlaying)
			{
				Console.WriteLine("  " + source.gameObject.name + " playing at volume " + source.volume + ", place " + source.transform.position + ", " + source.time + " s in");
			}
		}
	}
}
