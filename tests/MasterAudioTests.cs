using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// MasterAudio, MusicDucker and the stand-in keep static state, so these tests run one at a time in
/// one class, each in a new scene with its own objects and frames.
/// </summary>
public class MasterAudioTests
{
	private StringWriter log = new StringWriter();

	public MasterAudioTests()
	{
		// Drops the previous test's objects and coroutines, but Time.time keeps counting up from
		// earlier tests.
		Engine.NewScene();
		Console.SetOut(this.log);
	}

	/// <summary>
	/// A MasterAudio object whose FinaleAudio group, at (5, 0, 0) with a volume of 0.5, has one
	/// variation a clip length, each with a base volume of 0.8.
	/// </summary>
	private static MasterAudio Layout(params float[] lengths)
	{
		MasterAudio master = new GameObject("MasterAudio").AddComponent<MasterAudio>();
		master.musicDuckingSounds = new List<MasterAudio.SoundType>();
		GameObject group = new GameObject("FinaleAudio");
		group.transform.parent = master.transform;
		group.transform.localPosition = new Vector3(5f, 0f, 0f);
		group.AddComponent<MasterAudioGroup>().groupMasterVolume = 0.5f;
		foreach (float length in lengths)
		{
			GameObject variation = new GameObject("Variation");
			variation.transform.parent = group.transform;
			AudioSource source = variation.AddComponent<AudioSource>();
			// At 1000 Hz the sample count is the length times 1000, so the clip lasts that many
			// seconds; for example, 1f gives 1000 samples and 1 s.
			source.clip = AudioClip.Create("clip", (int)(length * 1000), 1, 1000, false);
			source.volume = 0.8f;
		}
		return master;
	}

	private static AudioSource Variation(MasterAudio master, int index)
	{
		// Child 0 of the MasterAudio object is the FinaleAudio group, and its children are the
		// variations in Layout's order.
		return master.transform.GetChild(0).GetChild(index).audio;
	}

	private static bool PlayFinale()
	{
		return MasterAudio.PlaySound(MasterAudio.SoundType.Finale);
	}

	/// <summary>
	/// Added after MasterAudio, so the engine wakes it after MasterAudio's Awake and before its Start.
	/// </summary>
	private class BeforeStart : MonoBehaviour
	{
		public bool ready = true;

		public bool played = true;

		public bool playedVariable = true;

		private void Awake()
		{
			this.ready = MasterAudio.SoundsReady;
			// Expected to return false, since plays are refused until MasterAudio's Start has run.
			this.played = MasterAudioTests.PlayFinale();
			this.playedVariable = MasterAudio.PlaySoundVariable(MasterAudio.SoundType.Finale, 1f);
		}
	}

