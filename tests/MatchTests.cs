/*
 * Plays a match to its end for each data row: equal chest scores give a draw, otherwise the chest
 * with the higher score names the winner. The clock starts at 04:59 and reads 00:00 after 300
 * simulated seconds. The end panel then shows both scores and time stops. The restart button
 * returns to the title and restores time, and once polled, no runner is left.
 */
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

public class MatchTests : Game
{
    [Theory]
    [InlineData(30, 0, "RED!")]
    [InlineData(0, 30, "BLUE!")]
    [InlineData(30, 30, "Draw!")]
    public void TheTimerRunsDownToTheEndPanelWhoseRestartGoesBackToTitle(int red, int blue, string winner)
    {
        Match();
        Assert.Equal("04:59", UIManager.Instance.GameTimer.text);
        Find<NetworkChest>("Red_Chest").TeamScore = red;
        Find<NetworkChest>("Blue_Chest").TeamScore = blue;
        Seconds(300);
        Assert.Equal("00:00", UIManager.Instance.GameTimer.text);
        Assert.True(Visible("EndGamePanel"));
        Assert.Equal(winner, UIManager.Instance.WinnerTeam_TMP.text);
        Assert.Equal($"RED TEAM : {red}\nBLUE TEAM : {blue}", UIManager.Instance.ScoreComment_TMP.text);
        Assert.Equal("SFX9", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        Assert.Equal(0, Time.timeScale);
        Do("click ReStartBtn");
        Assert.True(Visible("TitlePanel"));
        Assert.Equal(1, Time.timeScale);
        Until(() => NetworkRunner.Instances.Count == 0);
        Assert.Empty(NetworkRunner.Instances);
    }
}
