/*
 * Coin pickup worth 100 by default. On the server, the first living player to touch it gains the
 * coins and the pickup despawns, while dead players leave it in place.
 */
using UnityEngine;
using Fusion;

public class NetworkCoins : NetworkBehaviour
{
    [Networked, SerializeField]
    private int Coins { get; set; } = 100;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if(Runner.IsServer && collision.gameObject.CompareTag("Player"))
        {
            Player_Host_Custom PHC = collision.gameObject.GetComponent<Player_Host_Custom>();
            if(!PHC.isDead)
            {
                PHC.Money_Networked += Coins;
                Runner.Despawn(Object);
            }
        }
    }
}
