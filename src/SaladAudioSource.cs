using System.Collections.Generic;
using LORVIVIO.Backgammon;
using UnityEngine;

/// <summary>
/// The game's sound player, carried by Main's object. Clips are loaded by name from
/// Resources/Audio; a clip that is not there plays as a blank placeholder of that name.
/// </summary>
public class SaladAudioSource : MonoBehaviour
{
	private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	private AudioSource source;

	public static SaladAudioSource Current { get; private set; }

	void Awake()
	{
		Current = this;
		source = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Plays the named clip over whatever is playing, unless sound is off in the settings.
	/// </summary>
	public void PlayAudioClip(string clipName)
	{
		if (!Main.Instance.AppSettings.SoundOn)
		{
			return;
		}
		AudioClip clip;
		if (!clips.TryGetValue(clipName, out clip))
		{
			clip = Resources.Load<AudioClip>("Audio/" + clipName) ?? AudioClip.Create(clipName, 1, 1, 44100, false);
			clips[clipName] = clip;
		}
		source.PlayOneShot(clip);
	}
}
