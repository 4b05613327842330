/*
 * Drives the hosted local player with simulated keys and checks movement, camera tracking, digging
 * and tile generation. Results are read from its transform, sprite, audio source and networked
 * fields. Each test hosts its own session before acting, and positions are measured from where the
 * player stands after setup.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : Game
{
    [Fact]
    public void MovingAndJumping()
    {
        var player = Host();
        Seconds(1);
        var start = player.transform.position;
        // Holding D for half a second must cover 1.5 to 2.5 units, which is about 3 to 5 units per
        // second.
        Key(KeyCode.D, 0.5f);
        Assert.InRange(player.transform.position.x - start.x, 1.5f, 2.5f);
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);
        Key(KeyCode.A);
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
        Key(KeyCode.Space);
        Frames(10);
        Assert.True(player.transform.position.y > start.y + 0.5f);
        Assert.Equal("SFX7", player.audioSource_Player.lastOneShot.name);
        Seconds(1);
        // A second after the jump, the player must be back at the starting height, compared to two
        // decimals.
        Assert.Equal(start.y, player.transform.position.y, 2);
        // After Return, a held movement key must no longer move the player.
        Key(KeyCode.Return);
        var x = player.transform.position.x;
        Key(KeyCode.D, 0.5f);
        Assert.Equal(x, player.transform.position.x);
    }

    [Fact]
    public void TheCameraFollowsTheLocalPlayer()
    {
        var player = Host();
        Key(KeyCode.D, 0.5f);
        Assert.Equal((Vector2)player.transform.position, (Vector2)Camera.main.transform.position);
    }

    [Fact]
    public void DiggingWearsATileDownThenRemovesItForItsPrice()
    {
        var player = Host();
        var tile = Tile(10.5f, 0);
        tile.Hp = 100;
        tile.price = 30;
        Place(player, 10.5f);
        // With Hp 100, one K press takes the tile to 50. The second press, six frames later,
        // leaves it standing, and only the third removes it. That pays its price of 30 into the
        // player's money.
        Key(KeyCode.K);
        Assert.Equal(50, tile.Hp);
        Frames(6);
        Key(KeyCode.K);
        Frames(6);
        Assert.True(tile.gameObject.activeSelf);
        Key(KeyCode.K);
        Assert.False(tile.gameObject.activeSelf);
        Assert.Equal(30, player.Money_Networked);
        Seconds(1);
        // With the tile gone, the player falls below y 0 within a second.
        Assert.True(player.transform.position.y < 0);
        Place(player, 6.5f);
        var sound = player.audioSource_Player.lastOneShot;
        // At x 6.5 the J key must not play a new one-shot, so the last clip stays the same object.
        Key(KeyCode.J);
        Assert.Same(sound, player.audioSource_Player.lastOneShot);
    }

    [Fact]
    public void TilesHoldJewelsByChance()
    {
        // Seeding Unity's random generator makes the tile layout repeatable, so the count bounds
        // below are checked on a fixed draw.
        UnityEngine.Random.InitState(1);
        Host();
        var tiles = Object.FindObjectsOfType<NetworkTile>();
        foreach (var tile in tiles)
        {
            Assert.Contains((tile.Jewel_id, tile.Hp, tile.price), new[] { (0, 300, 100), (1, 200, 30), (2, 100, 0) });
            var sprite = tile.GetComponent<SpriteRenderer>().sprite.name;
            Assert.Equal(new[] { "RedJewel", "YellowJewel", "Ground" }[tile.Jewel_id], sprite);
        }
        // Yellow jewels (id 1) must number from 1 to a quarter of all tiles, and red ones (id 0)
        // from 1 to a twentieth. With 200 tiles that is 1 to 50 and 1 to 10.
        Assert.InRange(tiles.Count(t => t.Jewel_id == 1), 1, tiles.Length / 4);
        Assert.InRange(tiles.Count(t => t.Jewel_id == 0), 1, tiles.Length / 20);
    }
}
