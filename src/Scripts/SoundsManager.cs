/*
 * Central audio controller that owns named AudioSource children, loads per-scene clip sets from
 * Resources, and fades volumes with DOTween. Start binds the sources and resets the mixer.
 * InitData receives the transform the listener follows and picks clips by
 * GameSceneManager.loadingSceneID. It then calls BGMClipTime, which reads LevelManager.curLevel,
 * so LevelManager must already exist with curLevel set. The UpdateData_ methods keep the listener
 * on that transform every frame, and UpdateData_02 also switches between music sections cut from
 * one clip. CrossFade records the source it fades in as preBGM, and the later switches fade that
 * source out.
 */
using UnityEngine;
using DG.Tweening;

public class SoundsManager : MonoBehaviour 
{
	public static SoundsManager _instance;
	
	/// <summary>
	/// Gates only the narrator and story fades in StopGameplaySounds; the nature sound is faded
	/// regardless.
	/// </summary>
	public bool canStop; 

	/// <summary>
	/// The attribute hides only defaultBGM; the sources below stay visible in the inspector.
	/// </summary>
	[HideInInspector]
	public AudioSource defaultBGM;
	/// <summary>
	/// The source most recently faded in by CrossFade. It is null after Start, so the first
	/// crossfade has nothing to fade out.
	/// </summary>
	public AudioSource preBGM;
	public AudioSource levelBGM;
	public AudioSource levelBGM_01;
	public AudioSource levelBGM_02;
	public AudioSource natureSound;
	public AudioSource actionSFX;
	public AudioSource systemSFX;
	public AudioSource narratorVoice;
	public AudioSource storyVoice;
	public AudioSource actionVoice;
	/// <summary>
	/// The level music clip as it stood at the end of InitData. Section clips are cut from it, and
	/// the end-of-section check in UpdateData_02 uses its length.
	/// </summary>
	public AudioClip bgmClip;
	public AudioClip[] narratorVoiceClips;
	public AudioClip[] storyVoiceClips;
	public AudioClip[] actionVoiceClips;
	public AudioClip[] actionSFXClips;
	public AudioClip[] natureSoundClips;
	public AudioClip[] systemSFXClips;

	public UnityEngine.Audio.AudioMixer audioMixer_01;

	private Transform defaultListener;
	public Transform followTr;

	/// <summary>
	/// Section boundaries in seconds. Only BGMClipTime allocates this array: two entries for level
	/// 2 and one for level 5.
	/// </summary>
	private float[] eventTime;

	public bool isPlayingStoryVoice;

	void Awake()
	{
		_instance = this;
	}
	
	void Start () 
	{
		canStop = true;
		// Children are looked up by name, so renaming one makes Find return null and the following
		// GetComponent call fail.
		defaultListener = transform.Find("DefaultListener");

		Transform _sound = transform.Find("Sounds");

		defaultBGM = _sound.Find("DefaultBGM").GetComponent<AudioSource>();
		// The as cast yields null if the asset is missing or is not an AudioClip.
		defaultBGM.clip = Resources.Load("Sounds/BGM_0") as AudioClip;

		levelBGM = _sound.Find("BGM").GetComponent<AudioSource>();
		levelBGM_01 = _sound.Find("BGM_01").GetComponent<AudioSource>();
		levelBGM_02 = _sound.Find("BGM_02").GetComponent<AudioSource>();
		actionSFX = _sound.Find("ActionSFX").GetComponent<AudioSource>();
		systemSFX = _sound.Find("SystemSFX").GetComponent<AudioSource>();
		narratorVoice = _sound.Find("Narrator").GetComponent<AudioSource>();
		storyVoice = _sound.Find("StoryVoice").GetComponent<AudioSource>();
		actionVoice = _sound.Find("ActionVoice").GetComponent<AudioSource>();
		natureSound = _sound.Find("NatureSound").GetComponent<AudioSource>();

		natureSoundClips = new AudioClip[2];
		natureSoundClips[0] = Resources.Load("Sounds/Nature_0_0") as AudioClip;
		natureSoundClips[1] = Resources.Load("Sounds/Nature_0_1") as AudioClip;

		preBGM = null;

		audioMixer_01 = Resources.Load("Sounds/SFX/BGM") as UnityEngine.Audio.AudioMixer;

		// This call needs the mixer loaded on the line above, because it writes the mixer's cutoff
		// and volume parameters.
		CloseSettingWindowSFX();
	}

