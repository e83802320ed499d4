/*
 * A single MonoBehaviour instance plays all music and sound effects through SoundManager and
 * stores volumes and mute flags in PlayerPrefs. Awake claims the static Instance, subscribes to
 * scene loads and restores saved settings; Start then loads turret shot clips chosen on the player
 * controller. Each scene load picks a music clip by scene name. Turret shots are throttled per
 * clip, and enemy walk loops are reference-counted per unit type so one looping source serves many
 * walkers. Every volume or toggle change is written back to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using DigitalRuby.SoundManagerNamespace;

public class SoundControl : MonoBehaviour {

	public static SoundControl Instance;

	public AudioSource[] SoundAudioSources;

	[SerializeField]
	private AudioClip[] TurretsShootingSources;

	[SerializeField]
	private AudioClip[] EnemiesShootingSources;

	[SerializeField]
	private AudioSource[] EnemiesWalkingSources;

	[SerializeField]
	private AudioClip[] EnemiesDeathSources;

	public AudioSource[] BattleSources;

	private float musicVolume;
	public float MusicVolume
	{
		get
		{
			return musicVolume;
		}
	}
	private float soundVolume;
	public float SoundVolume
	{
		get
		{
			return soundVolume;
		}
	}

	/// <summary>
	/// Starts true, but Awake replaces both flags with the saved values.
	/// </summary>
	private bool musicIsOff = true;
	public bool MusicIsOff {
		get {
			return musicIsOff;
		}
	}
	private bool soundIsOff = true;
	public bool SoundIsOff {
		get {
			return soundIsOff;
		}
	}

	private string sceneName;

	public AudioSource mainMusicSource;
	public GameObject mainMusicSourceObject;

	private int[] shootingcounts = new int[8];

	/// <summary>
	/// Keyed by source, holding the value PlayOneShotSoundManaged returned for that source; it is
	/// passed back when the previous shot on that source is stopped.
	/// </summary>
	Dictionary<AudioSource, float> TurretSourcesVolume = new Dictionary<AudioSource, float>();
	/// <summary>
	/// Keyed by clip, holding the realtimeSinceStartup of its last play, used for the 0.05 s
	/// throttle.
	/// </summary>
	Dictionary<AudioClip, float> TurretSourcesTiming = new Dictionary<AudioClip, float>();

	private void Awake()
	{
		// Only the first instance registers. A later one leaves Instance and the sceneLoaded
		// handler untouched, and its OnDestroy returns early.
		if (Instance == null) {
			Debug.Log ("SOUND CONTROL SET");
			SoundControl.Instance = this;

			SceneManager.sceneLoaded += OnSceneLoaded;
			sceneName = SceneManager.GetActiveScene().name;

			LoadSettings();

			for (int i = 0; i < shootingcounts.Length; i++) {
				shootingcounts [i] = 0;
			}
		}
	}

	void Start()
	{
		LoadTurretSounds ();
	}

	/// <summary>
	/// Slot i holds the clip for turret id (i+1)*10, e.g. id 30 uses slot 2. Loading stops at the
	/// first unresearched id, so that slot and every later one stay null and those turrets play
	/// nothing.
	/// </summary>
	public void LoadTurretSounds()
	{
		TurretsShootingSources = new AudioClip[8];
		for (int i = 0; i < 7; i++){
			int turretId = (i + 1) * 10;
			if (!PlayerController.Instance.turretIsResearched [turretId]) {
				break;
			}

			int choosenVariant = PlayerController.Instance.choosenTurets [i];
			TurretsShootingSources [i] = Resources.Load ("Sounds/RT_sounds/turrets/" + i + "/shot/" + choosenVariant)as AudioClip;
			Debug.Log(TurretsShootingSources [i] == null);
		}
	}

	/// <summary>
	/// Index i is an enemy type. Types with a count of zero or less are skipped and keep null
	/// clips, which the play methods ignore. The walk clip goes onto the existing walking source
	/// for that type rather than into an array.
	/// </summary>
	public void LoadEnemySounds(int[] enemyAppearence)
	{
		EnemiesShootingSources = new AudioClip[enemyAppearence.Length];
		EnemiesDeathSources = new  AudioClip[enemyAppearence.Length];

		for (int i = 0; i < enemyAppearence.Length; i++) {
			if (enemyAppearence [i] <= 0) {
				continue;
			}

			EnemiesShootingSources [i] = Resources.Load ("Sounds/RT_sounds/enemies/" + i + "/shot") as AudioClip;
			EnemiesWalkingSources [i].clip = Resources.Load ("Sounds/RT_sounds/enemies/" + i + "/walk") as AudioClip;
			EnemiesDeathSources [i] = Resources.Load ("Sounds/RT_sounds/enemies/" + i + "/die") as AudioClip;
		}
	}

	void OnDestroy()
	{
		if (SoundControl.Instance != this) {
			return;
		}
		SoundControl.Instance = null;
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
		
	/// <summary>
	/// Creates the music source on first use and unloads the previous clip before loading the next
	/// one. In the "StartGame" scene, level 666 gets the survival track and any other level the
	/// campaign track; every other scene gets the main menu track.
	/// </summary>
	AudioSource GetMainMusic()
	{
		if (mainMusicSource == null) {
			mainMusicSource = mainMusicSourceObject.AddComponent<AudioSource>();
		}
		Resources.UnloadAsset (mainMusicSource.clip);

		if (sceneName == "StartGame") {
			if (PlayerController.Instance.CurrentLevel == 666) {
				mainMusicSource.clip = Resources.Load ("Music/survival")as AudioClip;
			} else {
				mainMusicSource.clip = Resources.Load ("Music/campaign")as AudioClip;
			}
		} else {
			mainMusicSource.clip = Resources.Load ("Music/mainmenu")as AudioClip;
		}

		return mainMusicSource;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Must be set before GetMainMusic, which picks the clip by this name.
		sceneName = scene.name;
		GetMainMusic ();
		if (!musicIsOff) {
			SoundManager.PlayLoopingMusic (mainMusicSource, 1f, 0.8f, false);
		}
	}

	public void PlayTurretShootSound(int _turrID, AudioSource AS)
	{
		if (soundIsOff) {
			return;
		}

		// Integer division maps ids 10..80 to slots 0..7, e.g. 70 / 10 - 1 = 6.
		int turretType = _turrID / 10;
		turretType--;

		AudioClip clipToPlay = TurretsShootingSources [turretType];
		if (clipToPlay != null) {
			float lastShootTime = 0f;

			if (TurretSourcesTiming.TryGetValue (clipToPlay, out lastShootTime)) {
				// A clip played less than 0.05 s ago is dropped, so many turrets of one type
				// firing together produce one shot sound.
				if (lastShootTime + 0.05f > Time.realtimeSinceStartup) {
					return;
				}
			} else {
				TurretSourcesTiming.Add(clipToPlay, 0f);
			}

			float V = 0f;
			if (TurretSourcesVolume.TryGetValue (AS, out V)) {
				AS.StopOneShotSoundManaged(clipToPlay, V);
			} else {
				// The 0 stored here is only a placeholder; the real value replaces it a few lines
				// below.
				TurretSourcesVolume.Add(AS, V);
			}
			V = AS.PlayOneShotSoundManaged (clipToPlay, 1f);
			TurretSourcesTiming [clipToPlay] = Time.realtimeSinceStartup;
			TurretSourcesVolume [AS] = V;
		}
	}

	public void PlayEnemyShootSound(int unitID, AudioSource AS)
	{
		if (soundIsOff) {
			return;
		}

		AudioClip clipToPlay = EnemiesShootingSources [unitID];

		if (clipToPlay != null) {
			AS.PlayOneShotSoundManaged (clipToPlay, 0.8f);
		}
	}

	public void PlayEnemyDieSound(int unitID, AudioSource AS)
	{
		if (soundIsOff) {
			return;
		}

		AudioClip clipToPlay = EnemiesDeathSources [unitID];

		if (clipToPlay != null) {
			AS.PlayOneShotSoundManaged (clipToPlay, 0.6f);
		}
	}

	Dictionary<int, List<int>> TheWalkingCount = new Dictionary<int, List<int>> ();
	/// <summary>
	/// gID identifies one walker within unit type unitID. Repeated calls for the same walker are
	/// ignored. The looping source starts only when the first walker of that type is added.
	/// </summary>
	public void PlayEnemyWalkSound(int unitID, int gID)
	{
		List<int> walkingIds;
		if (!TheWalkingCount.TryGetValue (unitID, out walkingIds)) {
			walkingIds = new List<int> ();
			TheWalkingCount.Add (unitID, walkingIds);
		}
		if (walkingIds.Contains (gID)) {
			return;
		}
		walkingIds.Add (gID);

		if (walkingIds.Count == 1) {
			AudioSource AS = EnemiesWalkingSources[unitID];
			AS.PlayLoopingSoundManaged (0.3f);
		}
	}
	/// <summary>
	/// The loop stops only after the last walker of that type is removed, and the type's entry is
	/// then dropped. Unknown types are ignored.
	/// </summary>
	public void StopEnemyWalkSound(int unitID, int gID)
	{
		List<int> walkingIds;
		if (!TheWalkingCount.TryGetValue (unitID, out walkingIds)) {
			return;
		}
		walkingIds.Remove (gID);

		if (walkingIds.Count > 0) {
			return;
		}
		TheWalkingCount.Remove (unitID);
		AudioSource AS = EnemiesWalkingSources [unitID];
		if (AS.loop) {
			AS.StopLoopingSoundManaged ();
		}
	}
	/// <summary>
	/// Clears every walker count so later walk calls start the loops again from an empty state.
	/// </summary>
	public void StopLoopingSounds()
	{
		TheWalkingCount.Clear ();
		foreach (AudioSource source in EnemiesWalkingSources) {
			source.StopLoopingSoundManaged ();
		}
	}

	/// <summary>
	/// Static, so it works through Instance, which must already be set.
	/// </summary>
	public static void Pause()
	{
		foreach (AudioSource source in Instance.EnemiesWalkingSources) {
			source.Pause ();
		}
	}

	public static void UnPause()
	{
		foreach (AudioSource source in Instance.EnemiesWalkingSources) {
			source.UnPause ();
		}
	}

	public void PlayBattleSounds(SoundsType _soundType)
	{
		if (soundIsOff) {
			return;
		}

		switch (_soundType) {
		case SoundsType.RocketExplodeSound:
			BattleSources [0].PlayOneShotSoundManaged(BattleSources [0].clip);
			break;
		case SoundsType.FirstEnemySound:
			BattleSources [1].PlayOneShotSoundManaged(BattleSources [1].clip);
			break;
		case SoundsType.WinSound:
			BattleSources [2].PlayOneShotSoundManaged(BattleSources [2].clip);
			break;
		case SoundsType.LooseSound:
			BattleSources [3].PlayOneShotSoundManaged(BattleSources [3].clip);
			break;
		case SoundsType.TurretDeathSound:
			BattleSources [4].PlayOneShotSoundManaged(BattleSources [4].clip);
			break;
		case SoundsType.GeneratorEnergyCollectSound:
			// This case calls Unity's PlayOneShot directly at 0.7 volume instead of the managed
			// call.
			BattleSources [5].PlayOneShot(BattleSources [5].clip, 0.7f);
			break;
		case SoundsType.SetTurretOnFieldSound:
			BattleSources [6].PlayOneShotSoundManaged(BattleSources [6].clip);
			break;
		default:
			Debug.Log("No relevant sound");
			break;
		}
	}

	public void PlayUISounds(SoundsType _soundType)
	{
		if (soundIsOff) {
			return;
		}

		switch (_soundType) {
		case SoundsType.BaseClick:
			SoundAudioSources [0].PlayOneShotSoundManaged(SoundAudioSources [0].clip);
			break;
		case SoundsType.MainButtonsClick:
			SoundAudioSources [1].PlayOneShotSoundManaged(SoundAudioSources [1].clip);
			break;
		case SoundsType.NewLevel:
			SoundAudioSources [2].PlayOneShotSoundManaged(SoundAudioSources [2].clip);
			break;
		case SoundsType.ShopBuy:
			SoundAudioSources [3].PlayOneShotSoundManaged(SoundAudioSources [3].clip);
			break;
		case SoundsType.TaskRefuse:
			SoundAudioSources [4].PlayOneShotSoundManaged(SoundAudioSources [4].clip);
			break;
		case SoundsType.TutorInfo:
			SoundAudioSources [5].PlayOneShotSoundManaged(SoundAudioSources [5].clip);
			break;
		default:
			Debug.Log("No relevant sound");
			break;
		}
	}

	/// <summary>
	/// Crossing zero also flips the mute flag: 0.5 to 0 mutes, and 0 to 0.4 unmutes. Moving between
	/// two non-zero values leaves the flag alone.
	/// </summary>
	public void SoundVolumeChanged (float _value)
	{
		if (this.soundVolume != _value) {
			if (this.soundVolume == 0 || _value == 0) {
				SoundToggleChanged (_value == 0);
			}
		}
		this.soundVolume = _value;
		ApplyVolume ();
	}

	public void MusicVolumeChanged (float _value)
	{
		if (this.musicVolume != _value) {
			if (this.musicVolume == 0 || _value == 0) {
				// The music the toggle starts takes SoundManager's volume: set it first, not 0.
				SoundManager.MusicVolume = _value;
				MusicToggleChanged (_value == 0);
			}
		}
		this.musicVolume = _value;
		ApplyVolume ();
	}

	/// <summary>
	/// The argument becomes the off flag directly, so passing true silences sound effects.
	/// </summary>
	public void SoundToggleChanged(bool toogleIsOn)
	{
		this.soundIsOff = toogleIsOn;
		ApplySoundToggle ();
	}

	/// <summary>
	/// True stops the main music and false starts it. The new state is saved either way.
	/// </summary>
	public void MusicToggleChanged(bool toogleIsOn)
	{
		this.musicIsOff = toogleIsOn;
		ApplyMusicToggle ();
	}

	/// <summary>
	/// Writes only the stored defaults. The fields and SoundManager keep their current values until
	/// LoadSettings runs again.
	/// </summary>
	public void ResetSettings()
	{
		PlayerPrefs.SetFloat ("SM_SoundVolume", 1f);
		PlayerPrefs.SetFloat ("SM_MusicVolume", 1f);

		PlayerPrefs.SetInt ("SM_SoundIsOff", 0);
		PlayerPrefs.SetInt ("SM_MusicIsOff", 0);
	}

	#region LOAD-SAVE SETTINGS

	private void SaveSettings()
	{
		PlayerPrefs.SetFloat ("SM_SoundVolume", this.soundVolume);
		PlayerPrefs.SetFloat ("SM_MusicVolume", this.musicVolume);

		// PlayerPrefs has no bool type, so flags are stored as 1 for off and 0 for on.
		int musicOff = musicIsOff == true ? 1 : 0;
		int soundOff = soundIsOff == true ? 1 : 0;

		PlayerPrefs.SetInt ("SM_SoundIsOff", soundOff);
		PlayerPrefs.SetInt ("SM_MusicIsOff", musicOff);
	}

	private void LoadSettings()
	{
		soundVolume = PlayerPrefs.GetFloat ("SM_SoundVolume", 1f);
		musicVolume = PlayerPrefs.GetFloat ("SM_MusicVolume", 1f);
		int isOff = PlayerPrefs.GetInt ("SM_SoundIsOff", 0);
		// Only a stored 1 means off, so a missing key or any other value leaves sound on.
		soundIsOff = isOff == 1 ? true : false;
		Debug.Log (soundIsOff);

		isOff = PlayerPrefs.GetInt ("SM_MusicIsOff", 0);
		musicIsOff = isOff == 1 ? true : false;
		Debug.Log (musicIsOff);

		// Each Apply call also saves, so this writes the loaded values straight back.
		ApplyVolume ();
		ApplyMusicToggle ();
		ApplySoundToggle ();
	}

	private void ApplyVolume()
	{
		SoundManager.SoundVolume = this.soundVolume;
		SoundManager.MusicVolume = this.musicVolume;
		SaveSettings ();
	}

	private void ApplyMusicToggle()
	{
		if (this.musicIsOff == false) {
			// Loads the scene's clip on demand if no clip has been assigned yet.
			if (mainMusicSource.clip == null) {
				GetMainMusic ();
			}
			mainMusicSource.PlayLoopingMusicManaged (1f, 0.8f, false);
		} else {
			SoundManager.StopLoopingMusic (mainMusicSource);
		}
		SaveSettings ();
	}

	private void ApplySoundToggle()
	{
		SaveSettings ();
	}

	#endregion
}
