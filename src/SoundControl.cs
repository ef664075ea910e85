/*
 * Owns one background AudioSource and a pool of ten effect sources on a persistent object
 * registered as GameDataManager.Instance.m_cSoundControl. InitSoundList loads one clip per
 * PlayAudioName name from Resources/Music over successive frames, then notifies the handler. After
 * that, playback finds clips by name. Effects are throttled per name and skipped when the
 * EffectSound preference is nonzero. Background music plays only when the BGM preference is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PritaDor;

public class SoundControl : MonoBehaviour 
{
	public enum PlayAudioName
	{
		BGM_1,
		BGM_2,
		BGM_3,
		BGM_4,
		BGM_5,
		
		SFX_1,
		SFX_2,
		SFX_3,
		SFX_4,
		SFX_5,
		SFX_6,
		SFX_7,
		SFX_8,
		SFX_9,
		SFX_10,
		SFX_11,
		SFX_12,
		SFX_13,
		SFX_14,
		SFX_15,
		SFX_16,
		SFX_17,
		SFX_18,
		SFX_19,
		SFX_20,
		SFX_21,
		SFX_22,
		SFX_23,
		SFX_24,
		SFX_25,
		SFX_26,
		SFX_27,
		SFX_28,
		SFX_29,
		SFX_30,
		SFX_31,
		SFX_32,
		SFX_33,
		SFX_34,
		SFX_35,
		SFX_36,
		SFX_37,
		SFX_38,
		SFX_39,
		SFX_40,
		SFX_41,
		SFX_42,
		SFX_43,
		SFX_44,
		SFX_45,
		SFX_46,
		SFX_47,
		SFX_48,
		SFX_49,
		SFX_50,
	};
		
	private const int m_iEffectAudioCount = 10;	
	
	private float[] LastPlayTime;
	
	public AudioSource m_BGAudioSource;
	public List<AudioSource> m_EffectAudioSource;
	
	public List<AudioClip> AudioList 	= new List<AudioClip>();
	
	public AudioClip TitleEffect;			
	public AudioClip TitleIntro;
	
	public Font m_Font;
		
	public void Awake()
	{
		GameDataManager.Instance.m_cSoundControl = this;
		DontDestroyOnLoad(gameObject);
		
		// One timestamp slot per enum member, indexed by the member's int value, for
		// CheckLastPlayTime.
		LastPlayTime = new float[System.Enum.GetValues(typeof(PlayAudioName)).Length];		
		
		m_EffectAudioSource = new List<AudioSource>();
		// The pool size sets how many effects can overlap. An eleventh concurrent request is
		// dropped with a warning.
		for(int i =0 ; i < m_iEffectAudioCount; i++)
		{
			m_EffectAudioSource.Add(gameObject.AddComponent<AudioSource>());
		}
	}

	public void InitSoundList(MIEventHandler<ResultEventArgs> eventHandler)
	{
		StartCoroutine(LoadAudioSound(eventHandler));
	}

	IEnumerator LoadAudioSound(MIEventHandler<ResultEventArgs> eventHandler)
	{
		string[] SoundList = System.Enum.GetNames(typeof(PlayAudioName));
		
		for(int i=0;i<SoundList.Length;i++)
		{
			// BGM_1 is skipped, so AudioList is one shorter than the enum; clips are looked up by name.
			if(SoundList[i] == "BGM_1")
			{
				continue;
			}
			// Yielding before each load spreads the Resources.Load calls over frames, one clip per
			// frame.
			yield return null;
			
			AudioClip ac = (Resources.Load("Music/" + SoundList[i], typeof(AudioClip)) as AudioClip);
			
			// If a clip is missing from Resources/Music, ac is null and this line throws, so the
			// coroutine stops and the handler is never called.
			ac.name =  SoundList[i].ToString();
			
			AudioList.Add(ac);			
		}

		eventHandler(new ResultEventArgs(true), null);
	}
	
	public AudioClip GetAudioSource(PlayAudioName Name)
	{
		// Looks clips up by name, so it is unaffected by the skipped BGM_1.
		return AudioList.Find(m => m.name == Name.ToString());
	}
	
	private void PlayEffectAudioClip(int audioName)
	{
		// 0 means on. GetInt returns 0 for a missing key, so effects are on by default.
		if(PlayerPrefs.GetInt("EffectSound").Equals(0))
		{
			// Each GetUnPlayAudioSource call rescans the pool, but it returns the same idle source
			// each time because nothing starts playing until Play().
			if(GetUnPlayAudioSource() != null)
			{
				GetUnPlayAudioSource().loop = false;
				
				GetUnPlayAudioSource().clip = GetAudioClip(audioName);
				GetUnPlayAudioSource().Play();			
			}
			else
			{
				Debug.LogWarning("Audio Clip not enough");
			}
		}		
	}
	
	private void PlayEffectAudioClip(int audioName,bool isLooping)
	{
		if(PlayerPrefs.GetInt("EffectSound").Equals(0))
		{
			if(GetUnPlayAudioSource() != null)
			{
				if(isLooping)
				{
					GetUnPlayAudioSource().loop = isLooping;
				}
				else
				{
					GetUnPlayAudioSource().loop = false;					
				}
				
				// SFX_46 plays the inspector-assigned TitleEffect clip instead of the loaded one.
				if(audioName == (int)PlayAudioName.SFX_46)
					GetUnPlayAudioSource().clip = TitleEffect;
				else
					GetUnPlayAudioSource().clip = GetAudioClip(audioName);
				GetUnPlayAudioSource().Play();			
			}
			else
			{
				Debug.LogWarning("Audio Clip not enough");
			}
		}
	}
	
	private void StopEffectAudioClip(int audioName)
	{
		for(int i =0; i < m_EffectAudioSource.Count; i++)
		{					
			// Stops every pool source that is playing this clip, so overlapping copies stop
			// together.
			if(m_EffectAudioSource[i].isPlaying && m_EffectAudioSource[i].clip == GetAudioClip(audioName))
			{
				m_EffectAudioSource[i].Stop();
			}
		}
		
		GetAudioClip(audioName);
	}
	
	/// <summary>
	/// Returns the first idle source in pool order, or null when all ten are busy.
	/// </summary>
	private AudioSource GetUnPlayAudioSource()
	{
		AudioSource ads = null;
		for(int i =0; i < m_EffectAudioSource.Count; i++)
		{
			if(!m_EffectAudioSource[i].isPlaying)
			{
				ads = m_EffectAudioSource[i];
				break;
			}
		}
		return ads;
	}
	
	/// <summary>
	/// The clip and loop are set even when the BGM preference is off, so MuteBGM(false) can later
	/// start the right track.
	/// </summary>
	private void PlayBGAudioClip(int audioName)
	{
		m_BGAudioSource.clip = GetAudioClip(audioName);
		m_BGAudioSource.loop = true;
		
		if(PlayerPrefs.GetInt("BGM").Equals(0))
			m_BGAudioSource.Play();
	}
	
	public void StartBGAudio(PlayAudioName audioName)
	{
		PlayBGAudioClip( System.Convert.ToInt32(audioName) );
	}
	
	public void StopBGAudio( )
	{
		m_BGAudioSource.Stop();
	}
	
	public void StartEffectAudio(PlayAudioName audioName, bool IsLooping = false)
	{
		if(CheckLastPlayTime(audioName))
		{
			PlayEffectAudioClip(System.Convert.ToInt32(audioName),IsLooping);
		}
	}
	
	public void StopEffectAudio(PlayAudioName audioName)
	{
		StopEffectAudioClip(System.Convert.ToInt32(audioName));
	}
	
	public bool CheckLastPlayTime(PlayAudioName audioName)
	{
		int intAnimName = (int)audioName;
		
		// Allows each sound at most once per 0.1 s. With the last play at 4.95 and Time.time at
		// 5.00, the gap is 0.05, so the call is rejected and 4.95 stays stored. Slots start at 0,
		// so nothing passes during the first 0.1 s.
		if(Time.time - LastPlayTime[intAnimName] > 0.1F)
		{
			LastPlayTime[intAnimName]= Time.time;
			return true;
		}	
		return false;
	}
	
	private AudioClip GetAudioClip(int m_AudioName)
	{
		try
		{
			// Returns null instead of throwing when the clip is not in the list.
			return GetAudioSource((PlayAudioName)m_AudioName);
		}
		catch(System.Exception)
		{
			return null;
		}
	}
	
	public void OnDestroy()
	{
		Destroy(m_BGAudioSource);
		m_BGAudioSource = null;
		
		
		m_EffectAudioSource.Clear();
		AudioList.Clear();
	}
	
	public void Play3DAudio(ref AudioSource Asr, PlayAudioName AudioName)
	{
		AudioClip ac = GetAudioSource(AudioName);
		Asr.clip = ac;
		Asr.Play();
	}
	
	/// <summary>
	/// Reuses or adds a source on obj, with volume falling linearly from full at distance 0 to
	/// silence at m_fMaxDistance.
	/// </summary>
	public AudioSource CheckAudioSource(ref GameObject obj, float m_fMaxDistance)
	{
		AudioSource aso = obj.GetComponent<AudioSource>();
		if(aso == null)
		{
			aso = obj.AddComponent<AudioSource>();
		}
		
		aso.minDistance = 0.0F;
		aso.maxDistance = m_fMaxDistance;
		aso.rolloffMode = AudioRolloffMode.Linear;
		aso.playOnAwake = false;
		
		return aso;
	}
	
	public void MuteBGM(bool mute)
	{
		if(mute)
		{
			m_BGAudioSource.Stop();
		}
		else
		{
			m_BGAudioSource.Play();
		}
	}
	
	public void MuteEffectSound(bool mute)
	{
		for(int i=0;i < m_EffectAudioSource.Count;i++)
		{
			// Muting changes only the volume, not the EffectSound preference, so effects still
			// start but play silently.
			m_EffectAudioSource[i].volume = mute ? 0 : 1;
		}
	}
	
	public void PlayTitileIntro()
	{
		// If all ten sources are busy, this is null and the next line throws.
		AudioSource ass = GetUnPlayAudioSource();
		ass.clip = TitleIntro;
		
		ass.Play();
		
		StartCoroutine(PlayAudio(ass));
	}
	
	IEnumerator PlayAudio(AudioSource ss)
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1F);
			
			if(!ss.isPlaying)
			{
				StartBGAudio(PlayAudioName.BGM_1);
				break;
			}
		}
	}
	
	public void GetSoundState()
	{
		// Device state 1 sets both preferences to 0 (on), and state 0 sets both to 1 (off). Any
		// other value leaves them unchanged.
		if(DeviceManager.Instance.GetSoundState() == 1)
		{
			PlayerPrefs.SetInt("BGM",0);
			PlayerPrefs.SetInt("EffectSound",0);
		}
		else if(DeviceManager.Instance.GetSoundState() == 0)
		{
			PlayerPrefs.SetInt("BGM",1);
			PlayerPrefs.SetInt("EffectSound",1);	
		}
	}
}
