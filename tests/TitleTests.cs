/*
 * Walks the title, room and menu flows by clicking and typing into UI elements by name. It covers
 * hosting and joining rooms, warnings for a missing or bad nickname or room name, and leaving a
 * session from either side. It also covers quitting, resolution and sound settings, and tutorial
 * paging. Assertions read panel visibility, UIManager and AudioManager texts and sources, and the
 * NetworkRunner instance list. Several tests expect that list to be empty after a session ends or
 * never starts. Room names come from Room, so a host made by OtherHost and a local client meet in
 * the same session.
 */
using System;
using System.IO;
using Dig_Dirvers;
using Fusion;
using TMPro;
using UnityEngine;
using Xunit;

public class TitleTests : Game
{
    [Fact]
    public void HostingShowsTheLobbyWithThePlayer()
    {
        var player = Host("Alice");
        Assert.False(Visible("TitlePanel"));
        Assert.True(Visible("InGamePanel"));
        Assert.Equal("BGM1", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        Assert.Equal("RoomCode : " + Room, UIManager.Instance.RoomName_TMP.text);
        Assert.Equal("Alice", player.NickName.ToString());
        // The hosted player spawns at x -31.5, compared to one decimal.
        Assert.Equal(-31.5f, player.transform.position.x, 1);
    }
}

public class RoomTests : Game
{
    /// <summary>
    /// Warning label text, read by the failure and host-leave tests.
    /// </summary>
    static string Warning => UIManager.Instance.WarningComment_TMP.text;

    [Fact]
    public void AClientJoinsTheHostsRoomByNameAndItsKeysMoveItsPlayer()
    {
        Host();
        // With provideInput, the keys pressed below move the client's player, as the x check
        // shows.
        var client = Join(provideInput: true);
        float x = client.transform.position.x;
        Engine.KeyDown(KeyCode.D);
        // D stays down across frames until the client has moved more than one unit, so the check
        // doesn't depend on a fixed duration.
        Until(() => client.transform.position.x > x + 1);
        Engine.KeyUp(KeyCode.D);
        Assert.True(client.transform.position.x > x + 1);
    }

    [Fact]
    public void AnUnknownOrTakenNameIsRefused()
    {
        // Joining a room before any host has opened it fails with the first warning.
        Do("type _nickName Bob", $"type _roomName {Room}", "click StartGame_ClientMode");
        Assert.Equal("세션을 찾을 수 없습니다.", Warning);
        // After OtherHost takes the room name, hosting it again must fail, matched by prefix, and
        // leave the title shown without the waiting panel.
        OtherHost();
        Do("click StartGame_HostMode");
        Assert.StartsWith("세션 ID가 이미 존재합니다.", Warning);
        Assert.True(Visible("TitlePanel"));
        Assert.False(Visible("WaitingPanel"));
    }

    [Theory]
    [InlineData("StartGame_HostMode", "Alice", "")]
    [InlineData("StartGame_ClientMode", "", "room")]
    public void NickNameAndRoomNameAreRequired(string button, string nickName, string roomName)
    {
        // Each row leaves either the nickname or the room name empty; either gap shows the status
        // message and starts no runner.
        Do($"type _nickName {nickName}", $"type _roomName {roomName}", "click " + button);
        Assert.Equal("닉네임 & 방 이름을 넣어주세요!", Find<TMP_Text>("_statusText").text);
        Assert.Empty(NetworkRunner.Instances);
    }

    [Fact]
    public void WhenTheHostLeavesTheClientReturnsToTheTitle()
    {
        var host = OtherHost();
        Do("type _nickName Bob", $"type _roomName {Room}", "click StartGame_ClientMode");
        Assert.True(Visible("InGamePanel"));
        host.Shutdown();
        // Stopping the other host must bring the local client back to the title with the
        // host-leave warning.
        Until(() => Visible("TitlePanel"));
        Assert.True(Visible("TitlePanel"));
        Assert.Equal("호스트의 이탈로 세션이 종료되었습니다.", Warning);
    }

    [Fact]
    public void BackToTitleEndsTheSession()
    {
        Host();
        // Escape opens the settings holding BackTitle, which must end the session and clear every
        // runner and player.
        Key(KeyCode.Escape);
        Do("click BackTitle");
        Assert.True(Visible("TitlePanel"));
        Assert.Empty(NetworkRunner.Instances);
        Assert.Empty(Players);
    }
}

public class MenuTests : Game
{
    [Fact]
    public void ExitEndsTheProgramFromTitleAndSettings()
    {
        int quits = 0;
        Action quit = () => quits++;
        // The handler is removed before the assert, so later tests don't add quits to this local.
        Application.quitting += quit;
        Do("click ExitGame");
        // The second ExitGame is reached from settings opened with Escape, so both paths must
        // raise quitting, for 2 in all.
        Key(KeyCode.Escape);
        Do("click ExitGame");
        Application.quitting -= quit;
        Assert.Equal(2, quits);
    }

    [Fact]
    public void SettingsOpenWithEscapeAndSetTheResolution()
    {
        Host();
        // Return comes first, so the check below shows that opening settings leaves the chat field
        // disabled.
        Key(KeyCode.Return);
        Key(KeyCode.Escape);
        Assert.True(Visible("SettingPanel"));
        Assert.False(UIManager.Instance.Chat_InputField.enabled);
        // Option 1 gives 1366 by 768 windowed, and option 3 gives 1920 by 1080 full screen.
        Do("click SetResolution1");
        Assert.Equal((1366, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
        Do("click SetResolution3");
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        var error = new StringWriter();
        // Standard error is captured so the message for the unknown option 4 can be checked. It is
        // then restored as an auto-flushing writer on the process stream.
        Console.SetError(error);
        UIManager.Instance.SetResolution(4);
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.Contains("Invalid resolution option.", error.ToString());
        Key(KeyCode.Escape);
        Assert.False(Visible("SettingPanel"));
    }

    [Fact]
    public void SoundSlidersAndMuteSetTheVolumes()
    {
        var music = AudioManager.Instance.GetComponent<AudioSource>();
        // On the title, before any session, the music source already plays BGM0.
        Assert.Equal("BGM0", music.clip.name);
        Assert.True(music.isPlaying);
        Key(KeyCode.Escape);
        Do("click SoundPanelOnOff", "slide BGM_Slider 0.25", "slide BGM_Slider loud", "key D long", "wait soon");
        Assert.Equal(0.25f, music.volume);
        var player = Host();
        Do("slide playeSFX_Slider 0.5");
        Assert.Equal(0.5f, player.audioSource_Player.volume);
        // Mute zeroes both the music and the player's effects source, overriding the 0.25 and 0.5
        // set before.
        Do("click SoundMute");
        Assert.Equal((0f, 0f), (music.volume, player.audioSource_Player.volume));
        Do("click SoundPanelOnOff");
        Assert.False(Visible("SoundPanel"));
    }

    [Fact]
    public void TutorialPagesOpenTurnAndClose()
    {
        Do("click OnTutorialPanel");
        Assert.True(Visible("Page1"));
        // Two next clicks reach Page3 and one previous click hides it. Closing then hides every
        // page along with the panel.
        Do("click NextPage1", "click NextPage2");
        Assert.True(Visible("Page3"));
        Do("click PrevPage2");
        Assert.False(Visible("Page3"));
        Do("click CloseTutorialPanel");
        Assert.False(Visible("Page1") || Visible("Page2") || Visible("TutorialPanel"));
    }
}