	public void InitData(Transform _tr)
	{
		followTr = _tr;
		
		// Scene 2 loads nothing, so every clip array keeps its previous contents.
		if(GameSceneManager._instance.loadingSceneID == 2)
		{
		}
		else if(GameSceneManager._instance.loadingSceneID == 3)
		{
			// This branch sets only looping and leaves levelBGM.clip as it already was.
			levelBGM.loop = true;

			narratorVoiceClips = new AudioClip[2];
			narratorVoiceClips[0] = Resources.Load("Sounds/Level1/Chapter1Start") as AudioClip;
			narratorVoiceClips[1] = Resources.Load("Sounds/Level1/Chapter1End") as AudioClip;

			storyVoiceClips = new AudioClip[20];
			storyVoiceClips[0] = Resources.Load("Sounds/Level1/1_0_0") as AudioClip;
			storyVoiceClips[1] = Resources.Load("Sounds/Level1/1_1_0") as AudioClip;
			storyVoiceClips[2] = Resources.Load("Sounds/Level1/1_2_0") as AudioClip;
			storyVoiceClips[3] = Resources.Load("Sounds/Level1/1_3_0") as AudioClip;
			storyVoiceClips[4] = Resources.Load("Sounds/Level1/1_4_0") as AudioClip;
			storyVoiceClips[5] = Resources.Load("Sounds/Level1/1_5_0") as AudioClip;
			storyVoiceClips[6] = Resources.Load("Sounds/Level1/1_6_0") as AudioClip;
			storyVoiceClips[7] = Resources.Load("Sounds/Level1/1_7_0") as AudioClip;
			storyVoiceClips[8] = Resources.Load("Sounds/Level1/1_8_0") as AudioClip;
			storyVoiceClips[9] = Resources.Load("Sounds/Level1/1_9_0") as AudioClip;
			storyVoiceClips[10] = Resources.Load("Sounds/Level1/1_10_0") as AudioClip;
			storyVoiceClips[11] = Resources.Load("Sounds/Level1/1_11_0") as AudioClip;
			storyVoiceClips[12] = Resources.Load("Sounds/Level1/1_12_0") as AudioClip;
			storyVoiceClips[13] = Resources.Load("Sounds/Level1/1_13_0") as AudioClip;
			storyVoiceClips[14] = Resources.Load("Sounds/Level1/1_14_0") as AudioClip;
			storyVoiceClips[15] = Resources.Load("Sounds/Level1/1_15_0") as AudioClip;
			storyVoiceClips[16] = Resources.Load("Sounds/Level1/1_16_0") as AudioClip;
			storyVoiceClips[17] = Resources.Load("Sounds/Level1/1_17_0") as AudioClip;
			storyVoiceClips[18] = Resources.Load("Sounds/Level1/1_18_0") as AudioClip;
			storyVoiceClips[19] = Resources.Load("Sounds/Level1/1_19_0") as AudioClip;

			actionVoiceClips = new AudioClip[4];
			actionVoiceClips[0] = Resources.Load("Sounds/Level2/FairyVoice_0_1") as AudioClip;
			actionVoiceClips[1] = Resources.Load("Sounds/Level2/FairyVoice_1_1") as AudioClip;
			actionVoiceClips[2] = Resources.Load("Sounds/Level3/GoblinVoice_0_0") as AudioClip;
			actionVoiceClips[3] = Resources.Load("Sounds/Level3/GoblinVoice_1_0") as AudioClip;

			// The array has three slots, but only indices 0 and 1 are filled here.
			actionSFXClips = new AudioClip[3];
			actionSFXClips[0] = Resources.Load("Sounds/SFX/ActionSFX_0") as AudioClip;
			actionSFXClips[1] = Resources.Load("Sounds/SFX/ActionSFX_1") as AudioClip;

			systemSFXClips = new AudioClip[1];
			systemSFXClips[0] = Resources.Load("Sounds/Notice") as AudioClip;
		}
		else if(GameSceneManager._instance.loadingSceneID == 4)
		{
			levelBGM.clip = Resources.Load("Sounds/BGM_1") as AudioClip;
			levelBGM.loop = false;
			
			narratorVoiceClips = new AudioClip[2];
			narratorVoiceClips[0] = Resources.Load("Sounds/Level2/Chapter2Start") as AudioClip;
			narratorVoiceClips[1] = Resources.Load("Sounds/Level2/Chapter2End") as AudioClip;
			
			storyVoiceClips = new AudioClip[5];
			storyVoiceClips[0] = Resources.Load("Sounds/Level2/2_0_0") as AudioClip;
			storyVoiceClips[1] = Resources.Load("Sounds/Level2/2_1_0") as AudioClip;
			storyVoiceClips[2] = Resources.Load("Sounds/Level2/2_2_0") as AudioClip;
			storyVoiceClips[3] = Resources.Load("Sounds/Level2/2_3_0") as AudioClip;
			storyVoiceClips[4] = Resources.Load("Sounds/Level2/2_4_0") as AudioClip;

			actionVoiceClips = new AudioClip[4];
			actionVoiceClips[0] = Resources.Load("Sounds/Level2/FairyVoice_0_0") as AudioClip;
			actionVoiceClips[1] = Resources.Load("Sounds/Level2/FairyVoice_0_1") as AudioClip;
			actionVoiceClips[2] = Resources.Load("Sounds/Level2/FairyVoice_1_0") as AudioClip;
			actionVoiceClips[3] = Resources.Load("Sounds/Level2/FairyVoice_1_1") as AudioClip;

			actionSFXClips = new AudioClip[2];
			actionSFXClips[0] = Resources.Load("Sounds/SFX/ActionSFX_0") as AudioClip;
			actionSFXClips[1] = Resources.Load("Sounds/SFX/ActionSFX_1") as AudioClip;
		}
		else if(GameSceneManager._instance.loadingSceneID == 5)
		{
			levelBGM.clip = Resources.Load("Sounds/BGM_2") as AudioClip;
			levelBGM.loop = true;
			
			narratorVoiceClips = new AudioClip[2];
			narratorVoiceClips[0] = Resources.Load("Sounds/Level3/Chapter3Start") as AudioClip;
			narratorVoiceClips[1] = Resources.Load("Sounds/Level3/Chapter3End") as AudioClip;
			
			storyVoiceClips = new AudioClip[3];
			storyVoiceClips[0] = Resources.Load("Sounds/Level3/3_0_0") as AudioClip;
			storyVoiceClips[1] = Resources.Load("Sounds/Level3/3_1_0") as AudioClip;
			storyVoiceClips[2] = Resources.Load("Sounds/Level3/3_1_1") as AudioClip;

			actionVoiceClips = new AudioClip[2];
			actionVoiceClips[0] = Resources.Load("Sounds/Level3/GoblinVoice_0_0") as AudioClip;
			actionVoiceClips[1] = Resources.Load("Sounds/Level3/GoblinVoice_1_0") as AudioClip;
			
			actionSFXClips = new AudioClip[2];
			actionSFXClips[0] = Resources.Load("Sounds/SFX/ActionSFX_0") as AudioClip;
			actionSFXClips[1] = Resources.Load("Sounds/SFX/ActionSFX_1") as AudioClip;
		}
		else if(GameSceneManager._instance.loadingSceneID == 6)
		{
			levelBGM.clip = Resources.Load("Sounds/BGM_3") as AudioClip;
			levelBGM.loop = true;
			
			narratorVoiceClips = new AudioClip[2];
			narratorVoiceClips[0] = Resources.Load("Sounds/Level4/Chapter4Start") as AudioClip;
			narratorVoiceClips[1] = Resources.Load("Sounds/Level4/Chapter4End") as AudioClip;
			
			storyVoiceClips = new AudioClip[2];
			storyVoiceClips[0] = Resources.Load("Sounds/Level4/4_0_0") as AudioClip;
			storyVoiceClips[1] = Resources.Load("Sounds/Level4/4_1_0") as AudioClip;

			actionVoiceClips = new AudioClip[4];
			actionVoiceClips[0] = Resources.Load("Sounds/Level4/FairyVoice_0_0") as AudioClip;
			actionVoiceClips[1] = Resources.Load("Sounds/Level4/FairyVoice_0_1") as AudioClip;
			actionVoiceClips[2] = Resources.Load("Sounds/Level4/GoblinVoice_0_0") as AudioClip;
			actionVoiceClips[3] = Resources.Load("Sounds/Level4/GoblinVoice_0_1") as AudioClip;
			
			actionSFXClips = new AudioClip[2];
			actionSFXClips[0] = Resources.Load("Sounds/SFX/ActionSFX_0") as AudioClip;
			actionSFXClips[1] = Resources.Load("Sounds/SFX/ActionSFX_1") as AudioClip;
		}
		else if(GameSceneManager._instance.loadingSceneID == 7)
		{
			levelBGM.clip = Resources.Load("Sounds/BGM_1") as AudioClip;
			levelBGM.loop = true;

			// Scene 7 gives curLevel 5, so BGMClipTime later cuts storyVoiceClips[0] from this
			// clip starting at 5 seconds.
			levelBGM_01.clip = Resources.Load("Sounds/Level3/3_0_0") as AudioClip;
			
			narratorVoiceClips = new AudioClip[2];
			narratorVoiceClips[0] = Resources.Load("Sounds/Level5/Chapter5Start") as AudioClip;
			narratorVoiceClips[1] = Resources.Load("Sounds/Level5/Chapter5End") as AudioClip;
			
			storyVoiceClips = new AudioClip[10];
			// Index 0 is left empty here, and BGMClipTime fills it for level 5.
			storyVoiceClips[1] = Resources.Load("Sounds/Level5/5_0_0") as AudioClip;
			storyVoiceClips[2] = Resources.Load("Sounds/Level5/5_1_0") as AudioClip;
			storyVoiceClips[3] = Resources.Load("Sounds/Level5/5_2_0") as AudioClip;
			storyVoiceClips[4] = Resources.Load("Sounds/Level5/5_3_0") as AudioClip;
			storyVoiceClips[5] = Resources.Load("Sounds/Level5/5_4_0") as AudioClip;
			storyVoiceClips[6] = Resources.Load("Sounds/Level5/5_5_0") as AudioClip;
			storyVoiceClips[7] = Resources.Load("Sounds/Level5/5_6_0") as AudioClip;
			storyVoiceClips[8] = Resources.Load("Sounds/Level5/5_7_0") as AudioClip;
			storyVoiceClips[9] = Resources.Load("Sounds/Level2/FairyVoice_0_0") as AudioClip;

			actionVoiceClips = new AudioClip[4];
			actionVoiceClips[0] = Resources.Load("Sounds/Level2/FairyVoice_0_1") as AudioClip;
			actionVoiceClips[1] = Resources.Load("Sounds/Level2/FairyVoice_1_1") as AudioClip;
			actionVoiceClips[2] = Resources.Load("Sounds/Level3/GoblinVoice_0_0") as AudioClip;
			actionVoiceClips[3] = Resources.Load("Sounds/Level3/GoblinVoice_1_0") as AudioClip;
			
			actionSFXClips = new AudioClip[2];
			actionSFXClips[0] = Resources.Load("Sounds/SFX/ActionSFX_0") as AudioClip;
			actionSFXClips[1] = Resources.Load("Sounds/SFX/ActionSFX_1") as AudioClip;
		}

		// The first narrator clip plays only when the narrator source already holds a clip and the
		// scene is past 2.
		if(narratorVoice.clip != null && GameSceneManager._instance.loadingSceneID > 2)
		{
			PlaySound(narratorVoice, narratorVoiceClips[0]);
		}

		// This must come before BGMClipTime, which slices bgmClip and reads its length.
		bgmClip = levelBGM.clip;

		BGMClipTime();
	}