	[Fact]
	public void LoadsGroupsOnTheFirstFrameAndRefusesPlaysBefore()
	{
		MasterAudio master = MasterAudioTests.Layout(1f);
		BeforeStart probe = new GameObject("Probe").AddComponent<BeforeStart>();
		Engine.RunFrames(0.02f);
		Assert.False(probe.ready);
		Assert.False(probe.played);
		Assert.False(probe.playedVariable);
		// PlaySound logs its refusal; PlaySoundVariable does not.
		Assert.Equal(2, this.log.ToString().Split("not finished initializing").Length);
		Assert.True(MasterAudio.SoundsReady);
		Assert.True(MasterAudioTests.PlayFinale());
		Assert.True(MasterAudioTests.Variation(master, 0).isPlaying);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WarnsAndSkipsAGroupWithoutNodeOrScript(bool nodeWithoutScript)
	{
		MasterAudio master = new GameObject("MasterAudio").AddComponent<MasterAudio>();
		if (nodeWithoutScript)
		{
			// A node with the right name but no MasterAudioGroup component gives the second
			// warning.
			new GameObject("FinaleAudio").transform.parent = master.transform;
		}
		Engine.RunFrames(0.02f);
		Assert.Contains("Warning: MasterAudio could not find " + (nodeWithoutScript ? "'MasterAudioGroup' script" : "node named: FinaleAudio"), this.log.ToString());
		Assert.True(MasterAudio.SoundsReady);
		// The group was skipped, so SoundsReady is true yet Finale has nothing to play.
		Assert.False(MasterAudioTests.PlayFinale());
		Assert.Contains("could not play sound: Finale", this.log.ToString());
	}

	[Fact]
	public void PlaysEachVariationOnceBeforeAnyRepeats()
	{
		MasterAudio master = MasterAudioTests.Layout(1f, 1f, 1f);
		for (int cycle = 0; cycle < 3; cycle++)
		{
			// A whole second moves each variation through its 1 s clip, so none is held back by
			// the retrigger check when the next cycle plays it.
			Engine.RunFrames(1f);
			for (int i = 0; i < 3; i++)
			{
				// A variation picked twice in a cycle would still be at 0% and refuse the play.
				Assert.True(MasterAudioTests.PlayFinale());
			}
			for (int i = 0; i < 3; i++)
			{
				Assert.True(MasterAudioTests.Variation(master, i).isPlaying);
			}
		}
		// None has no group, so PlaySound returns false, while StopAllOfSound throws for it, as a
		// later test shows.
		Assert.False(MasterAudio.PlaySound(MasterAudio.SoundType.None));
	}

	[Fact]
	public void ScalesTheVolumeAndPlacesTheVariation()
	{
		MasterAudio master = MasterAudioTests.Layout(1f);
		master.masterAudioVolume = 0.5f;
		// A child of a moved parent, so its local and world positions differ.
		GameObject target = new GameObject("Target");
		target.transform.parent = new GameObject("Player").transform;
		// The parent at (1, 2, 0) plus the local (0, 0, 3) puts the target at (1, 2, 3) in the
		// world.
		target.transform.parent.position = new Vector3(1f, 2f, 0f);
		target.transform.localPosition = new Vector3(0f, 0f, 3f);
		Engine.RunFrames(0.02f);
		AudioSource source = MasterAudioTests.Variation(master, 0);
		Assert.True(MasterAudio.PlaySoundVariable(MasterAudio.SoundType.Finale, 0.5f, target.transform));
		// The base 0.8 times group 0.5, master 0.5 and the 0.5 passed in gives 0.1.
		Assert.Equal(0.8f * 0.5f * 0.5f * 0.5f, source.volume, 5);
		Assert.Equal(new Vector3(1f, 2f, 3f), source.transform.position);
		Engine.RunFrames(1f);
		Assert.True(MasterAudioTests.PlayFinale());
		// The plain play gives 0.2 from the 0.8 base, not from the 0.1 set last time, and puts the
		// source back at the group's (5, 0, 0).
		Assert.Equal(0.8f * 0.5f * 0.5f, source.volume, 5);
		Assert.Equal(new Vector3(5f, 0f, 0f), source.transform.position);
	}

	[Fact]
	public void RestartsAPlayingVariationOnlyPastTheRetriggerPercentage()
	{
		MasterAudio master = MasterAudioTests.Layout(1f);
		Engine.RunFrames(0.02f);
		AudioSource source = MasterAudioTests.Variation(master, 0);
		Assert.True(MasterAudioTests.PlayFinale());
		// 20 frames leave the source 40% into its 1 s clip, too early to restart, and its time is
		// left alone.
		Engine.RunFrames(0.4f);
		Assert.False(MasterAudioTests.PlayFinale());
		Assert.Equal(0.4f, source.time, 3);
		Engine.RunFrames(0.2f);
		// At 60% the play succeeds and restarts the clip from 0.
		Assert.True(MasterAudioTests.PlayFinale());
		Assert.Equal(0f, source.time);
		Assert.True(source.isPlaying);
	}

	/// <summary>
	/// Music at 0.8 with a multiplier of 0.5 under a Finale of 3 s, so a duck of 2.01 s.
	/// </summary>
	private static AudioSource DuckingScene(bool enable, bool listed)
	{
		MasterAudio master = MasterAudioTests.Layout(3f);
		master.EnableMusicDucking = enable;
		if (listed)
		{
			master.musicDuckingSounds.Add(MasterAudio.SoundType.Finale);
		}
		GameObject music = new GameObject("Music");
		AudioSource source = music.AddComponent<AudioSource>();
		source.clip = AudioClip.Create("music", 100000, 1, 1000, false);
		source.volume = 0.8f;
		source.Play();
		music.AddComponent<MusicDucker>();
		Engine.RunFrames(0.2f);
		Assert.True(MasterAudioTests.PlayFinale());
		Engine.RunFrames(0.5f);
		return source;
	}

	[Fact]
	public void DucksTheMusicHoldsFadesAndRestores()
	{
		AudioSource music = MasterAudioTests.DuckingScene(true, true);
		// This is 0.8 halved by the multiplier, half a second into the duck.
		Assert.Equal(0.4f, music.volume, 5);
		Engine.RunFrames(1f);
		// Past the hold but still inside the duck, the volume lies between the ducked and the full
		// level.
		Assert.InRange(music.volume, 0.45f, 0.75f);
		Engine.RunFrames(1f);
		// 2.5 s after the play the duck is over and the original 0.8 is back.
		Assert.Equal(0.8f, music.volume, 5);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void LeavesTheMusicWhenDuckingIsOffOrTheSoundUnlisted(bool enable, bool listed)
	{
		AudioSource music = MasterAudioTests.DuckingScene(enable, listed);
		Assert.Equal(0.8f, music.volume);
	}

	[Fact]
	public void StopsEveryVariationAndThrowsForATypeWithoutGroup()
	{
		MasterAudio master = MasterAudioTests.Layout(1f, 1f);
		Engine.RunFrames(0.02f);
		MasterAudioTests.PlayFinale();
		MasterAudioTests.PlayFinale();
		MasterAudio.StopAllOfSound(MasterAudio.SoundType.Finale);
		Assert.False(MasterAudioTests.Variation(master, 0).isPlaying);
		Assert.False(MasterAudioTests.Variation(master, 1).isPlaying);
		Assert.Throws<KeyNotFoundException>(() => MasterAudio.StopAllOfSound(MasterAudio.SoundType.None));
	}

	[Fact]
	public void EmitsParticlesOnlyWhereThereIsAParticleSystem()
	{
		GameObject sparks = new GameObject("Sparks");
		ParticleSystem particles = sparks.AddComponent<ParticleSystem>();
		MasterAudio.TriggerParticleEmission(sparks.transform, 7);
		Assert.Equal(7, particles.particleCount);
		// An object without a ParticleSystem; the test passes as long as this call does not throw.
		MasterAudio.TriggerParticleEmission(new GameObject("Empty").transform, 7);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LogsPicksRefillsAndRefusalsOnlyWithLogSounds(bool logSounds)
	{
		// Two variations and three plays: the third play has to refill the list and meets
		// variations that have only just started.
		MasterAudioTests.Layout(1f, 1f).LogSounds = logSounds;
		Engine.RunFrames(0.02f);
		for (int i = 0; i < 3; i++)
		{
			MasterAudioTests.PlayFinale();
		}
		string log = this.log.ToString();
		// The cue line carries Time.time, which the plays leave unchanged, so building the string
		// after them still matches.
		foreach (string line in new[] { "T: " + Time.time + " - MasterAudio cueing child {", "reloading sound: Finale", "was busy" })
		{
			Assert.Equal(logSounds, log.Contains(line));
		}
	}
}
