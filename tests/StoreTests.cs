/*
 * Exercises the skill store through the hosted player's SkillStoreSystem. It covers opening the
 * store with B, stat buttons that appear only in the store zone near x 18.5, stat prices that
 * double after each buy, and the random skill that a reroll picks for 400. Money is set directly
 * on the player before each purchase, so every assertion follows from a known balance. A joined
 * client's requests are sent as RPCs to check how the host handles them.
 */
using UnityEngine;
using Xunit;

public class StoreTests : Game
{
    [Fact]
    public void BOpensTheStoreAndTheStoreZoneShowsTheStatButtons()
    {
        var player = Host();
        Key(KeyCode.B);
        Assert.True(Visible("StoreSystem"));
        // The store opens anywhere, but its stat buttons show only in the zone; at x 12.5 they
        // hide again.
        Assert.False(Visible("Hp_Btn"));
        Place(player, 18.5f);
        Assert.True(Visible("Speed_Btn") && Visible("Hp_Btn") && Visible("Attack_Btn"));
        Place(player, 12.5f);
        Assert.False(Visible("Hp_Btn"));
        Key(KeyCode.B);
        Assert.False(Visible("StoreSystem"));
        // After Return, B no longer toggles the store.
        Key(KeyCode.Return);
        Key(KeyCode.B);
        Assert.False(Visible("StoreSystem"));
    }

    [Fact]
    public void StatsCostTheShownPriceWhichThenDoubles()
    {
        var player = Host();
        Key(KeyCode.B);
        Place(player, 18.5f);
        player.Money_Networked = 350;
        // Starting from 350, three buys at 100 each leave 50. They raise max Hp and Hp to 150,
        // speed to 5 and attack to 75.
        Do("click Hp_Btn", "click Speed_Btn", "click Attack_Btn");
        Assert.Equal((150f, 150f, 5f, 75f, 50), (player.PlayerMaxHp_Local, player.PlayerHp_Networked, player.PlayerSpeed_Networked, player.PlayerAttack_Networked, player.Money_Networked));
        var store = player.GetComponent<SkillStoreSystem>();
        Assert.Equal(("200", "200", "200"), (store.Hp_Price_TMP.text, store.Speed_Price_TMP.text, store.Attack_Price_TMP.text));
        // Each price is now 200, more than the 50 left, so this second round changes nothing.
        Do("click Hp_Btn", "click Speed_Btn", "click Attack_Btn");
        Assert.Equal((150f, 5f, 75f, 50), (player.PlayerMaxHp_Local, player.PlayerSpeed_Networked, player.PlayerAttack_Networked, player.Money_Networked));

        // A client's requests on the host: its price must be the host's, and its money must cover it.
        var client = Join();
        var clientStore = client.GetComponent<SkillStoreSystem>();
        client.Money_Networked = 150;
        // Trace from 150 money: a -100 Hp price and a Speed price of 1 don't match, so neither
        // runs and speed stays 4. Hp at 100 is paid, leaving 50 with max Hp 150. Attack at 100
        // then exceeds the 50 left, so attack stays 50.
        clientStore.RPC_RequireSetHp(-100);
        clientStore.RPC_RequireSetSpeed(1);
        clientStore.RPC_RequireSetHp(100);
        clientStore.RPC_RequireSetAttack(100);
        Assert.Equal((150f, 4f, 50f, 50, "200"), (client.PlayerMaxHp_Local, client.PlayerSpeed_Networked, client.PlayerAttack_Networked, client.Money_Networked, clientStore.Hp_Price_TMP.text));
    }

    [Fact]
    public void ARerolledSkillIsShownAndBought()
    {
        var red = Host();
        var store = red.GetComponent<SkillStoreSystem>();
        Seconds(1);
        Key(KeyCode.B);
        Assert.True(Visible("Reroll_Btn"));
        Do("click Reroll_Btn");
        // Before a match starts, rerolling shows no buy button.
        Assert.False(Visible("RandomSkillBuy_Btn"));
        Match(red);
        Assert.True(Visible("Reroll_Btn"));
        // Inside the match, the refresh count reads 100.0 % before the reroll.
        Assert.Equal("100.0 %", store.Refresh_Count_TMP.text);
        Do("click Reroll_Btn");
        Assert.Equal(UIManager.Instance.Skill_Names[store.RN], store.Skill_Name.text);
        Assert.Equal(UIManager.Instance.Skill_Explanations[store.RN], store.Skill_Explanation.text);
        Assert.Same(UIManager.Instance.Skill_imgs[store.RN], store.Skill_img.sprite);
        red.Money_Networked = 400;
        Do("click RandomSkillBuy_Btn");
        Assert.True(store.isBuySkill);
        // From 400 the skill costs all of it, leaving 0, except skill 5, which leaves 2900.
        Assert.Equal(store.RN == 5 ? 2900 : 0, red.Money_Networked);
        // A bought skill hides both the buy and the reroll buttons.
        Assert.False(Visible("RandomSkillBuy_Btn") || Visible("Reroll_Btn"));
    }

    [Fact]
    public void EachSkillAppliesItsEffect()
    {
        var (red, _) = Match();
        var store = red.GetComponent<SkillStoreSystem>();
        // Buy sets the skill index directly and funds exactly 400, so effects stack on the same
        // player. Attack 150 after skill 1 becomes 500 after skill 3, and Hp 200 becomes 1200
        // after skill 4.
        void Buy(int skill)
        {
            store.RN = skill;
            red.Money_Networked = 400;
            store.BuyRandomSkill();
        }
        Buy(0);
        Assert.Equal((0.7f, 15f, true), (red.ShotCoolTime, red.BulletSpeed, red.Skill_1_On));
        Buy(1);
        Assert.Equal((100, 150f, 200f, 200f), (red.DiggingPower, red.PlayerAttack_Networked, red.PlayerHp_Networked, red.PlayerMaxHp_Local));
        Buy(2);
        Assert.Equal((3f, true), (red.DodgeDuration, red.Skill_3_On));
        Buy(3);
        Assert.Equal((500f, 8f, 12f, true), (red.PlayerAttack_Networked, red.ShotCoolTime, red.BulletSpeed, red.Skill_4_On));
        Buy(4);
        Assert.Equal((1200f, 1200f), (red.PlayerHp_Networked, red.PlayerMaxHp_Local));
        Buy(5);
        Assert.Equal(2900, red.Money_Networked);
        // At 399, one short of the price, the buy is refused and the balance is untouched.
        red.Money_Networked = 399;
        store.BuyRandomSkill();
        Assert.Equal(399, red.Money_Networked);
    }
}
