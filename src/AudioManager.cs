/*
 * Keeps one background-music player that lasts across scenes. The first instance to wake becomes
 * the shared singleton and later copies destroy their object. On wake it finds its own
 * AudioSource, loads the first background clip and plays it. Each frame the two sliders set the
 * music volume and the volume of every listed player source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;

    public AudioListener audioListener;

    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                // AudioManager라는 이름의 오브젝트를 만들고 AudioManager 컴포넌트를 추가합니다.
                GameObject newObject = new GameObject("AudioManager");
                instance = newObject.AddComponent<AudioManager>();
                // 씬 전환 시에도 이 오브젝트가 파괴되지 않도록 설정합니다.
                DontDestroyOnLoad(newObject);
            }

            return instance;
        }
    }

    private AudioSource audioSource_BGM;

    public List<AudioSource> audioSource_PlayerList;

    public AudioClip[] backGroundMusics;


    public AudioClip[] player_SFX;


    public GameObject SoundPanel;
    public Slider BGM_Slider;
    public Slider playeSFX_Slider;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        audioSource_BGM = gameObject.GetComponent<AudioSource>();
        audioListener = gameObject.GetComponent<AudioListener>();
        audioSource_BGM.clip = backGroundMusics[0];
        audioSource_BGM.Play();


    }

    private void Update()
    {
        // Volumes are set again every frame, so a volume set on these sources elsewhere lasts only
        // until the next Update.
        audioSource_BGM.volume = BGM_Slider.value;

        // Null entries, such as destroyed sources, are skipped but stay in the list.
        for (int i = 0; i < audioSource_PlayerList.Count; i++)
        {
            if (audioSource_PlayerList[i] != null)
            {
                audioSource_PlayerList[i].volume = playeSFX_Slider.value;
            }
        }
    }

    /// <summary>
    /// Swaps the clip and starts it from the beginning; a null clip keeps the current music
    /// playing.
    /// </summary>
    public void PlayAudio(AudioClip clip)
    {
        if (audioSource_BGM != null && clip != null)
        {
            audioSource_BGM.clip = clip;
            audioSource_BGM.Play();
        }
    }

    public void PauseAudio()
    {
        if (audioSource_BGM != null)
        {
            audioSource_BGM.Pause();
        }
    }

    public void StopAudio()
    {
        if (audioSource_BGM != null)
        {
            audioSource_BGM.Stop();
        }
    }

    public void SetLoop(bool isLoop)
    {
        if (audioSource_BGM != null)
        {
            audioSource_BGM.loop = isLoop;
        }
    }

    /// <summary>
    /// Toggles on activeSelf, so a panel hidden only by an inactive parent still counts as shown
    /// and is switched off.
    /// </summary>
    public void SoundPanelOnOff()
    {
        if (SoundPanel.activeSelf)
        {
            SoundPanel.SetActive(false);
        }
        else
        {
            SoundPanel.SetActive(true);
        }
    }
}
