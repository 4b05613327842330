/*
 * Networked chat. Pressing Return first opens the shared input field, and pressing it again sends
 * the text with the local player's name in front. The message goes to the state authority, which
 * relays it with its sender to all clients. Each client escapes rich-text tags and appends the
 * result to the shared chat body. Both UI references come from UIManager on spawn, which replaces
 * any value set in the inspector.
 */
using Fusion;
using TMPro;
using UnityEngine;

public class ChatSystem : NetworkBehaviour
{
    [Header("Chatting System")]
    [SerializeField] TMP_InputField Chat_InputField;
    [SerializeField] TMP_Text Chat_Body;

    public override void Spawned()
    {
        Chat_InputField = UIManager.Instance.Chat_InputField;
        Chat_Body = UIManager.Instance.Chat_Body;
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority, HostMode = RpcHostMode.SourceIsHostPlayer)]
    public void RPC_SendMessage(string message, RpcInfo info = default)
    {
        // info.Source is the player who called the RPC; it is passed on so receivers know who sent
        // the message.
        RPC_RelayMessage(message, info.Source);
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All, HostMode = RpcHostMode.SourceIsServer)]
    public void RPC_RelayMessage(string message, PlayerRef messageSource)
    {
        if (messageSource == Runner.LocalPlayer)
        {
            message += "\n";
        }
        else
        {
            message += "\n";
        }

        Chat_Body.text += EscapeRichText(message);
    }

    private static string EscapeRichText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // Wrapping each "<" in noparse makes TextMeshPro show it as text, so "<b>hi" appears as
        // typed instead of bold.
        return text.Replace("<", "<noparse><</noparse>");
    }

    void Update()
    {
        if (Object.HasInputAuthority && Input.GetKeyDown(KeyCode.Return))
        {
            HandleChatInput();
        }
    }

    private void HandleChatInput()
    {
        if (Chat_InputField == null)
        {
            Debug.LogError("Chat_InputField가 null입니다. 인스펙터에서 할당해 주세요.");
            return;
        }

        // IsActive is false while the field is disabled, which lets one Return key either send or
        // open the field.
        if (Chat_InputField.IsActive())
        {
            if (!string.IsNullOrEmpty(Chat_InputField.text))
            {
                string message = UIManager.Instance.LocalPlayerName + " : " + Chat_InputField.text;

                RPC_SendMessage(message);
                Chat_InputField.text = "";
                Chat_InputField.DeactivateInputField();
                // Disabling the field makes the next Return take the branch below and reopen it
                // rather than send again.
                Chat_InputField.enabled = false;
            }
            else
            {
                Chat_InputField.DeactivateInputField();
                Chat_InputField.enabled = false;
            }          
        }
        else
        {
            // The field is enabled again before it takes focus, since the check above treats a
            // disabled field as closed.
            Chat_InputField.enabled = true;
            Chat_InputField.Select();
            Chat_InputField.ActivateInputField();
        }
    }
}
