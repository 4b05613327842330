/*
 * Sets up a networked tile that spawns as a plain tile and may be turned into one of two jewel
 * types by a random roll. Only the peer with state authority rolls; the other peers get the values
 * through the networked properties, and Render picks the sprite from Jewel_id.
 */
using Fusion;
using UnityEngine;

public class NetworkTile : NetworkBehaviour
{
    [Networked] public int Hp { get; set; }
    [Networked] public int Jewel_id { get; set; }
    [Networked] public int price { get; set; }

    [SerializeField] Sprite[] jewels;
    [SerializeField] SpriteRenderer spriteRenderer;

    public override void Spawned()
    {
        // These defaults stay in place when the roll leaves the tile plain.
        Hp=100;
        Jewel_id=2;
        price=0;
        SetRandomNum();
    }
    public override void Render()
    {
        if (Jewel_id==2)//非該物件為不用改變
        {
            return;
        }
        else if(Jewel_id==0){//紅寶石
            spriteRenderer.sprite=jewels[0];
            return;
        }
        else if(Jewel_id==1){//黃寶石
            spriteRenderer.sprite=jewels[1];
            return;
        }
    }

    private void SetRandomNum()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        // Example: 0.5 gives id 0 (about 1% chance), 7.3 gives id 1 (about 10%), and 50 leaves id
        // 2.
        float randomValue = Random.Range(0f, 100f);//0~100.0f

        if (randomValue < 1f)
        {//紅寶石
            Jewel_id = 0;
            Hp = 300;
            price=100;
        }
        else if (randomValue < 11f)
        {//黃寶石
            Jewel_id = 1;
            Hp = 200;
            price=30;
        }
        else
        {
            Jewel_id = 2;
        }
    }
}
