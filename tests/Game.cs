using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fusion;
using Fusion.Addons.Physics;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the example's scene, loaded anew, and drives it with the example's own commands.
public abstract class Game : IDisposable
{
    protected readonly string Room = "test-" + Guid.NewGuid().ToString("N")[..8];

    static Game() => Engine.RegisterScene(0, GameScene.Build);

    protected Game()
    {
        Engine.Reset();
        Engine.Step();
    }

    public void Dispose()
    {
        foreach (var runner in NetworkRunner.Instances.ToList()) runner.Shutdown();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    protected static void Seconds(float seconds) => Frames((int)Math.Round(seconds * 60));

    // Each command between two frames, as the example applies them.
    protected static void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Program.Apply(command, new Dictionary<KeyCode, int>());
            Engine.Step();
        }
    }

    // Frames until another thread's message has arrived.
    protected static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            Thread.Sleep(5);
            Engine.Step();
        }
    }

    protected static void Key(KeyCode key, float seconds = 0)
    {
        Engine.KeyDown(key);
        Frames(Math.Max(1, (int)Math.Round(seconds * 60)));
        Engine.KeyUp(key);
        Engine.Step();
    }

    protected static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => c.gameObject.name == name);

    protected static bool Visible(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == name);

    protected static NetworkTile Tile(float x, float y) =>
        UnityEngine.Object.FindObjectsOfType<NetworkTile>().Single(t => (Vector2)t.transform.position == new Vector2(x, y));

    protected static Player_Host_Custom[] Players => UnityEngine.Object.FindObjectsOfType<Player_Host_Custom>();

    protected Player_Host_Custom Host(string nickName = "Alice")
    {
        Do($"type _nickName {nickName}", $"type _roomName {Room}", "click StartGame_HostMode");
        Frames(2);
        return Players.Single();
    }

    // A second player joins through a client runner of the test's own, kept like another process's across scene loads.
    protected Player_Host_Custom Join(bool provideInput = false)
    {
        var go = new GameObject("ClientRunner");
        UnityEngine.Object.DontDestroyOnLoad(go);
        var runner = go.AddComponent<NetworkRunner>();
        runner.ProvideInput = provideInput;
        if (provideInput) go.AddComponent<InputManager>();
        Assert.True(runner.StartGame(new StartGameArgs { GameMode = GameMode.Client, SessionName = Room }).Result.Ok);
        Until(() => Players.Length == 2);
        return Players.Single(p => p.Object.InputAuthority == runner.LocalPlayer);
    }

    // A host of another process: kept out of FindObjectOfType's sight.
    protected NetworkRunner OtherHost()
    {
        var go = new GameObject("OtherHost");
        go.SetActive(false);
        var runner = go.AddComponent<NetworkRunner>();
        Assert.True(runner.StartGame(new StartGameArgs { GameMode = GameMode.Host, SessionName = Room }).Result.Ok);
        return runner;
    }

    protected static void Place(Player_Host_Custom player, float x, float y = 1.2f)
    {
        player.GetComponent<NetworkRigidbody2D>().Teleport(new Vector3(x, y, 0));
        Frames(30);
    }

    // Host in red (hosted already, or now), a client in blue, the match started and both at their bases.
    protected (Player_Host_Custom red, Player_Host_Custom blue) Match(Player_Host_Custom red = null)
    {
        red ??= Host();
        var blue = Join();
        blue.TeamColor = Color.blue;
        Frames(1);
        Do("click GameStart_Btn");
        Frames(30);
        return (red, blue);
    }
}
