/*
 * Moves a player from the title screen into a networked Fusion session. The host and client
 * buttons first check that the nickname and room name are filled in. StartGame then reuses or
 * creates a NetworkRunner and starts a session named after the room. On success it hides the title
 * panel, opens the in-game panel through UIManager, switches the music and stores the nickname in
 * a static field; on failure it turns the shutdown reason into a warning. OnShutdown sends a
 * client back to a fresh title scene and leaves a message in WarningMessage, which UIManager shows
 * once the reload finishes.
 */
using System;
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Dig_Dirvers
{
    /* 클라이언트구성
     - 게임시작버튼 + HostMode, client모드 + 닉네임(태그) + 방이름
     -> '게임시작' 버튼을 누르면 Waiting 패널이 활성화되고, Host모드는 방이름으로 Room창설, Client모드는 방이름으로 Room참여.
     -> 결과적으로 타이틀 씬에서 인게임씬으로 진입되는 과정.
     */
    public class TitleMenu : MonoBehaviour, INetworkRunnerCallbacks
    {
        [Header("TitlePanel")]
        [SerializeField] private GameObject TitlePanel;
        /// <summary>
        /// Instantiated only when no NetworkRunner already exists in the scene.
        /// </summary>
        [SerializeField] private NetworkRunner _networkRunnerPrefab;
        [SerializeField] private TMP_Text _statusText;
        public TMP_InputField _nickName;
        [SerializeField] private TMP_InputField _roomName;
        /// <summary>
        /// Static, so other scenes and scripts can read the nickname; it is set only after a
        /// session has started successfully.
        /// </summary>
        public static string curNickName;
        
        /// <summary>
        /// Holds the runner that StartGame found or created, so a later call can see whether it is
        /// already running.
        /// </summary>
        private NetworkRunner _runnerInstance;
        public void Awake()
        {
            // Caps the frame rate at 60 for the whole application, not just this scene.
            Application.targetFrameRate = 60;
        }
        
        public void StartGame_HostMode()
        {
            // Both fields must be non-empty before anything starts; text made only of spaces still
            // passes this check.
            if (_nickName.text == "" || _roomName.text == "")
            {
                _statusText.text = "닉네임 & 방 이름을 넣어주세요!";
            }
            else
            {
                StartGame(_roomName.text, GameMode.Host); 
            }
        }
        /// <summary>
        /// Same check as the host button, but it joins the named room instead of creating it.
        /// </summary>
        public void StartGame_ClientMode()
        {
            if (_nickName.text == "" || _roomName.text == "")
            {
                _statusText.text = "닉네임 & 방 이름을 넣어주세요!";
            }
            else
            {
                StartGame(_roomName.text, GameMode.Client);
            }
        }

        public void ExitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Shows the waiting panel before any network work so the player sees progress while the
        /// awaited start runs.
        /// </summary>
        private async void StartGame(string roomName, GameMode gameMode)
        {
            UIManager.Instance.WaitingPanel.SetActive(true);
            _runnerInstance = FindObjectOfType<NetworkRunner>();
            // Callbacks are registered only on a runner created here, so OnShutdown below fires
            // only for runners this menu made.
            if (_runnerInstance == null)
            {
                _runnerInstance = Instantiate(_networkRunnerPrefab);
                _runnerInstance.AddCallbacks(this);
            }
            
            // A runner that is already running is not started a second time; the method returns
            // and the waiting panel stays as it is.
            if (_runnerInstance.IsRunning)
            {
                Debug.LogWarning("NetworkRunner is already running.");
                return;
            }
            
            var activeScene = SceneManager.GetActiveScene();
            // The session is started on the scene that is active now, identified by its build
            // index.
            var sceneRef = SceneRef.FromIndex(activeScene.buildIndex);
            var sceneInfo = new NetworkSceneInfo();
            if (sceneRef.IsValid)
            {
                sceneInfo.AddSceneRef(sceneRef, LoadSceneMode.Additive);
            }
            
            // A NetworkSceneManagerDefault is added to the runner's object on every call, and the
            // host or client mode decides whether the room is created or joined.
            var result = await _runnerInstance.StartGame(new StartGameArgs()
            {
                GameMode = gameMode,
                SessionName = roomName,
                Scene = sceneRef,
                SceneManager = _runnerInstance.gameObject.AddComponent<NetworkSceneManagerDefault>()
            });


            if (result.Ok)
            {
                TitlePanel.SetActive(false);
                UIManager.Instance.InGamePanel.SetActive(true);
                // Switches to the second entry of the background music list.
                AudioManager.Instance.PlayAudio(AudioManager.Instance.backGroundMusics[1]);
                curNickName = _nickName.text;
            }
            else
            {
                Debug.LogError($"Failed to start game: {result.ErrorMessage}");
                string warningComment = "";
                // Each known shutdown reason gets its own warning text; for example, a host that
                // picks a room name already in use gets the GameIdAlreadyExists message, and any
                // unlisted reason falls to the generic text.
                switch (result.ShutdownReason)
                {
                    case ShutdownReason.Error :
                        warningComment = "서버 오류가 발생해 세션에 입장하지 못했습니다.";
                        UIManager.Instance.OnWarningPanel(warningComment);
                        break;
                    case ShutdownReason.GameIdAlreadyExists :
                        warningComment = "세션 ID가 이미 존재합니다. 다른 이름으로 다시 시도해주십시오.";
                        UIManager.Instance.OnWarningPanel(warningComment);
                        break;
                    case ShutdownReason.GameIsFull :
                        warningComment = "세션 입장 가능 인원을 초과해 세션에 입장하지 못했습니다.";
                        UIManager.Instance.OnWarningPanel(warningComment);
                        break;
                    case ShutdownReason.GameNotFound :
                        warningComment = "세션을 찾을 수 없습니다.";
                        UIManager.Instance.OnWarningPanel(warningComment);
                        break;
                    default:
                        warningComment = "오류가 발생했습니다. 다시 시도해 주십시오.";
                        UIManager.Instance.OnWarningPanel(warningComment);
                        break;
                }
                // Runs after every failure branch so the player can try again from the title
                // panel.
                UIManager.Instance.WaitingPanel.SetActive(false);
            }
        }

        

        /// <summary>
        /// The empty methods here and below are required by INetworkRunnerCallbacks; only
        /// OnShutdown does anything.
        /// </summary>
        public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList){}
        public void OnPlayerJoined(NetworkRunner runner, PlayerRef player){}
        public void OnPlayerLeft(NetworkRunner runner, PlayerRef player){}
        public void OnInput(NetworkRunner runner, NetworkInput input){}
        public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input){}
        public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
        {
            // Only clients react here, for example when the host leaves; a host's shutdown does
            // nothing in this method.
            if (runner.IsClient)
            {
                // The persistent managers are destroyed so the reloaded scene brings in fresh
                // copies.
                Destroy(UIManager.Instance.gameObject);
                Destroy(AudioManager.Instance.gameObject);
                // The scene finishes loading only after this frame, so the time scale and message
                // set below are already in place when UIManager's sceneLoaded handler runs.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                Time.timeScale = 1f;
                // UIManager reads and clears this flag once the scene has loaded, then shows the
                // message in its warning panel.
                WarningMessage.Instance.isPrintMessage = true;
                WarningMessage.Instance.Message = "호스트의 이탈로 세션이 종료되었습니다.";
            }
        }
        public void OnConnectedToServer(NetworkRunner runner){}
        public void OnDisconnectedFromServer(NetworkRunner runner){}
        public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token){}
        public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason){}
        public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message){}
        public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data){}
        public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken){}
        public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data){}
        public void OnSceneLoadDone(NetworkRunner runner){}
        public void OnSceneLoadStart(NetworkRunner runner){}
        public void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player){}
        public void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player){}
        public void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason){}
        public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data){}
        public void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress){}
    }
}
