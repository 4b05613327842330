/*
 * Persistent UI singleton for the title and in-game panels. It toggles the settings, store and
 * chat panels from the keyboard and shows warnings, including a message left in WarningMessage
 * before a scene reload. It also changes the resolution and returns to the title by shutting the
 * network runner down and reloading the scene.
 */
using System;
using Dig_Dirvers;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [Header("SubPanels")] 
    public GameObject WaitingPanel;
    public GameObject WarningPanel;
    public GameObject SettingPanel;
    public Toggle ChatOnOffToggle;
    public TMP_Text WarningComment_TMP;

    
    [Header("InGame_Panel")] 
    public GameObject InGamePanel;
    public GameObject GameStart_Obj;
    public Button GameStart_Btn;
    public TMP_Text GameTimer;
    public TMP_Text RoomName_TMP;
    public GameObject Comment_TMP;
    
    
    
    
    [Header("InGame_Panel_ChatSystem")]
    public GameObject ChatSystem;
    public TMP_InputField Chat_InputField;
    public TMP_Text Chat_Body;
    public string LocalPlayerName;


    [Header("InGame_Panel_StoreSystem")] 
    public GameObject StoreSystem;

    [Header("EndGame_Panel")] 
    public GameObject EndGamePanel;
    public GameObject ReStartBtn;
    public TMP_Text WinnerTeam_TMP;
    public TMP_Text ScoreComment_TMP;

    [Header("Skills")]
    public string[] Skill_Names;
    public string[] Skill_Explanations;
    public Sprite[] Skill_imgs;
    
    /// <summary>
    /// Found in Awake so the game start button can call InGameStart.
    /// </summary>
    public GameLogic GL;
    private static UIManager instance;

    /// <summary>
    /// When no instance exists yet, a new empty GameObject with this component is created and kept
    /// across scene loads.
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject("UIManager");
                instance = obj.AddComponent<UIManager>();
                DontDestroyOnLoad(obj);
            }

            return instance;
        }
    }
    

    /// <summary>
    /// The first UIManager keeps itself across loads and later copies destroy themselves. Because
    /// BackTitle and TitleMenu destroy the old instance before reloading, the reloaded scene's
    /// UIManager becomes the new instance.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            GL = FindObjectOfType<GameLogic>();
            GameStart_Btn.onClick.AddListener(GL.InGameStart);
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // Escape toggles the settings panel every frame it is pressed.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnOffSettingPanel();
        }

        // The store key is ignored while the chat input field is enabled, so typing B in chat does
        // not open the store.
        if (Input.GetKeyDown(KeyCode.B) && !Chat_InputField.enabled)
        {
            OnOffStorePanel();
        }

        // While the toggle is on, chat is hidden and its input is disabled; turning it off shows
        // chat again but leaves the input's enabled state unchanged.
        if (ChatOnOffToggle.isOn)
        {
            Chat_InputField.enabled = false;
            ChatSystem.SetActive(false);
        }
        else
        {
            ChatSystem.SetActive(true);
        }
    }

    public void OnWarningPanel(string warningComment)
    {
        // Resets the time scale first so the panel responds even if the game was paused.
        Time.timeScale = 1f;
        Instance.WarningPanel.SetActive(true);
        Instance.WarningComment_TMP.text = warningComment;
    }

    void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable so a destroyed manager is not called
        // on later scene loads.
        SceneManager.sceneLoaded += OnWarningMessage;
    }
    void OnWarningMessage(Scene scene, LoadSceneMode mode)
    {
        // The flag is cleared after the message is shown, so each message appears once.
        if (WarningMessage.Instance.isPrintMessage == true)
        {
            string warningmessage = WarningMessage.Instance.Message;
            Instance.OnWarningPanel(warningmessage);
            WarningMessage.Instance.isPrintMessage = false;
        }
    }
    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnWarningMessage;
    }

    
    

    public void SetResolution(int targetResolution)
    {
        // Options 0 to 2 are fixed windowed sizes; for example, 1 gives 1366x768 in a window.
        // Option 3 is fullscreen at the monitor's current resolution.
        switch (targetResolution)
        {
            case 0: Screen.SetResolution(1920, 1080, false);
                break;
            case 1: Screen.SetResolution(1366, 768, false);
                break;
            case 2: Screen.SetResolution(1280, 720, false);
                break;
            case 3:
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height,
                    true);
                break;
            default: Debug.LogWarning("Invalid resolution option.");
                break;
        }

    }

    public void SoundMute()
    {
        // Only the slider values are set to 0; the actual volume change is left to whatever reacts
        // to those sliders.
        AudioManager.Instance.BGM_Slider.value = 0;
        AudioManager.Instance.playeSFX_Slider.value = 0;
    }

    public void OnOffSettingPanel()
    {
        if (SettingPanel.activeSelf)
        {
            SettingPanel.SetActive(false);
        }
        else
        {
            if (SettingPanel.activeSelf == false)
            {
                //클릭으로 인풋필드 포커스가 에바임.. 해결할 수 있는 방법이 없는듯.
                Chat_InputField.DeactivateInputField();
                Chat_InputField.enabled = false;
                SettingPanel.SetActive(true);
            }
        }
    }

    public void OnOffStorePanel()
    {
        if (StoreSystem.activeSelf)
        {
            StoreSystem.SetActive(false);
        }
        else
        {
            if (StoreSystem.activeSelf == false)
            {
                StoreSystem.SetActive(true);
            }
        }
    }

    

    public async void BackTitle()
    {
        // Without a running network session, the button only closes the settings panel.
        NetworkRunner runnerInstance = FindObjectOfType<NetworkRunner>();
        if (runnerInstance == null)
        {
            SettingPanel.SetActive(false);
        }
        else
        {
            // The persistent managers are destroyed before the reload so fresh copies come from
            // the reloaded scene.
            Destroy(Instance.gameObject);
            Destroy(AudioManager.Instance.gameObject);
            // Waits for the runner to finish shutting down before the time scale is reset and the
            // scene is reloaded.
            await runnerInstance.Shutdown(true, ShutdownReason.Ok, false);
            Time.timeScale = 1f;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
    public void ExitGame()
    {
        Application.Quit();
    }
}
