/*
 * A networked projectile that carries a damage value and a target flag, optionally spins each
 * frame, and despawns itself on contact with tagged terrain.
 */
using UnityEngine;
using Fusion;

public class NetworkBullet : NetworkBehaviour
{
    [Networked, SerializeField]
    public NetworkBool TargetPlayer { get; set; }

    [Networked, SerializeField]
    public float AttackDamage { get; set; }

    public bool isRoll = false;

    public bool isBigBullet = false;

    void Update()
    {
        if(isRoll)
            this.transform.Rotate(Vector3.up, 10 * Time.deltaTime);
    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("ProhibitedGround"))
        {
            Runner.Despawn(Object);
        }
        // Big bullets pass through Ground but are still removed by ProhibitedGround.
        if(collision.gameObject.CompareTag("Ground") == true)
        {
            if(isBigBullet)
                return;
            
            Runner.Despawn(Object);
        }
    }
}
