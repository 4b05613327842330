using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CombatTests : Game
{
    static NetworkBullet[] Bullets => Object.FindObjectsOfType<NetworkBullet>();

    [Fact]
    public void J15_AnEnemyBulletHurtsAndOwnBulletsDoNot()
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

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void J15_BulletsVanishOnGroundButBigBulletsGoThrough(bool bigBullet, bool through)
    {
        var (red, _) = Match();
        red.Skill_4_On = bigBullet;
        Tile(6.5f, 0).gameObject.SetActive(false);
        Place(red, 6.5f, 0.2f);
        Key(KeyCode.O);
        Seconds(0.3f);
        Assert.Equal(through, Bullets.Any());
        Assert.Equal(bigBullet, Bullets.Any(b => b.isBigBullet));
    }

    [Fact]
    public void J15_TheThrowingStarRolls()
    {
        var (red, _) = Match();
        red.Skill_1_On = true;
        Key(KeyCode.O);
        Frames(5);
        Assert.True(Bullets.Single().isRoll);
        Assert.NotEqual(0, Bullets.Single().transform.eulerAngles.y);
    }

    [Fact]
    public void J16_DodgingLetsBulletsMissAndBlocksShots()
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

    [Fact]
    public void J17_J18_TheDeadDropACoinAndRespawnWithAThirdOfTheirMoney()
    {
        var (red, blue) = Match();
        red.Money_Networked = 300;
        Place(red, 12.5f);
        Place(blue, 9.5f);
        blue.TryShot();
        Seconds(1.1f);
        blue.TryShot();
        Seconds(0.5f);
        Assert.True(red.isDead);
        var coin = Object.FindObjectsOfType<NetworkCoins>().Single();
        Assert.Equal(12.5f, coin.transform.position.x, 1);
        Assert.True(Find<TMP_Text>("PlayerDeadTimer_TMP").enabled);
        Seconds(6);
        Assert.False(red.isDead);
        Assert.Equal((6.5f, 100f, 100), (red.transform.position.x, red.PlayerHp_Networked, red.Money_Networked));
        Place(blue, 12.5f);
        Assert.Equal(400, blue.Money_Networked);
        Assert.Empty(Object.FindObjectsOfType<NetworkCoins>());
    }

    [Fact]
    public void J19_TheOwnChestTakesMoneyAndTheEnemyChestIsRobbedOnce()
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
