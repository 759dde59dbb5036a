// Stand-in for ClockStone Audio Toolkit's AudioController: keeps what plays (one AudioObject a sound) and each category's volume; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	// No clips are loaded, so a sound effect is taken to last this long after its delay unless stopped; music lasts until stopped.
	const float EffectSeconds = 1f;
	// The playlist's tracks are scene data that is not here: the playlist plays as one music item of this name.
	const string PlaylistID = "Playlist";

	static readonly List<AudioObject> objects = new List<AudioObject>();
	static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	static AudioObject music;

	public static AudioObject Play(string audioID, float volume = 1f, float delay = 0f)
	{
		return Start(audioID, "SFX", null, Vector3.zero, delay);
	}

	public static AudioObject Play(string audioID, Transform parentObj, float volume = 1f, float delay = 0f)
	{
		return Start(audioID, "SFX", parentObj, Vector3.zero, delay);
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition)
	{
		return Start(audioID, "SFX", null, worldPosition, 0f);
	}

	public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f)
	{
		if (music != null)
		{
			music.Stop();
		}
		music = Start(audioID, "Music", null, Vector3.zero, delay);
		return music;
	}

	public static AudioObject PlayMusicPlaylist()
	{
		return PlayMusic(PlaylistID);
	}

	public static bool StopMusic(float fadeOut)
	{
		return music != null && Stop(music, fadeOut);
	}

	public static bool PauseMusic()
	{
		return music != null && Pause(music, true);
	}

	public static bool UnpauseMusic()
	{
		return music != null && Pause(music, false);
	}

	public static bool Stop(string audioID, float fadeOutLength = 0f)
	{
		bool stopped = false;
		foreach (AudioObject o in Live())
		{
			if (o.audioID == audioID)
			{
				stopped |= Stop(o, fadeOutLength);
			}
		}
		return stopped;
	}

	public static void StopAll(float fadeOutLength)
	{
		foreach (AudioObject o in Live())
		{
			Stop(o, fadeOutLength);
		}
	}

	// Paused sounds do not count, as an AudioSource that is paused is not playing.
	public static bool IsPlaying(string audioID)
	{
		return Live().Exists(o => o.audioID == audioID && !o.paused);
	}

	public static void PauseCategory(string categoryName)
	{
		Live().FindAll(o => o.category == categoryName).ForEach(o => Pause(o, true));
	}

	public static void UnpauseCategory(string categoryName)
	{
		Live().FindAll(o => o.category == categoryName).ForEach(o => Pause(o, false));
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}

	public static float GetCategoryVolume(string name)
	{
		float volume;
		return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
	}

	// Each sound is an object named after its id, a child of parentObj or placed at worldPosition; a sound's own volume is not kept: nothing is heard.
	static AudioObject Start(string audioID, string category, Transform parentObj, Vector3 worldPosition, float delay)
	{
		GameObject go = new GameObject("AudioObject " + audioID);
		if (parentObj != null)
		{
			go.transform.parent = parentObj;
			go.transform.localPosition = Vector3.zero;
		}
		else
		{
			go.transform.position = worldPosition;
		}
		AudioObject o = go.AddComponent<AudioObject>();
		o.audioID = audioID;
		o.category = category;
		o.remaining = delay + (category == "Music" ? float.PositiveInfinity : EffectSeconds);
		objects.RemoveAll(Gone);
		objects.Add(o);
		return o;
	}

	// The sounds not ended, stopped or destroyed with their object (a scene load, a reset).
	static List<AudioObject> Live()
	{
		objects.RemoveAll(Gone);
		return new List<AudioObject>(objects);
	}

	static bool Gone(AudioObject o)
	{
		return o == null || o.finished;
	}

	static bool Stop(AudioObject o, float fadeOutLength)
	{
		if (Gone(o))
		{
			return false;
		}
		o.Stop(fadeOutLength);
		return true;
	}

	static bool Pause(AudioObject o, bool paused)
	{
		if (Gone(o))
		{
			return false;
		}
		o.paused = paused;
		return true;
	}
}
