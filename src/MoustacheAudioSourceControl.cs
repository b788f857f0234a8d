/*
 * Plays indexed clips, each with its own volume, through one AudioSource. Every play method looks
 * up the entry and then checks that the Persist.Sound object is active, so turning that object off
 * silences these calls. AudioPlay, AudioPlayIfNotPlaying and AudioPlayLoop replace the source's
 * clip and volume through SetSettings. The one-shot methods layer a clip over whatever is already
 * playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoustacheAudioSourceControl : MonoBehaviour
{
	[System.Serializable]
	public class MoustacheAudioClip
	{
		public AudioClip Clip;
		public float Volume = 1;
	}
	public AudioSource Audio;
	public List<MoustacheAudioClip> Clips = new List<MoustacheAudioClip>();

	/// <summary>
	/// Gives a newly added component one default entry with volume 1.
	/// </summary>
	private void Reset()
	{
		Clips = new List<MoustacheAudioClip>
		{ new MoustacheAudioClip()};
	}

	public void MarkAsPersistent()
	{
		if (Audio == null)
			Audio = GetComponent<AudioSource>();
		DontDestroyOnLoad(gameObject);
	}
	/// <summary>
	/// A null entry is skipped, but an index outside the list throws.
	/// </summary>
	public void AudioPlay(int ClipToPlay)
	{
		if (Clips[ClipToPlay] != null)
		{
			if (Persist.Sound.gameObject.activeSelf)
			{
				SetSettings(ClipToPlay);
				Audio.loop = false;
				Audio.Play();
			}
		}
	}
	public void AudioPlayOneShot(int ClipToPlay)
	{
		if (Clips[ClipToPlay] != null)
		{
			if (Persist.Sound.gameObject.activeSelf)
			{
				MoustacheAudioClip ClipHolder = Clips[ClipToPlay];
				// PlayOneShot's volume scales the source's own volume, so after SetSettings has
				// left it at 0.5, an entry with Volume 0.8 plays at 0.4.
				Audio.PlayOneShot(ClipHolder.Clip, ClipHolder.Volume);
			}
		}
	}
	public void AudioPlayOneShot(int ClipToPlay, float VolumeOverride)
	{
		if (Clips[ClipToPlay] != null)
		{
			if (Persist.Sound.gameObject.activeSelf)
			{
				MoustacheAudioClip ClipHolder = Clips[ClipToPlay];
				Audio.PlayOneShot(ClipHolder.Clip, VolumeOverride);
			}
		}
	}
	public void AudioPlayIfNotPlaying(int ClipToPlay)
	{
		if (Clips[ClipToPlay] != null)
		{
			if (Persist.Sound.gameObject.activeSelf)
			{
				if (!Audio.isPlaying)
				{
					SetSettings(ClipToPlay);
					Audio.loop = false;
					Audio.Play();
				}
			}
		}
	}
	public void AudioPlayLoop(int ClipToPlay)
	{
		if ( Clips[ClipToPlay] != null)
		{
			if (Persist.Sound.gameObject.activeSelf)
			{
				SetSettings(ClipToPlay);
				Audio.loop = true;
				Audio.Play();
			}
		}
	}
	public void AudioPause()
	{
		Audio.Pause();
	}
	public void AudioStop()
	{
		Audio.Stop();
		Audio.loop = false;
	}
	void SetSettings(int ClipIndex)
	{
		Audio.clip = Clips[ClipIndex].Clip;
		Audio.volume =  Clips[ClipIndex].Volume;
	}
}