	public void UpdateData_01()
	{
		defaultListener.position = followTr.position;
	}

	/// <summary>
	/// Both checks run every frame. The first crossfade sets preBGM to levelBGM_01, so later calls
	/// pass the same source twice and do nothing. For level 2 with a 60 s clip, levelBGM_02 covers
	/// 38.5 to 60 s and lasts 21.5 s. It hands back to levelBGM once its time reaches 60 - 38.5 - 1
	/// = 20.5 s, one second before its end.
	/// </summary>
	public void UpdateData_02()
	{
		defaultListener.position = followTr.position;

		if(levelBGM.isPlaying && !levelBGM_01.isPlaying)
		{
			if(levelBGM.time >= eventTime[0])
			{
				CrossFade(preBGM, levelBGM_01, 0f, 1f, .4f, .2f);
			}
		}

		if(!levelBGM.isPlaying && levelBGM_02.isPlaying)
		{
			if(levelBGM_02.time >= bgmClip.length - eventTime[1] - 1f)
			{
				CrossFade(preBGM, levelBGM, 0f, 1f, .4f, .2f);
			}
		}
	}

	public void UpdateData_03()
	{
		defaultListener.position = followTr.position;
	}

	public void UpdateData_04()
	{
		defaultListener.position = followTr.position;
	}

