/*
 * Plays sound effects grouped by SoundType, choosing among each group's child AudioSources and
 * optionally ducking the music. Awake copies inspector settings into static fields and clears the
 * group table. Start then scans the child nodes, builds the table and a shuffle bag per group, and
 * sets the loaded flag, so play calls made before that return false. Every play path goes through
 * PlaySoundAtVolume, which chooses a variation, and then PlaySoundIfAvailable, which applies the
 * retrigger rule and the volume scaling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
	/// <summary>
	/// Filled in Start. A SoundType with no matching node or no MasterAudioGroup component gets no
	/// entry, so playing it logs an error.
	/// </summary>
	private static Dictionary<MasterAudio.SoundType, MasterAudio.AudioGroupInfo> audioSourcesBySoundType = new Dictionary<MasterAudio.SoundType, MasterAudio.AudioGroupInfo>();

	public const float DuckTimePercentage = 0.67f;

	public bool LogSounds;

	public float masterAudioVolume = 1f;

	/// <summary>
	/// A variation that is still playing may restart only at or past this played percentage; with
	/// 50, one less than half through refuses to restart.
	/// </summary>
	public int allowRetriggerAfterPercentage = 50;

	public List<MasterAudio.SoundType> musicDuckingSounds;

	public bool EnableMusicDucking = true;

	/// <summary>
	/// Shuffle bags of the variation indices not yet played; only groups with more than one
	/// variation get one.
	/// </summary>
	private static Dictionary<MasterAudio.SoundType, List<int>> randomizer = new Dictionary<MasterAudio.SoundType, List<int>>();

	private static bool statShowSoundLog = false;

	private static bool soundsLoaded = false;

	private static List<MasterAudio.SoundType> statDuckSounds;

	private static float statMasterAudioVolume;

	private static int statAllowRetriggerPercentage;

	private static bool shallMusicDuck = false;

	private Transform trans;

	private void Awake()
	{
		base.useGUILayout = false;
		this.trans = base.transform;
		// Reset here and set again only at the end of Start, so every play request fails between
		// the two calls. The statics hold the inspector values read in Awake; later edits to the
		// public fields are not seen.
		MasterAudio.soundsLoaded = false;
		MasterAudio.statShowSoundLog = this.LogSounds;
		MasterAudio.statDuckSounds = this.musicDuckingSounds;
		MasterAudio.statAllowRetriggerPercentage = this.allowRetriggerAfterPercentage;
		MasterAudio.statMasterAudioVolume = this.masterAudioVolume;
		MasterAudio.shallMusicDuck = this.EnableMusicDucking;
		MasterAudio.audioSourcesBySoundType.Clear();
	}

	private void Start()
	{
		MasterAudio.randomizer = new Dictionary<MasterAudio.SoundType, List<int>>();
		foreach (MasterAudio.SoundType soundType in Enum.GetValues(typeof(MasterAudio.SoundType)))
		{
			if (soundType != MasterAudio.SoundType.None)
			{
				List<int> shuffleBag = new List<int>();
				string name = Enum.GetName(typeof(MasterAudio.SoundType), soundType);
				// Each type is looked up as a direct child named after the enum value plus
				// "Audio", so Finale maps to "FinaleAudio".
				string nodeName = name + "Audio";
				Transform groupTrans = this.trans.FindChild(nodeName);
				List<MasterAudio.AudioInfo> variations = new List<MasterAudio.AudioInfo>();
				if (groupTrans == null)
				{
					Debug.LogWarning("MasterAudio could not find node named: " + nodeName);
				}
				else
				{
					MasterAudioGroup group = groupTrans.GetComponent<MasterAudioGroup>();
					if (group == null)
					{
						Debug.LogWarning("MasterAudio could not find 'MasterAudioGroup' script for group '" + name + "'. Skipping this group.");
					}
					else
					{
						for (int i = 0; i < groupTrans.childCount; i++)
						{
							AudioSource audio = groupTrans.GetChild(i).audio;
							// Each child needs an AudioSource. Its current volume is stored as the
							// base, so repeated plays scale from it instead of compounding.
							variations.Add(new MasterAudio.AudioInfo(audio, audio.volume));
						}
						MasterAudio.AudioGroupInfo groupInfo = new MasterAudio.AudioGroupInfo(variations, group.groupMasterVolume);
						MasterAudio.audioSourcesBySoundType.Add(soundType, groupInfo);
						if (variations.Count > 1)
						{
							for (int j = 0; j < variations.Count; j++)
							{
								shuffleBag.Add(j);
							}
							MasterAudio.randomizer.Add(soundType, shuffleBag);
						}
					}
				}
			}
		}
		MasterAudio.soundsLoaded = true;
	}

	private static void LogIfLoggingEnabled(string message, MasterAudio.SoundType sType)
	{
		if (!MasterAudio.statShowSoundLog)
		{
			return;
		}
		Debug.LogError("T: " + Time.time + " - MasterAudio " + message);
	}

	public static bool PlaySound(MasterAudio.SoundType sType)
	{
		return MasterAudio.PlaySound(sType, null);
	}

	public static bool PlaySound(MasterAudio.SoundType sType, Transform sourceTrans)
	{
		if (!MasterAudio.soundsLoaded)
		{
			Debug.LogError("MasterAudio not finished initializing sounds. Cannot play: " + sType);
			return false;
		}
		return MasterAudio.PlaySoundAtVolume(sType, 1f, sourceTrans);
	}

	private static bool PlaySoundAtVolume(MasterAudio.SoundType sType, float volumePercentage, Transform sourceTrans)
	{
		if (!MasterAudio.soundsLoaded || sType == MasterAudio.SoundType.None)
		{
			return false;
		}
		if (!MasterAudio.audioSourcesBySoundType.ContainsKey(sType))
		{
			Debug.LogError("MasterAudio could not play sound: " + sType);
			return false;
		}
		MasterAudio.AudioGroupInfo audioGroupInfo = MasterAudio.audioSourcesBySoundType[sType];
		List<MasterAudio.AudioInfo> sources = audioGroupInfo._sources;
		MasterAudio.AudioInfo audioInfo;
		if (sources.Count == 1)
		{
			MasterAudio.LogIfLoggingEnabled("cueing only child of " + sType, sType);
			audioInfo = sources[0];
		}
		else
		{
			// Picks without repeats. With three variations the bag starts as 0,1,2; drawing index
			// 1 plays variation 1 and leaves 0,2; after the third draw the bag is empty and is
			// refilled to 0,1,2.
			List<int> shuffleBag = MasterAudio.randomizer[sType];
			int index = UnityEngine.Random.Range(0, shuffleBag.Count);
			audioInfo = sources[shuffleBag[index]];
			MasterAudio.LogIfLoggingEnabled("cueing child {" + shuffleBag[index] + "} of " + sType, sType);
			// The entry is used up even if the chosen variation turns out to be busy below.
			shuffleBag.RemoveAt(index);
			if (shuffleBag.Count == 0)
			{
				MasterAudio.LogIfLoggingEnabled("reloading sound: " + sType, sType);
				for (int i = 0; i < sources.Count; i++)
				{
					shuffleBag.Add(i);
				}
			}
		}
		if (MasterAudio.PlaySoundIfAvailable(audioInfo, audioGroupInfo._groupVolume, volumePercentage, sourceTrans))
		{
			// Ducking follows only a successful play of a type listed in the ducking sounds, and
			// it lasts 67 percent of the clip: a 3 second clip ducks the music for 2.01 seconds.
			if (MasterAudio.shallMusicDuck && MasterAudio.statDuckSounds.Contains(sType))
			{
				MusicDucker.DuckMusicForTime(audioInfo.source.audio.clip.length * MasterAudio.DuckTimePercentage);
			}
			return true;
		}
		MasterAudio.LogIfLoggingEnabled("chosen child of " + sType + " was busy. Will not play this sound for this instance.", sType);
		return false;
	}

	public static bool PlaySoundVariable(MasterAudio.SoundType sType, float volumePercentage)
	{
		return MasterAudio.PlaySoundVariable(sType, volumePercentage, null);
	}

	public static bool PlaySoundVariable(MasterAudio.SoundType sType, float volumePercentage, Transform sourceTrans)
	{
		// Unlike PlaySound, this returns false without logging when sounds are not loaded.
		if (!MasterAudio.soundsLoaded)
		{
			return false;
		}
		return MasterAudio.PlaySoundAtVolume(sType, volumePercentage, sourceTrans);
	}

	private static bool PlaySoundIfAvailable(MasterAudio.AudioInfo info, float groupVolume, float volumePercentage, Transform sourceTrans)
	{
		if (info.source == null)
		{
			return false;
		}
		// If the request is dropped here, no other variation is tried.
		if (info.source.audio.isPlaying)
		{
			float audioPlayedPercentage = AudioUtil.GetAudioPlayedPercentage(info.source);
			if (audioPlayedPercentage < MasterAudio.statAllowRetriggerPercentage)
			{
				return false;
			}
		}
		// Stopping first makes Play start the clip from its beginning.
		info.source.audio.Stop();
		if (sourceTrans != null)
		{
			info.source.transform.position = sourceTrans.position;
		}
		else
		{
			// With no source transform, the variation snaps back onto its group node.
			info.source.transform.localPosition = Vector3.zero;
		}
		// Four factors multiply: a base of 0.8, a request of 1, a group volume of 0.5 and a master
		// volume of 1 give 0.4.
		info.source.audio.volume = info.originalVolume * volumePercentage * groupVolume * MasterAudio.statMasterAudioVolume;
		info.source.audio.Play();
		return true;
	}

	/// <summary>
	/// Does nothing when the transform has no ParticleSystem.
	/// </summary>
	public static void TriggerParticleEmission(Transform trans, int particleCount)
	{
		ParticleSystem particles = trans.GetComponent<ParticleSystem>();
		if (particles == null)
		{
			return;
		}
		particles.Emit(particleCount);
	}

	/// <summary>
	/// Stops every variation of the type, however far it has played.
	/// </summary>
	public static void StopAllOfSound(MasterAudio.SoundType sType)
	{
		List<MasterAudio.AudioInfo> sources = MasterAudio.audioSourcesBySoundType[sType]._sources;
		foreach (MasterAudio.AudioInfo audioInfo in sources)
		{
			audioInfo.source.Stop();
		}
	}

	/// <summary>
	/// True once Start has finished building the group table.
	/// </summary>
	public static bool SoundsReady
	{
		get
		{
			return MasterAudio.soundsLoaded;
		}
	}

	public enum SoundType
	{
		None,
		Finale
	}

	/// <summary>
	/// This is a struct, but the list is a reference, so copies taken from the dictionary share the
	/// same variations.
	/// </summary>
	private struct AudioGroupInfo
	{
		public List<MasterAudio.AudioInfo> _sources;

		public float _groupVolume;

		public AudioGroupInfo(List<MasterAudio.AudioInfo> sources, float groupVolume)
		{
			this._sources = sources;
			this._groupVolume = groupVolume;
		}
	}

	private struct AudioInfo
	{
		public AudioSource source;

		/// <summary>
		/// The AudioSource volume read at load, used as the base for every later play.
		/// </summary>
		public float originalVolume;

		public AudioInfo(AudioSource _source, float _origVol)
		{
			this.source = _source;
			this.originalVolume = _origVol;
		}
	}
}
