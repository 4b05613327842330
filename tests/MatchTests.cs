using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

public class MatchTests : Game
{
    [Fact]
    public void J9_J10_TheTimerRunsDownToTheEndPanelWhoseRestartGoesBackToTitle()
    {
        Match();
        Assert.Equal("04:59", UIManager.Instance.GameTimer.text);
        Find<NetworkChest>("Red_Chest").TeamScore = 30;
        Seconds(300);
        Assert.Equal("00:00", UIManager.Instance.GameTimer.text);
        Assert.True(Visible("EndGamePanel"));
        Assert.Equal("RED!", UIManager.Instance.WinnerTeam_TMP.text);
        Assert.Equal("RED TEAM : 30\nBLUE TEAM : 0", UIManager.Instance.ScoreComment_TMP.text);
        Assert.Equal("SFX9", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        Assert.Equal(0, Time.timeScale);
        Do("click ReStartBtn");
        Assert.True(Visible("TitlePanel"));
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(NetworkRunner.Instances);
    }
}
