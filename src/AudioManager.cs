/*
 * Plays background music on one AudioSource and sound effects on a ring of eight. GetInstance
 * creates the manager as a persistent GameObject the first time it finds none. Music volume is
 * bgmVolume times a fade factor times a lowering factor. Update eases both factors with unscaled
 * time, so they keep moving while game time is paused. Update also stops music once a fade-out
 * reaches zero and restarts looping tracks that have ended. Effect clips are cached in _clips by
 * path; music clips are held in ResourcesManager.bgmDic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : BaseSingleton<AudioManager>
{
	private const int SFX_CHANNELS = 8;

	public float bgmVolume = 1f;
	public float sfxVolume = 1f;

	private AudioSource _music;
	private AudioSource[] _sfx;
	private int _nextSfx;
	private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

	private BGMusic _currentMusic;
	private bool _isPlaying;
	private bool _isPaused;
	private bool _isLoop;
	private float _fade = 1f, _fadeTarget = 1f, _fadeSpeed;
	private float _lower = 1f, _lowerTarget = 1f, _lowerSpeed;

	public static new AudioManager GetInstance()
	{
		if (BaseSingleton<AudioManager>.GetInstance() == null)
		{
			GameObject go = new GameObject("[AudioManager]");
			DontDestroyOnLoad(go);
			// Adding the component runs Awake at once, so the audio sources exist before the
			// instance is returned.
			go.AddComponent<AudioManager>();
		}
		return BaseSingleton<AudioManager>.GetInstance();
	}

	protected override void Awake()
	{
		base.Awake();
		_music = gameObject.AddComponent<AudioSource>();
		_sfx = new AudioSource[SFX_CHANNELS];
		for (int i = 0; i < SFX_CHANNELS; i++)
			_sfx[i] = gameObject.AddComponent<AudioSource>();
	}

	public float musicVolume
	{
		get { return bgmVolume * _fade * _lower; }
	}

	public void PlayBGMusic(BGMusic music, bool isLoop = true, float fadeTime = 0f)
	{
		// If the same track is already playing unpaused, only the fade target is reset to full. A
		// new track starts silent when a fade time is given, and at full volume otherwise.
		bool isSame = isMusicPlaying(music);
		if (!isSame)
			_fade = fadeTime > 0f ? 0f : 1f;
		_FadeTo(1f, fadeTime);
		if (isSame)
			return;
		_currentMusic = music;
		_isLoop = isLoop;
		_isPlaying = true;
		_isPaused = false;
		AudioClip clip;
		// A preloaded clip is preferred; otherwise the clip is loaded now without being stored.
		if (!ResourcesManager.GetInstance().bgmDic.TryGetValue(music, out clip))
			clip = _LoadMusic(music.ToString());
		_music.clip = clip;
		_music.Play();
	}

	public void PreloadBGMusic(BGMusic music)
	{
		ResourcesManager.GetInstance().bgmDic[music] = _LoadMusic(music.ToString());
	}

	public void PreloadBattleMusic(string bgmName, string bossBgmName)
	{
		Dictionary<BGMusic, AudioClip> dic = ResourcesManager.GetInstance().bgmDic;
		dic[BGMusic.BATTLE_BGM] = _LoadMusic(string.IsNullOrEmpty(bgmName) ? BGMusic.BATTLE_BGM.ToString() : bgmName);
		dic[BGMusic.BATTLE_BOSS] = _LoadMusic(string.IsNullOrEmpty(bossBgmName) ? BGMusic.BATTLE_BOSS.ToString() : bossBgmName);
	}

	public void StopMusic(float fadeTime)
	{
		// Fades out only while playing; Update calls _Stop when the fade reaches 0.
		if (fadeTime > 0f && _isPlaying)
			_FadeTo(0f, fadeTime);
		else
			_Stop();
	}

	public void PauseMusic()
	{
		_isPaused = true;
		_music.Pause();
	}

	public void ResumeMusic()
	{
		_isPaused = false;
		_music.UnPause();
	}

	public bool isMusicPlaying(BGMusic music)
	{
		return _isPlaying && !_isPaused && _currentMusic == music;
	}

	public void LowerBGMVolume(float ratio, float time)
	{
		_lowerTarget = ratio;
		// The speed is fixed at call time, so the change takes the given time; from 1 to 0.4 over
		// 2 seconds moves 0.3 per second.
		_lowerSpeed = _Speed(_lower, ratio, time);
	}

	public void RestoreBGMVolume(float time)
	{
		LowerBGMVolume(1f, time);
	}

	public void PlaySfx(SFXUI sfx) { _PlaySfx("UI/" + sfx); }
	public void PlaySfx(SFXBattle sfx) { _PlaySfx("Battle/" + sfx); }
	public void PlaySfx(SFXLive2D sfx) { _PlaySfx("Live2D/" + sfx); }

	public void GetLive2DSfxAudioClip(L2DExpression expression, Action<AudioClip> callback)
	{
		callback(_GetClip("Voice/" + expression));
	}

	void Update()
	{
		_fade = Mathf.MoveTowards(_fade, _fadeTarget, _fadeSpeed * Time.unscaledDeltaTime);
		_lower = Mathf.MoveTowards(_lower, _lowerTarget, _lowerSpeed * Time.unscaledDeltaTime);
		_music.volume = musicVolume;
		foreach (AudioSource source in _sfx)
			source.volume = sfxVolume;
		if (!_isPlaying || _isPaused)
			return;
		// A finished fade-out triggers this stop; because of the early return above, a paused
		// track is not stopped here.
		if (_fadeTarget == 0f && _fade == 0f)
			_Stop();
		else if (!_music.isPlaying)
		{
			if (_isLoop)
				_music.Play();
			else
				_isPlaying = false;
		}
	}

	private void _Stop()
	{
		_isPlaying = false;
		_music.Stop();
		_music.clip = null;
	}

	private void _FadeTo(float target, float time)
	{
		_fadeTarget = target;
		_fadeSpeed = _Speed(_fade, target, time);
	}

	private static float _Speed(float from, float to, float time)
	{
		// A time of zero gives infinite speed, so MoveTowards reaches the target on the next
		// Update.
		return time > 0f ? Mathf.Abs(to - from) / time : float.PositiveInfinity;
	}

	private void _PlaySfx(string path)
	{
		AudioClip clip = _GetClip(path);
		// A clip that is silenced or missing is still cached by _GetClip, but nothing plays.
		if (sfxVolume <= 0f || clip == null)
			return;
		AudioSource source = _sfx[_nextSfx];
		// Round robin: the ninth effect reuses channel 0 and cuts off whatever it was playing.
		_nextSfx = (_nextSfx + 1) % SFX_CHANNELS;
		source.clip = clip;
		source.Play();
	}

	// not kept in _clips: ResourcesManager.bgmDic releases it
	private static AudioClip _LoadMusic(string name)
	{
		return Resources.Load<AudioClip>("Sound/BGM/" + name);
	}

	private AudioClip _GetClip(string path)
	{
		AudioClip clip;
		if (!_clips.TryGetValue(path, out clip))
		{
			clip = Resources.Load<AudioClip>("Sound/" + path);
			// A missing clip is cached as null, so Resources.Load is not called again for that
			// path.
			_clips[path] = clip;
		}
		return clip;
	}
}
