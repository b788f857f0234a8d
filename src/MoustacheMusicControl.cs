/*
 * Plays music tracks, loaded by Addressables key, through one AudioSource and switches between
 * them with optional fades. SwitchAudioClip picks the fade pattern and calls PlayTrack, which
 * records the request as CurrentTrack and starts LoadClipAddressable. That coroutine loads the
 * clip, waits out what remains of any fade-out delay, releases the previously loaded clip and
 * starts playback before running the finish action. OnDisable saves the playing position and
 * OnEnable reloads the same track from it. LoopUpdate, when polled, alternates between the first
 * two tracks of a playground set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

public class MoustacheMusicControl : MonoBehaviour
{
	public List<MoustacheMusicTrack> Tracks;
	public AudioSource MusicAudioSource;
	public MoustacheAudioFade FadeHelper;

	private int[] PlaytrackSet;
	private int CurrentPlaygroundTrack;
	/// <summary>
	/// Set while more than 5 s remain, so the end check acts once per pass through a track's last 5
	/// s.
	/// </summary>
	private bool EnableCheck = false;
	private bool Disabled = false;
	/// <summary>
	/// Lets the first approach to the end pass, so each playground track plays through twice before
	/// switching.
	/// </summary>
	private bool FirstLoopDone = false;

	public MusicTrack CurrentTrack { get; set; } = new MusicTrack();
	private AsyncOperationHandle<AudioClip> CurrentTrackAsyncOperationHandle;
	private MusicTrack LoadedTrack; // The track whose clip MusicAudioSource holds.
	[System.Serializable]
	public class MoustacheMusicTrack
	{
		public string Clip;
		public float Volume = 1;
	}

	private void Reset()
	{
		Tracks = new List<MoustacheMusicTrack>
		{ new MoustacheMusicTrack() };
	}

	public void MarkAsPersistent()
	{
		DontDestroyOnLoad(gameObject);
	}
	public void SwitchAudioClip(int TrackInput, bool CurrentFadeOut, float CurrentFadeOutDuration, bool NewFadeIn, float NewFadeInDuration, bool LoopInput)
	{

		if (CurrentFadeOut)
		{
			if (NewFadeIn)
			{
				// The new clip starts after a delay equal to the fade-out duration, so it begins
				// as the fade ends. Its fade-in is started by the finish action, after the track's
				// volume has been applied.
				PlayTrack(TrackInput, LoopInput, CurrentFadeOutDuration, () => { FadeHelper.InitiateFade(NewFadeInDuration, true, null); });
				FadeHelper.InitiateFade(CurrentFadeOutDuration, false, null);
			}
			else
			{
				PlayTrack(TrackInput, LoopInput, CurrentFadeOutDuration, null);
				FadeHelper.InitiateFade(CurrentFadeOutDuration, false, null);
			}
		}
		else
		{
			if (NewFadeIn)
			{
				// Without a fade-out, the current clip is cut at once before the new one fades in.
				MusicAudioSource.Stop();
				PlayTrack(TrackInput, LoopInput, 0, () => { FadeHelper.InitiateFade(NewFadeInDuration, true, null); });
			}
			else
			{
				PlayTrack(TrackInput, LoopInput, 0, null);
			}
		}
	}
	void PlayTrack(int Track, bool Loop, float Delay, UnityAction FinishAction)
	{
		CurrentTrack = new MusicTrack
		{
			TrackIndex = Track,
			Progress = 0,
			Looped = Loop,
		};
		if (Persist.Music.gameObject.activeSelf)
			StartCoroutine(LoadClipAddressable(CurrentTrack, Delay, FinishAction));
	}
	IEnumerator LoadClipAddressable(MusicTrack MusicTrackInput, float DelayInput, UnityAction FinishActionInput)
	{
		MoustacheMusicTrack TrackSettings = Tracks[MusicTrackInput.TrackIndex];
		float StartLoad = Time.unscaledTime;
		AsyncOperationHandle<AudioClip> AudioClipHandle = Addressables.LoadAssetAsync<AudioClip>(TrackSettings.Clip);
		yield return AudioClipHandle;
		if (AudioClipHandle.Status == AsyncOperationStatus.Succeeded)
		{
			// Only the part of the delay not already used by loading is waited: a 5 s delay with a
			// 1.2 s load waits 3.8 s, and a load longer than the delay gives a non-positive wait.
			yield return new WaitForSeconds(DelayInput - (Time.unscaledTime - StartLoad));
			// The handle is invalid before the first successful load, so nothing is released then.
			if (CurrentTrackAsyncOperationHandle.IsValid())
			{
				MusicAudioSource.clip.UnloadAudioData();
				Addressables.Release(CurrentTrackAsyncOperationHandle);
			}
			MusicAudioSource.clip = AudioClipHandle.Result;
			MusicAudioSource.volume = TrackSettings.Volume;
			MusicAudioSource.loop = MusicTrackInput.Looped;
			// Progress is 0 for a fresh track and the saved position when resuming from OnEnable.
			MusicAudioSource.time = MusicTrackInput.Progress;
			MusicAudioSource.Play();
			CurrentTrackAsyncOperationHandle = AudioClipHandle;
			LoadedTrack = MusicTrackInput;
			if (FinishActionInput != null)
				FinishActionInput();
		}
	}
	private void OnDisable()
	{
		// Remembers the position so OnEnable resumes the same track where it stopped. A track still
		// loading or waiting its delay keeps its start, as the source still holds the previous clip.
		if (LoadedTrack == CurrentTrack)
			CurrentTrack.Progress = MusicAudioSource.time;
		Disabled = true;
	}
	private void OnEnable()
	{
		if (Disabled)
		{
			Disabled = false;
			// Resumes with no delay and no fade.
			StartCoroutine(LoadClipAddressable(CurrentTrack, 0, null));
		}
	}

	public void StartPlaygroundMusic(int[] MusicSetInput, int TrackToStartWith)
	{
		PlaytrackSet = MusicSetInput;
		if (MusicAudioSource.isPlaying)
		{
			// A playing track crossfades out over 5 s; otherwise the new track just fades in over
			// 5 s. Looping stays on so LoopUpdate decides when to move on.
			SwitchAudioClip(PlaytrackSet[TrackToStartWith], true, 5, true, 5, true);
		}
		else
		{
			SwitchAudioClip(PlaytrackSet[TrackToStartWith], false, 5, true, 5, true);
		}
		CurrentPlaygroundTrack = TrackToStartWith;
		FirstLoopDone = false;
	}
	public void LoopUpdate()
	{
		if (MusicAudioSource.clip == null)
			return;
		if (MusicAudioSource.clip.length - MusicAudioSource.time <= 5)
		{
			if (EnableCheck == true && PlaytrackSet != null)
			{
				EnableCheck = false;
				if (!FirstLoopDone)
				{
					FirstLoopDone = true;
					return;
				}
				FirstLoopDone = false;
				// Any track other than index 0 leads back to index 0, and index 0 leads to index 1
				// when the set has at least two tracks. For example, starting at index 2 of {7, 3,
				// 9} plays 9, then 7, then 3, then 7 again.
				if (CurrentPlaygroundTrack != 0 || PlaytrackSet.Length < 2)
				{
					Persist.Music.SwitchAudioClip(PlaytrackSet[0], true, 5, true, 5, true);
					CurrentPlaygroundTrack = 0;
				}
				else
				{
					Persist.Music.SwitchAudioClip(PlaytrackSet[1], true, 5, true, 5, true);
					CurrentPlaygroundTrack = 1;
				}
			}
		}
		else
		{
			EnableCheck = true;
		}
	}
	void OnApplicationQuit()
    {
		CloudSaveHelperFunctions.TurnOffPlatformClient();
    }
}