	public void UpdateData_05()
	{
		defaultListener.position = followTr.position;
	}

	public void FadeInNatureSound()
	{
		// The integer Range excludes its maximum, so this picks index 0 or 1.
		PlaySound(natureSound, natureSoundClips[UnityEngine.Random.Range(0, 2)]);
		DOTween.To(()=>natureSound.volume, x=>natureSound.volume=x, 1f, 2f);
	}

	/// <summary>
	/// Lowers the nature sound to half volume over 2 seconds so it sits under the music.
	/// </summary>
	public void NatureMixBGM()
	{
		DOTween.To(()=>natureSound.volume, x=>natureSound.volume=x, 0.5f, 2f);
	}

	public void FadeOutNatureSound()
	{
		DOTween.To(()=>natureSound.volume, x=>natureSound.volume=x, 0f, 2f);
	}

	public void PlaySound(AudioSource _as, AudioClip _clip)
	{
		_as.clip = _clip;
		startPlaySound(_as);
	}

	/// <summary>
	/// Does nothing when both arguments are the same source, including both null. The fade-in
	/// source starts playing if needed, tweens to _invol over _intime, and becomes preBGM. A
	/// fade-out to 0 stops its source when the tween completes. Any other fade-out target starts
	/// after a 2 second delay and leaves the source playing.
	/// </summary>
	public void CrossFade(AudioSource _fadeout, AudioSource _fadein, float _outvol, float _invol, float _outtime, float _intime)
	{
		if(_fadeout != _fadein)
		{
			if(_fadein != null)
			{
				if(!_fadein.isPlaying)
				{
					_fadein.Play();
				}
				
				DOTween.To(()=>_fadein.volume, x=> _fadein.volume = x, _invol, _intime);
				preBGM = _fadein;
			}

			if(_fadeout != null)
			{
				if(_outvol == 0)
				{
					DOTween.To(()=>_fadeout.volume, x=> _fadeout.volume = x, _outvol, _outtime).OnComplete(()=>
		            {
						StopPlaySound(_fadeout);
		            });
				}
				else
				{
					DOTween.To(()=>_fadeout.volume, x=> _fadeout.volume = x, _outvol, _outtime).SetDelay(2f);
				}
			}
		}
	}

