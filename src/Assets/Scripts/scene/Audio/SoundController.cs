/*
 * Keeps one scene-wide audio player that maps named sounds, ambient loops and music tracks to
 * AudioSource components and plays them according to the sound and music settings. Awake builds
 * the name lookups and asks the default ambient sound and music track to play. Only once the UI
 * reports initialization does it subscribe to user, group and setting changes and apply the mixer
 * volumes. Ambient and music each keep one current source that is stopped before another starts,
 * while a one-shot sound plays on its own source without stopping the others.
 */
namespace scene.audio {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Audio;
	using drataVio.core;
	using drataVio.models;
	using drataVio.models.types;
	using scene.ui;
	
	public class SoundController : MonoBehaviour {
		
		/// <summary>
		/// Mixer attenuation in decibels used as silence; -80 dB is the lowest level a Unity
		/// AudioMixer parameter accepts.
		/// </summary>
		public const float VOLUME_OFF = -80;
		
		public AudioSource soundSource;
		public AudioSource ambientSource;
		public AudioSource musicSource;
		public AudioMixer master;
		
		/// <summary>
		/// Each GameObject name becomes a lookup key, so names must be unique within an array or
		/// Awake throws on Dictionary.Add.
		/// </summary>
		public AudioSource[] soundSources;
		public AudioSource[] ambientSources;
		public AudioSource[] musicSources;
		
		/// <summary>
		/// Null until Awake finishes; the static Play methods do nothing while it is null.
		/// </summary>
		private static SoundController _instance = null;
		
		private Dictionary<string, AudioSource> _soundByName;
		private Dictionary<string, AudioSource> _ambientByName;
		private Dictionary<string, AudioSource> _musicByName;
		
		private AudioSource _currentAmbient;
		private AudioSource _currentMusic;
		
		
		void Awake() {
			TranslateAudioSources(soundSources, ref _soundByName);
			TranslateAudioSources(ambientSources, ref _ambientByName);
			TranslateAudioSources(musicSources, ref _musicByName);
			
			// Runs at once if the UI is already initialized, otherwise after the first user
			// update, so the mixer keeps its authored levels until then.
			UiController.InitializedEvent += delegate {
				ChangeEventSource<Group>.Changed += OnGroupChanged;
				ChangeEventSource<User>.Changed += OnUserChanged;
				Settings.SOUND.Changed += OnSoundSettingChanged;
				Settings.MUSIC.Changed += OnMusicSettingChanged;
				
				SetChannelVolumes();
			};
			
			// Every array must have at least one element; the first entry serves as the current
			// source so the first switch has something to stop.
			_currentAmbient = ambientSources[0];
			_currentMusic = musicSources[0];
			
			_instance = this;
			
			AmbientSound.DEFAULT.Play();
			MusicTrack.DEFAULT.Play();
		}
		
		/// <summary>
		/// ref is needed because the method is static and replaces the caller's dictionary with a
		/// new one.
		/// </summary>
		private static void TranslateAudioSources(AudioSource[] origin, ref Dictionary<string, AudioSource> target) {
			target = new Dictionary<string, AudioSource>(origin.Length);
			foreach (AudioSource source in origin) {
				target.Add(source.name, source);
			}
		}
		
		/// <summary>
		/// Sound and ambient share one switch at 0 dB, and enabled music sits lower at -8 dB.
		/// </summary>
		private void SetChannelVolumes() {
			if (Settings.SOUND.IsEnabled()) {
				master.SetFloat("soundVol", 0);
				master.SetFloat("ambientVol", 0);
			}
			else {
				master.SetFloat("soundVol", VOLUME_OFF);
				master.SetFloat("ambientVol", VOLUME_OFF);
			}
			
			if (Settings.MUSIC.IsEnabled()) {
				master.SetFloat("musicVol", -8);
			}
			else {
				master.SetFloat("musicVol", VOLUME_OFF);
			}
		}
		
		public static void PlaySound(Sound sound) {
			if (_instance != null && Settings.SOUND.IsEnabled()) {
				_instance.DoPlaySound(sound);
			}
		}
		
		private void DoPlaySound(Sound sound) {
			// Throws KeyNotFoundException when no source is named sound.name.
			AudioSource source = _soundByName[sound.name];
			source.Play();
		}
		
		public static void PlayAmbient(AmbientSound ambient) {
			if (_instance != null && Settings.SOUND.IsEnabled()) {
				_instance.DoPlayAmbient(ambient);
			}
		}
		
		private void DoPlayAmbient(AmbientSound ambient) {
			// Switching to the source already playing stops it and restarts it from the beginning.
			_currentAmbient.Stop();
			_currentAmbient = _ambientByName[ambient.name];
			_currentAmbient.Play();
		}
		
		public static void PlayMusic(MusicTrack track) {
			if (_instance != null && Settings.MUSIC.IsEnabled()) {
				_instance.DoPlayMusic(track);
			}
		}
		
		private void DoPlayMusic(MusicTrack track) {
			_currentMusic.Stop();
			_currentMusic = _instance._musicByName[track.name];
			_currentMusic.Play();
		}
		
		/// <summary>
		/// A null Old means the first user snapshot, which plays nothing. After that, a coin change
		/// in either direction plays COINS_SPENT, and a rise in unread messages also plays
		/// NEW_MESSAGE, so both can sound in one update.
		/// </summary>
		public void OnUserChanged(object sender, ChangedArgs<User> args) {
			if (args.Old == null) {
				return;
			}
			else if (args.Now.coin != args.Old.coin) {
				Sound.COINS_SPENT.Play();
			}
			
			if (args.Now.numUnreadMessages > args.Old.numUnreadMessages) {
				Sound.NEW_MESSAGE.Play();
			}
		}
		
		public void OnGroupChanged(object sender, ChangedArgs<Group> args) {
			if (args.Old == null) {
				return;
			}
			else if (args.Now.numUnreadMessages > args.Old.numUnreadMessages) {
				Sound.NEW_MESSAGE.Play();
			}
		}
		
		/// <summary>
		/// Disabling stops the ambientSource and soundSource fields, not the current entries of the
		/// arrays, and then silences the channels through the mixer.
		/// </summary>
		public void OnSoundSettingChanged(bool isEnabled) {
			if (isEnabled) {
				AmbientSound.DEFAULT.Play();
			}
			else {
				ambientSource.Stop();
				soundSource.Stop();
			}
			
			SetChannelVolumes();
		}
		
		public void OnMusicSettingChanged(bool isEnabled) {
			if (isEnabled) {
				MusicTrack.DEFAULT.Play();
			}
			else {
				musicSource.Stop();
			}
			
			SetChannelVolumes();
		}
		
		public void PlayButtonClickSound() {
			Sound.BUTTON.Play();
		}
	}
}
