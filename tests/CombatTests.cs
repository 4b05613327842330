using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CombatTests : Game
{
    static NetworkBullet[] Bullets => Object.FindObjectsOfType<NetworkBullet>();

    [Fact]
    public void AnEnemyBulletHurtsAndOwnBulletsDoNot()
    {
        var (red, blue) = Match();
        Place(blue, 10.5f);
        Key(KeyCode.O);
        var bullet = Bullets.Single();
        Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.True(Find<TMP_Text>("ShotCoolTimer_TMP").enabled);
        Assert.InRange(Find<UnityEngine.UI.Image>("Shot_Cooldown_img").fillAmount, 0.9f, 1);
        Seconds(0.5f);
        Assert.Equal((100f, 50f), (red.PlayerHp_Networked, blue.PlayerHp_Networked));
        Assert.True(blue.BloodingParticleEffect.isPlaying);
        Assert.Empty(Bullets);
        Seconds(1);
        Assert.False(Find<TMP_Text>("ShotCoolTimer_TMP").enabled);
    }

    // In a hole at the map's left edge: ground to the right, prohibited ground to the left.
    [Theory]
    [InlineData(false, KeyCode.D, false)]
    [InlineData(true, KeyCode.D, true)]
    [InlineData(true, KeyCode.A, false)]
    public void BulletsVanishOnGroundButBigBulletsGoThroughAllButProhibitedGround(bool bigBullet, KeyCode turn, bool through)
    {
        var (red, _) = Match();
        red.Skill_4_On = bigBullet;
        Tile(6.5f, 0).gameObject.SetActive(false);
        Place(red, 6.5f, 0.2f);
        Key(turn);
        Key(KeyCode.O);
        Seconds(0.3f);
        Assert.Equal(through, Bullets.Any(b => b.isBigBullet == bigBullet));
    }

    [Fact]
    public void TheThrowingStarRolls()
    {
        var (red, _) = Match();
        red.Skill_1_On = true;
        Key(KeyCode.O);
        Frames(5);
        Assert.True(Bullets.Single().isRoll);
        Assert.NotEqual(0, Bullets.Single().transform.eulerAngles.y);
    }

    [Fact]
    public void DodgingLetsBulletsMissAndBlocksShots()
    {
        var (red, blue) = Match();
        red.Skill_3_On = true;
        Place(red, 12.5f);
        Place(blue, 9.5f);
        Key(KeyCode.U);
        Assert.Equal(14, red.PlayerSpeed_Networked);
        Assert.True(red.GetComponent<Animator>().GetBool("isDodge"));
        Assert.True(Find<TMP_Text>("DodgeCoolTimer_TMP").enabled);
        blue.TryShot();
        Key(KeyCode.O);
        Assert.Single(Bullets);
        Seconds(0.5f);
        Assert.Equal(100f, red.PlayerHp_Networked);
        Assert.Single(Bullets);
        Seconds(1);
        Assert.Equal(4, red.PlayerSpeed_Networked);
        Seconds(3.5f);
        Assert.False(Find<TMP_Text>("DodgeCoolTimer_TMP").enabled);
    }

    // The host's player, walking away from the other's shot, in the red or the blue team.
    [Theory]
    [InlineData(true, 6.5f)]
    [InlineData(false, 30.5f)]
    public void TheDeadStopDropACoinAndRespawnAtTheirBaseWithAThirdOfTheirMoney(bool red, float baseX)
    {
        var (player, other) = Match();
        if (!red) (player.TeamColor, other.TeamColor) = (Color.blue, Color.red);
        player.Money_Networked = 300;
        player.PlayerMaxHp_Local = 150;
        player.PlayerHp_Networked = 50;
        Place(player, 12.5f);
        Place(other, 9.5f);
        Engine.KeyDown(KeyCode.D);
        other.TryShot();
        Seconds(1);
        Engine.KeyUp(KeyCode.D);
        Assert.True(player.isDead);
        var coin = Object.FindObjectsOfType<NetworkCoins>().Single();
        Assert.True(Find<TMP_Text>("PlayerDeadTimer_TMP").enabled);
        Seconds(2);
        Assert.Equal(0, player.GetComponent<Rigidbody2D>().velocity.x);
        Assert.InRange(player.transform.position.x - coin.transform.position.x, 1, 3);
        Seconds(4);
        Assert.False(player.isDead);
        Assert.Equal((baseX, 150f, 100), (player.transform.position.x, player.PlayerHp_Networked, player.Money_Networked));
        Place(other, coin.transform.position.x);
        Assert.Equal(400, other.Money_Networked);
        Assert.Empty(Object.FindObjectsOfType<NetworkCoins>());
    }

    [Fact]
    public void TheOwnChestTakesMoneyAndTheEnemyChestIsRobbedOnce()
    {
        var (red, blue) = Match();
        var redChest = Find<NetworkChest>("Red_Chest");
        red.Money_Networked = 200;
        Place(red, 8.5f);
        Assert.Equal((200, 0), (redChest.TeamScore, red.Money_Networked));
        Place(blue, 8.5f);
        Assert.Equal((100, 100), (redChest.TeamScore, blue.Money_Networked));
        Assert.Equal("털림...", redChest.isRobbed_TMP.text);
        Place(blue, 12.5f);
        Place(blue, 8.5f);
        Assert.Equal((100, 100), (redChest.TeamScore, blue.Money_Networked));
    }
}
