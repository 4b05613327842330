using System.Linq;
using Fusion;
using TMPro;
using UnityEngine;
using Xunit;

public class LobbyTests : Game
{
    [Fact]
    public void PlayersJoinAndLeave()
    {
        Host();
        Key(KeyCode.D, 1.2f);
        Assert.False(Visible("GameStart_Btn"));
        var bob = Join();
        Assert.Equal((Color.red, ""), (bob.TeamColor, bob.NickName.ToString()));
        bob.RPC_SetNickName("Bob");
        Assert.True(Visible("GameStart_Btn"));
        NetworkRunner.Instances.Single(r => r.IsClient).Shutdown();
        Until(() => Players.Length == 1);
        Assert.Equal("Bob님이 게임을 떠났습니다.", UIManager.Instance.Chat_Body.text);
        Assert.False(Visible("GameStart_Btn"));
    }

    [Fact]
    public void WalkingIntoAZoneChoosesTheTeam()
    {
        var player = Host();
        Key(KeyCode.D, 1.2f);
        Assert.False(player.TeamBool);
        Assert.Equal(Color.blue, Find<TMP_Text>("PlayerName_TMP").color);
        Key(KeyCode.A, 2.3f);
        Assert.True(player.TeamBool);
        Assert.Equal(Color.red, Find<TMP_Text>("PlayerName_TMP").color);
    }

    [Fact]
    public void TheMatchStartsOnlyWithBothTeams()
    {
        var red = Host();
        var blue = Join();
        Do("click GameStart_Btn");
        Assert.Equal("팀당 최소 한 명씩 존재해야합니다.", UIManager.Instance.RoomName_TMP.text);
        Seconds(2);
        Assert.Equal("RoomCode : " + Room, UIManager.Instance.RoomName_TMP.text);
        blue.TeamColor = Color.blue;
        Frames(1);
        Do("click GameStart_Btn");
        Frames(1);
        Assert.Equal((6.5f, 30.5f), (red.transform.position.x, blue.transform.position.x));
        Assert.True(Visible("Comment_TMP"));
        Assert.Equal("BGM2", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        Seconds(3);
        Assert.False(Visible("Comment_TMP"));
        Assert.Equal("04:56", UIManager.Instance.GameTimer.text);
    }

    [Fact]
    public void ThePlayersInformationFollowsItsState()
    {
        var player = Host();
        player.Money_Networked = 30;
        player.PlayerHp_Networked = 70;
        Frames(1);
        Assert.Equal(("Alice", "70", "30"), (Find<TMP_Text>("PlayerName_TMP").text, Find<TMP_Text>("PlayerHp_TMP").text, Find<TMP_Text>("PlayerCoins_TMP").text));
        Assert.Equal(Color.red, Find<TMP_Text>("PlayerName_TMP").color);
        Assert.False(Find<TMP_Text>("PlayerDeadTimer_TMP").enabled);
    }

    [Fact]
    public void ChatSendsEscapedMessagesAndHides()
    {
        Host();
        Key(KeyCode.Return);
        Do("type Chat_InputField a<b");
        Key(KeyCode.Return);
        Assert.Equal("Alice : a<noparse><</noparse>b\n", UIManager.Instance.Chat_Body.text);
        Assert.False(UIManager.Instance.Chat_InputField.enabled);
        Key(KeyCode.Return);
        Key(KeyCode.Return);
        Assert.False(UIManager.Instance.Chat_InputField.enabled);
        Assert.Equal("Alice : a<noparse><</noparse>b\n", UIManager.Instance.Chat_Body.text);
        Do("click ChatOnOffToggle");
        Assert.False(Visible("Chat_Body"));
    }
}