	/// <summary>
	/// Writes the mixer's exposed _cutofflowpass and _volume parameters to 500 and -10.
	/// CloseSettingWindowSFX writes them back to 22000 and 0.
	/// </summary>
	public void OpenSettingWindowSFX()
	{
		audioMixer_01.SetFloat("_cutofflowpass", 500f);
		audioMixer_01.SetFloat("_volume", -10f);
	}

	public void CloseSettingWindowSFX()
	{
		audioMixer_01.SetFloat("_cutofflowpass", 22000f);
		audioMixer_01.SetFloat("_volume", 0f);
	}

	public void StopGameplaySounds()
	{
		if(canStop)
		{
			// Each clip is cleared only after its 0.5 second fade completes, via RemoveClip.
			if(narratorVoice.clip != null)
			{
				DOTween.To(()=>narratorVoice.volume, x=>narratorVoice.volume=x, 0f, 0.5f).OnComplete(()=>
				{
					RemoveClip(narratorVoice);
				});
			}

			if(storyVoice.clip != null)
			{
				DOTween.To(()=>storyVoice.volume, x=>storyVoice.volume=x, 0f, 0.5f).OnComplete(()=>
				{
					RemoveClip(storyVoice);
				});
			}
		}
		
		if(natureSound.clip != null)
		{
			DOTween.To(()=>natureSound.volume, x=>natureSound.volume=x, 0f, 0.5f).OnComplete(()=>
			{
				RemoveClip(natureSound);
			});
		}
	}

