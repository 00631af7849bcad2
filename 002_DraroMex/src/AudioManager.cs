/*
 * Plays background music and sound effects loaded from Resources through one instance exposed as
 * Instance, which is set in Start. Music uses the AudioSource on the same object. Effect clips are
 * cached by name, at most kMaxCachedSoundNum of them, and the clip with the oldest timestamp is
 * unloaded to make room. Both enable flags are saved to PlayerPrefs, and a track requested while
 * music is off is remembered for when it is turned back on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Britero.Core;

public class AudioManager : MonoBehaviour {
	private const int kMaxCachedSoundNum = 10;

	public const string PREF_AUDIO_ENABLE_BGM = "EnableBGM";
	public const string PREF_AUDIO_ENABLE_SFX = "EnableSFX";
	
	public static AudioManager Instance {
		get;
		private set;
	}
	
	private AudioSource m_bgmSource;
	
	private string m_currentBgmName;
	private string m_currentBgmNameNotPlay;
	
	private Dictionary<string, ClipCell> m_soundEffectCache = new Dictionary<string, ClipCell>();
	
	private bool m_isEnableBgm = true;
	private bool m_isEnableSfx = true;
	public bool IsEnableBgm {
		get {
			return m_isEnableBgm;
		}
		set {
			m_isEnableBgm = value;
			// A clip still on the source is played again, ignoring any name saved while music was
			// off; only with no clip is the saved name loaded. Clearing m_currentBgmName when
			// turning off makes the next PlayBGM reload even the same track.
			if (m_isEnableBgm) {
				if (m_bgmSource.clip != null) {
					m_bgmSource.Play();
				} else {
					PlayBGM(m_currentBgmNameNotPlay);
				}
				PlayerPrefs.SetInt(PREF_AUDIO_ENABLE_BGM, 1);
			} else {
				if (m_bgmSource.clip != null) {
					m_bgmSource.Pause();
				}
				m_currentBgmName = null;
				PlayerPrefs.SetInt(PREF_AUDIO_ENABLE_BGM, 0);
			}
		}
	}
	public bool IsEnableSfx {
		get {
			return m_isEnableSfx;
		}
		set {
			m_isEnableSfx = value;
			PlayerPrefs.SetInt(PREF_AUDIO_ENABLE_SFX, m_isEnableSfx ? 1 : 0);
		}
	}
	
	void Awake() {
		m_bgmSource = gameObject.GetComponent<AudioSource>();
	}

	void Start () {
		Instance = this;
		
		// Both default to 1, so music and effects are on at first launch; setting through the
		// properties rewrites the prefs and needs m_bgmSource from Awake.
		IsEnableBgm =  PlayerPrefs.GetInt(PREF_AUDIO_ENABLE_BGM, 1) == 1;
		IsEnableSfx =  PlayerPrefs.GetInt(PREF_AUDIO_ENABLE_SFX, 1) == 1;
	}
	
	public void UnloadAllSoundEffects() {
		foreach (KeyValuePair<string, ClipCell> entry in m_soundEffectCache) {
			Resources.UnloadAsset(entry.Value.clip);
		}
		m_soundEffectCache.Clear();
	}
	
	/// <summary>
	/// Evicts before adding, so the cache never goes past 10 entries; a missing clip is logged and
	/// not cached. The timestamp moves on every call, but PlaySoundEffect only loads on a miss, so
	/// eviction follows the last load, not the last play.
	/// </summary>
	public void LoadSoundEffect(string sfxName) {
		if (!m_soundEffectCache.ContainsKey(sfxName)) {
			if (m_soundEffectCache.Count >= kMaxCachedSoundNum) {
				UnloadOldestSoundEffect();
			}
			AudioClip clip = Resources.Load<AudioClip>("audio/sfx/" + sfxName);
			if (clip == null) {
				GameUtils.LogError("Sound effect " + sfxName + " don't exits!");
				return;
			}
			m_soundEffectCache[sfxName] = new ClipCell(clip);
		}
		// Update time stamp
		m_soundEffectCache[sfxName].timeStamp = Watch.Instance.TimeStamp;
	}
	
	/// <summary>
	/// Picks the entry with the smallest timestamp; an empty cache does nothing.
	/// </summary>
	public void UnloadOldestSoundEffect() {
		long toPurgeTimeStamp = long.MaxValue;
		string toPurgeSfxName = null;
		foreach (KeyValuePair<string, ClipCell> entry in m_soundEffectCache) {
			ClipCell cell = entry.Value;
			if (cell.timeStamp < toPurgeTimeStamp) {
				toPurgeSfxName = entry.Key;
				toPurgeTimeStamp = cell.timeStamp;
			}
		}
		if (toPurgeSfxName != null) {
			ClipCell toPurgeCell = m_soundEffectCache[toPurgeSfxName];
			Resources.UnloadAsset(toPurgeCell.clip);
			m_soundEffectCache.Remove(toPurgeSfxName);
			GameUtils.Log("Unload sound effect " + toPurgeSfxName);
		}
	}

	public void PlaySoundEffect(string sfxName) {
		if (!IsEnableSfx) return;
		if (!m_soundEffectCache.ContainsKey(sfxName)) {
			LoadSoundEffect(sfxName);
			if (!m_soundEffectCache.ContainsKey(sfxName)) return;
		}
		AudioSource.PlayClipAtPoint(m_soundEffectCache[sfxName].clip, Vector3.zero);
	}
	
	/// <summary>
	/// A name equal to the current track does nothing; the previous clip is unloaded only after the
	/// new one is assigned.
	/// </summary>
	public void PlayBGM(string bgmName) {
		if (bgmName == null) {
			return;
		}
		if (!IsEnableBgm) {
			// 關掉時記錄下背景音樂
			m_currentBgmNameNotPlay = bgmName;
			return;
		}
		if (bgmName != m_currentBgmName) {
			AudioClip originalClip = m_bgmSource.clip;
			m_bgmSource.clip = Resources.Load<AudioClip>("audio/bgm/" + bgmName);
			m_currentBgmName = bgmName;
			if (originalClip != null) {
				Resources.UnloadAsset(originalClip);
			}
			m_bgmSource.Play();
		}
	}
	
	public void PlaySoundMissile() {
		// Integer Range excludes the upper bound, giving missile1-2, gun01-04, explosion1-4,
		// bullet1-2 and vox1-5.
		PlaySoundEffect("missile" + UnityEngine.Random.Range(1, 3));
	}
	
	public void PlaySoundGun() {
		PlaySoundEffect("gun0" + UnityEngine.Random.Range(1, 5));
	}
	
	public void PlaySoundExplode() {
		PlaySoundEffect("explosion" + UnityEngine.Random.Range(1, 5));
	}
	
	public void PlaySoundBullet() {
		PlaySoundEffect("bullet" + UnityEngine.Random.Range(1, 3));
	}
	
	/// <summary>
	/// A rating of 5 or more plays purple, 4 plays blue, and anything lower plays green.
	/// </summary>
	public void PlaySoundGetFighter(int rating) {
		if (rating >= 5) {
			PlaySoundEffect("ui/get_purple");
		} else if (rating == 4) {
			PlaySoundEffect("ui/get_blue");
		} else {
			PlaySoundEffect("ui/get_green");
		}
	}

	public void PlayVox() {
		PlaySoundEffect("vox/vox" + UnityEngine.Random.Range(1, 6));
	}
}
