/*
 * Collects local keyboard input every rendered frame and hands it to Fusion once per tick.
 * BeforeUpdate adds the A/D directions and ORs the button states into accumulatedInput. OnInput
 * normalizes the direction, sends the struct and flags it for reset. The next BeforeUpdate clears
 * it before reading keys again. The remaining runner callbacks are empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Fusion;
using Fusion.Sockets;
using UnityEngine.InputSystem;

public class InputManager : SimulationBehaviour, IBeforeUpdate, INetworkRunnerCallbacks
{
    /// <summary>
    /// Input gathered since the last OnInput; several rendered frames can fall between two ticks.
    /// </summary>
    private NetInput accumulatedInput;
    /// <summary>
    /// Set by OnInput so that the next BeforeUpdate starts from a cleared struct.
    /// </summary>
    private bool resetInput;

    public void BeforeUpdate()
    {
        if (resetInput)
        {
            resetInput = false;
            accumulatedInput = default;
        }

        // While the chat input field is enabled, no keys are read, so typing does not move the
        // player; the pending reset above has already been applied.
        if (UIManager.Instance.Chat_InputField.enabled) return;
        var keyboard = Keyboard.current;
        
        NetworkButtons buttons = default;
        
        if (keyboard != null)
        {
            Vector2 InputDirection = Vector2.zero;

            // Holding A and D together cancels to zero for that frame.
            if (keyboard.aKey.isPressed)
                InputDirection += Vector2.left;
            if (keyboard.dKey.isPressed)
                InputDirection += Vector2.right;

            // Directions add up across frames; three frames holding D give (3, 0), which OnInput
            // normalizes to (1, 0).
            accumulatedInput.Direction += InputDirection;

            buttons.Set(InputButton.Jump, keyboard.spaceKey.isPressed);

            buttons.Set(InputButton.Dig_up, keyboard.iKey.isPressed);
            buttons.Set(InputButton.Dig_down, keyboard.kKey.isPressed);
            buttons.Set(InputButton.Dig_left, keyboard.jKey.isPressed);
            buttons.Set(InputButton.Dig_right, keyboard.lKey.isPressed);

            buttons.Set(InputButton.Shoot, keyboard.oKey.isPressed);
            buttons.Set(InputButton.Dodge, keyboard.uKey.isPressed);
            buttons.Set(InputButton.RNskill, keyboard.pKey.isPressed);
        }
        // Buttons are ORed with earlier frames, so a key pressed in any frame since the last tick
        // reaches that tick even if it was released before it.
        accumulatedInput.Buttons = new NetworkButtons(accumulatedInput.Buttons.Bits | buttons.Bits);
    }
    
    #region Callbacks
    public void OnConnectedToServer(NetworkRunner runner) { }
    public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason) { }
    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
    public void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason) { }
    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
    public void OnInput(NetworkRunner runner, NetworkInput input)
    {   
        // Normalizing keeps the sent direction at length 1 however many frames were summed, and a
        // zero vector stays zero.
        accumulatedInput.Direction.Normalize();
        input.Set(accumulatedInput);
        resetInput = true;
    }

    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
    public void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player) { }
    public void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player) { }
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player) { }
    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player) { }
    public void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress) { }
    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data) { }
    public void OnSceneLoadDone(NetworkRunner runner) { }
    public void OnSceneLoadStart(NetworkRunner runner) { }
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) { }
    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
    #endregion
}