	/// <summary>
	/// Restores full volume after the fade to 0 that precedes this call, so a source reused later
	/// is not left silent.
	/// </summary>
	private void RemoveClip(AudioSource _as)
	{
		_as.clip = null;
		_as.volume = 1f;
	}
	
	/// <summary>
	/// Copies the audio between _start and _stop seconds into a new clip. For example, at 44100 Hz,
	/// 13 to 38.5 s gives 25.5 × 44100 = 1124550 sample frames, read from frame 13 × 44100 =
	/// 573300. The buffer holds samples * 2 floats, which is room for two interleaved channels.
	/// </summary>
	private AudioClip CreateBGMClip(float _start, float _stop, string _name, int _offset, AudioClip _al)
	{
		float elementSize = _stop - _start;
		
		int samples = (int)(_al.frequency * elementSize);
		AudioClip newClip = AudioClip.Create(_al.name + _name, samples, _al.channels, _al.frequency, false);
		
		float[] data = new float[samples * 2];
		_al.GetData(data, (int)(_al.frequency * _start));
		newClip.SetData(data, 0);
		
		return newClip;
	}

	private void BGMClipTime()
	{
		// For level 2, the music is cut at 13 s and 38.5 s. levelBGM_01 holds 13 to 38.5 s and
		// levelBGM_02 holds 38.5 s to the end of bgmClip.
		if(LevelManager._instance.curLevel == 2)
		{
			eventTime = new float[2];
			eventTime[0] = 13f;
			eventTime[1] = 38.5f;

			levelBGM_01.clip = CreateBGMClip(eventTime[0], eventTime[1], "_1", 4, bgmClip);
			levelBGM_02.clip = CreateBGMClip(eventTime[1], bgmClip.length, "_2", 4, bgmClip);
		}
		else if(LevelManager._instance.curLevel == 5)
		{
			// For level 5, storyVoiceClips[0] becomes levelBGM_01's clip from 5 s to its end.
			eventTime = new float[1];
			eventTime[0] = 5f;

			storyVoiceClips[0] = CreateBGMClip(eventTime[0], levelBGM_01.clip.length, "_goblinvoice", 4, levelBGM_01.clip);
		}
	}

	private void startPlaySound(AudioSource _as)
	{
		// Volume is reset to 1 before every play, overriding any earlier fade.
		_as.volume = 1f;
		_as.Play();
	}

	private void StopPlaySound(AudioSource _as)
	{
		_as.Stop();
	}
}
