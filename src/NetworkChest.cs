/*
 * Team chest that banks money for its own team and can be raided once by the other side. On the
 * server, a touching player of the same team deposits all carried money. An opposing player takes
 * half the score and marks the chest robbed. Render shows the score and robbed status on every
 * peer.
 */
using UnityEngine;
using Fusion;
using TMPro;

public class NetworkChest : NetworkBehaviour
{
    [Networked, SerializeField]
    public NetworkBool Team { get; set; }
    [Networked, SerializeField]
    public int TeamScore { get; set; }

    [Networked()]
    public NetworkBool isrobbed { get; set; } = false;
    
    public bool TeamBool;

    public TMP_Text TeamScore_TMP;
    public TMP_Text isRobbed_TMP;

    public override void Render()
    {
        TeamScore_TMP.text = TeamScore.ToString();

        if(isrobbed)
        {
            isRobbed_TMP.color = Color.red;
            isRobbed_TMP.text = "털림...";
        }
        else
        {
            isRobbed_TMP.color = Color.black;
            isRobbed_TMP.text = "보안중...";
        }
    }
    public override void Spawned()
    {
        // Copies the inspector TeamBool into the networked Team so the trigger compares against
        // replicated state.
        if(TeamBool)
            Team = true;
        else
            Team = false;
    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (Runner.IsServer)
        {
            if(collision.gameObject.CompareTag("Player"))
            {
                Player_Host_Custom PHC = collision.gameObject.GetComponent<Player_Host_Custom>();

                if(Team == PHC.TeamBool)
                {
                    TeamScore += PHC.Money_Networked;
                    PHC.Money_Networked = 0;
                }
                else if(Team != PHC.TeamBool && !isrobbed)
                {
                    // Integer halving: at 7 points the raider gets 3 and the chest keeps 4.
                    PHC.Money_Networked += TeamScore / 2;
                    TeamScore -= TeamScore / 2;
                    isrobbed = true;
                }
            }
        }
    }
}
