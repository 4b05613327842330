/*
 * Runs the match flow. The state authority spawns a player object for each joining PlayerRef,
 * records it in the networked Players dictionary, and shows the start button once two players are
 * registered. InGameStart checks that both teams have someone and raises isStartTeleport. The next
 * FixedUpdateNetwork consumes that flag, teleports everyone to their team side and unfreezes the
 * countdown. The authority lowers networkedTimer each tick, every change redraws the clock through
 * OnTimerChanged, and reaching zero sends RPC_GameEnd so each peer compares the two chest scores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fusion;
using Fusion.Addons.Physics;
using TMPro;

public class GameLogic : NetworkBehaviour, IPlayerJoined, IPlayerLeft
{   
    #region Unity Function
	[Header("Player_Managed")] 
    [SerializeField] private NetworkPrefabRef playerPrefab;
    [Header("Chest")]
    [SerializeField] private GameObject Red_Chest, Blue_Chest;
    [SerializeField] private NetworkChest red_NC, blue_NC;

    /// <summary>
    /// Maps each joined PlayerRef to its spawned player component; the networked dictionary holds
    /// at most 7 entries.
    /// </summary>
    [Networked, Capacity(7), SerializeField]
    private NetworkDictionary<PlayerRef, Player_Host_Custom> Players => default;
    /// <summary>
    /// Set by InGameStart and cleared in FixedUpdateNetwork, so the teleport runs inside a network
    /// tick, once per start request.
    /// </summary>
    [Networked]
    private bool isStartTeleport { get; set; }
    [Networked, SerializeField]
    private float gameTime { get; set; }
    /// <summary>
    /// Remaining match seconds, written by the authority; OnTimerChanged redraws the clock on each
    /// peer when the value changes.
    /// </summary>
    [Networked, OnChangedRender(nameof(OnTimerChanged))]
    private float networkedTimer { get; set; }

    private UIManager UM;

    [Header("Network")]
    [SerializeField]
    private bool isGameStop = true;
    public void Start()
    {
        UM = UIManager.Instance;
        red_NC = Red_Chest.GetComponent<NetworkChest>();
        blue_NC = Blue_Chest.GetComponent<NetworkChest>();
    }
    public void OnTimerChanged()
    {
        UpdateTimerUI();
    }
    public override void Spawned()
    {
        if (HasStateAuthority)
        {
            // Only the state authority seeds the 300-second match length; other peers receive it
            // through replication.
            networkedTimer = 300f; // 초기화
        }
    }
    #endregion

    #region Synchronization Function
    public void UpdateTimerUI()
    {
        // For 125.4 seconds, 125.4 / 60 floors to 2 and 125.4 % 60 = 5.4 floors to 5, so the label
        // shows 02:05.
        int minutes = Mathf.FloorToInt(networkedTimer / 60);
        int seconds = Mathf.FloorToInt(networkedTimer % 60);
        UM.GameTimer.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
    #endregion

    #region Tick Function
    public override void FixedUpdateNetwork()
    {
        if (isStartTeleport)
        {
            isStartTeleport = false;
            StartTeleport();
        }
        // Only the authority counts down, and only while the game is running; Runner.DeltaTime is
        // the fixed tick length.
        if (Runner.IsRunning && HasStateAuthority && !isGameStop)
        {
            networkedTimer -= Runner.DeltaTime;
            if (networkedTimer <= 0f)
            {
                networkedTimer = 0f; // 0 이하로 내려가지 않도록
                isGameStop = true;
                RPC_GameEnd();
            }
        }
    }
    #endregion

    #region Callback Function
    public void PlayerJoined(PlayerRef player)
    {
        // Runs on every peer for every join and refreshes the room code label; spawning and
        // registration below happen only on the authority.
        UM.RoomName_TMP.text = "RoomCode : " + Runner.SessionInfo.Name;
        if (HasStateAuthority)
        {
            // Each player spawns at (-31.5, 2.5) with the joining PlayerRef as input authority.
            Player_Host_Custom spawnedPlayer = Runner.Spawn(
                playerPrefab,
                Vector2.right * -31.5f + Vector2.up * 2.5f,
                Quaternion.identity,
                player
            ).GetComponent<Player_Host_Custom>();
            Players.Add(player, spawnedPlayer);

            // From the second player onward, the start button is shown and InGameStart is attached
            // to its click.
            if (Players.Count >= 2)
                {
                    UM.GameStart_Obj.SetActive(true);
                    UM.GameStart_Btn.onClick.AddListener(InGameStart);
                }
        }
    }
    public void PlayerLeft(PlayerRef player)
    {
        if(!HasStateAuthority) return;

        if(Players.TryGet(player, out Player_Host_Custom registeredPlayer))
        {
            // The leave message is sent while the player object still exists, before it is
            // despawned.
            RPC_PlayerLeft_Comment(registeredPlayer.NickName);

            Players.Remove(player);
            Runner.Despawn(registeredPlayer.Object);

            // Dropping back to one player hides the start button and detaches its listeners.
            if(Players.Count == 1)
            {
                UM.GameStart_Btn.onClick.RemoveAllListeners();
                UM.GameStart_Obj.SetActive(false);
            }
        }
    }
    #endregion

    #region Define Function
    public void InGameStart()
    {
        if(!HasStateAuthority)
            return;

        int RedTeamCount, BlueTeamCount;
        RedTeamCount = BlueTeamCount = 0;

        // TeamBool true counts as red and false as blue; StartTeleport uses the same split for
        // spawn sides.
        foreach(var registeredPlayer in Players)
        {
            if(registeredPlayer.Value.TeamBool)
                RedTeamCount++;
            else
                BlueTeamCount++;
        }
        // With an empty side the start is refused, and a notice replaces the room code for two
        // seconds.
        if(RedTeamCount == 0 || BlueTeamCount == 0)
        {
            StartCoroutine(WaitRoomComment());
            return;
        }
        
        foreach(var registeredPlayer in Players)
        {
            registeredPlayer.Value.CanRerollSkill = true;
        }

        isStartTeleport = true;
    }
    public void StartTeleport()
    {
        foreach(var registeredPlayer in Players)
        {
            var spawnedPlayer = registeredPlayer.Value;
            Vector2 spawnPosition = Vector2.zero;

            // Red players go to x 6.5 and blue players to x 30.5, both at height 1.2; the z value
            // is dropped on assignment to a Vector2.
            if(spawnedPlayer.TeamBool)
                spawnPosition = new Vector3(6.5f, 1.2f, 0f);
            else
                spawnPosition = new Vector3(30.5f, 1.2f, 0f);

            var networkRigidbody = spawnedPlayer.GetComponent<NetworkRigidbody2D>();

            // Players without a NetworkRigidbody2D are not moved, but they still lose
            // invincibility.
            if (networkRigidbody != null)
                networkRigidbody.Teleport(spawnPosition);

            spawnedPlayer.isInvincible = false;
        }
        isGameStop = false;
        RPC_GameStart_Comment();
        UM.GameStart_Obj.SetActive(false);
    }
    private IEnumerator WaitRoomComment()
    {
        UM.RoomName_TMP.text = "팀당 최소 한 명씩 존재해야합니다.";
        yield return new WaitForSeconds(2f);
        UM.RoomName_TMP.text = "RoomCode : " + Runner.SessionInfo.Name;
    }
    private IEnumerator HideCommentAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        UM.Comment_TMP.SetActive(false);
    }
    #endregion

    #region RPCs        
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_PlayerLeft_Comment(NetworkString<_16> NickName)
    {
        TMP_Text chatBox = UIManager.Instance.Chat_Body;
        chatBox.text = chatBox.text + NickName + "님이 게임을 떠났습니다.";
    }
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_GameStart_Comment()
    {
        // Hides the room code label and shows the start notice, which HideCommentAfterDelay turns
        // off after three seconds.
        UM.RoomName_TMP.enabled = false;
        UM.Comment_TMP.SetActive(true);
        AudioManager.Instance.PlayAudio(AudioManager.Instance.backGroundMusics[2]);
        StartCoroutine(HideCommentAfterDelay(3f));
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_GameEnd()
    {   
        // Stops input collection and sets Unity's time scale to zero on every peer.
        Runner.ProvideInput = false;
        Time.timeScale = 0;
        UM.EndGamePanel.SetActive(true);

        int RedTeamChestScore = Red_Chest.GetComponent<NetworkChest>().TeamScore;
        int BlueTeamChestScore = Blue_Chest.GetComponent<NetworkChest>().TeamScore;

        // The higher chest score wins; equal scores, including 0 to 0, show a draw.
        if(RedTeamChestScore > BlueTeamChestScore)
            UM.WinnerTeam_TMP.text = "RED!";
        else if(RedTeamChestScore < BlueTeamChestScore)
            UM.WinnerTeam_TMP.text = "BLUE!";
        else
            UM.WinnerTeam_TMP.text = "Draw!";
        
        UM.ScoreComment_TMP.text = "RED TEAM : " + RedTeamChestScore.ToString() + "\nBLUE TEAM : " + BlueTeamChestScore.ToString();

        AudioManager.Instance.SetLoop(false);
        AudioManager.Instance.PlayAudio(AudioManager.Instance.player_SFX[9]);
    }
    #endregion
}
