/*
 * Runs the in-game store for one networked player: it shows or hides the stat buttons, fills in
 * the status and money labels, and handles buying stat upgrades and one random skill. Each
 * purchase goes from a local button handler to a request RPC on the state authority, then to an
 * effect RPC on all peers that changes fields on the player component on the same object. The
 * price labels double as price storage: the handlers and request RPCs parse them, and double them
 * after a purchase. The random-skill flow needs a reroll before a buy, and a buy ends both for
 * good.
 */
using UnityEngine;
using Fusion;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class SkillStoreSystem : NetworkBehaviour
{

    #region store system
    [Header("TargetPlayer")]
    [SerializeField]
    Player_Host_Custom TargetPlayer;

    [Header("StoreSystem_object")]
    public GameObject StoreSystem;
    public GameObject Speed_Btn;
    public GameObject Hp_Btn;
    public GameObject Attack_Btn;
    public GameObject Unique_Skill_Btn;
    public GameObject Reroll_Btn;
    public GameObject RandomSkillBuy_Btn;

    [Header("StoreSystem_text")]
    public TMP_Text Speed_Status_TMP;
    public TMP_Text Speed_Price_TMP;
    public TMP_Text Hp_Status_TMP;
    public TMP_Text Hp_Price_TMP;
    public TMP_Text Attack_Status_TMP;
    public TMP_Text Attack_Price_TMP;
    public TMP_Text Cash_In_Hand_TMP;
    public TMP_Text Refresh_Count_TMP;
    /// <summary>
    /// Seconds since the last reroll; the reroll button comes back once this passes 60, so 59 makes
    /// the first reroll available about one second after start.
    /// </summary>
    float RefreshCounter = 59;

    [Header("StoreSystem_RandomSkill")]
    public TMP_Text Skill_Name;
    public TMP_Text Skill_Explanation;
    public Image Skill_img;
    /// <summary>
    /// Set after a random skill is bought; this class never sets it back to false, so the counter
    /// and the reroll button stay stopped for the rest of the session.
    /// </summary>
    public bool isBuySkill;
    /// <summary>
    /// Index of the skill rolled by the last reroll, from 0 to 5, into the UIManager skill arrays,
    /// and the case chosen in BuyRandomSkill.
    /// </summary>
    public int RN;

    public override void Spawned()
    {
        // The player's stats live on a component on this same object, so it must be present before
        // any button handler or RPC runs.
        TargetPlayer = gameObject.GetComponent<Player_Host_Custom>();
    }
    private void Update()
    {
        // Only the owning client drives its own buttons, re-applying their state every frame from
        // the player's CanBuySkill flag.
        if (HasInputAuthority)
        {
            if (TargetPlayer.CanBuySkill)
            {
                // With Skill_3_On (set by the dodge skill) the speed button is not shown again,
                // though it is still hidden when buying is turned off.
                if (!TargetPlayer.Skill_3_On)
                    Speed_Btn.SetActive(true);

                Hp_Btn.SetActive(true);
                Attack_Btn.SetActive(true);
                
            }
            else if (!TargetPlayer.CanBuySkill)
            {
                Speed_Btn.SetActive(false);
                Hp_Btn.SetActive(false);
                Attack_Btn.SetActive(false);
            }
        }

        // After a skill purchase the refresh timer no longer advances, so the reroll button is
        // never shown again.
        if (isBuySkill)
        {
            return;
        }
        else
        {
            if (RefreshCounter <= 60)
            {
                RefreshCounter += Time.deltaTime;
            }
            else if (RefreshCounter > 60)
            {

                // Runs every frame once the counter passes 60; the counter stops there (e.g.
                // 60.02) until a reroll resets it to 0.
                Reroll_Btn.SetActive(true);
                Refresh_Count_TMP.enabled = false;
            }
        }
    }
    public override void Render()
    {
        if (HasInputAuthority)
        {
            UpdateStorePanel();

            // Shows the timer as a percentage of 60 seconds, e.g. 30 seconds gives "50.0 %"; it
            // can read slightly above 100 once the counter passes 60.
            Refresh_Count_TMP.text = (RefreshCounter / 60 * 100).ToString("F1") + " %";
        }
    }




    public void UpdateStorePanel()
    {
        // Each label shows the current value and the gain per purchase, matching the +1, +50 and
        // +25 applied by the stat RPCs.
        Speed_Status_TMP.text = "현재 : " + TargetPlayer.PlayerSpeed_Networked.ToString() + " / +1";
        Hp_Status_TMP.text = "현재 : " + TargetPlayer.PlayerMaxHp_Local.ToString() + " / +50";
        Attack_Status_TMP.text = "현재 : " + TargetPlayer.PlayerAttack_Networked.ToString() + " / +25";

        Cash_In_Hand_TMP.text = "소지금 : " + TargetPlayer.Money_Networked.ToString();
    }

    public void OnOffStorePanel()
    {

        // Toggles the store panel between shown and hidden.
        if (StoreSystem.activeSelf == true)
        {
            StoreSystem.SetActive(false);
        }
        else if (StoreSystem.activeSelf == false)
        {
            StoreSystem.SetActive(true);
        }
    }

    public void SetHpStat()
    {
        // The price is read from the label, so the label must hold a plain integer;
        // Convert.ToInt32 throws a FormatException otherwise.
        int NowPrice = System.Convert.ToInt32(Hp_Price_TMP.text);

        if (TargetPlayer.Money_Networked >= NowPrice)
        {
            TargetPlayer.audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[13]);
            RPC_RequireSetHp(NowPrice);
            // Each purchase doubles the shown price, e.g. a label reading 100 becomes 200, then
            // 400.
            Hp_Price_TMP.text = (NowPrice * 2).ToString();
        }
        
    }
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority, HostMode = RpcHostMode.SourceIsHostPlayer)]
    public void RPC_RequireSetHp(int Hp_price)
    {
        // The state authority accepts the request only if the sent price still equals its own
        // label and the player can afford it, so a price from a stale label is ignored.
        if (Hp_price == System.Convert.ToInt32(Hp_Price_TMP.text) && TargetPlayer.Money_Networked >= Hp_price)
        {
            // Doubles the price label on the state authority's side.
            Hp_Price_TMP.text = (Hp_price * 2).ToString();
            RPC_SetHpStat(Hp_price);
        }
    }


    [Rpc(RpcSources.StateAuthority, RpcTargets.All, HostMode = RpcHostMode.SourceIsServer)]
    public void RPC_SetHpStat(int Hp_price)
    {
        // Runs on every peer; max HP grows by 50 and current HP is refilled to the new max, so
        // buying HP also heals.
        TargetPlayer.PlayerMaxHp_Local += 50;
        TargetPlayer.PlayerHp_Networked = TargetPlayer.PlayerMaxHp_Local;
        TargetPlayer.Money_Networked -= Hp_price;
    }



    public void SetSpeedStat()
    {
        // Same flow as the HP purchase: parse the label, check money, request, then double the
        // label.
        int NowPrice = System.Convert.ToInt32(Speed_Price_TMP.text);

        if (TargetPlayer.Money_Networked >= NowPrice)
        {
            TargetPlayer.audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[13]);
            RPC_RequireSetSpeed(NowPrice);
            Speed_Price_TMP.text = (NowPrice * 2).ToString();
        }
    }
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority, HostMode = RpcHostMode.SourceIsHostPlayer)]
    public void RPC_RequireSetSpeed(int Speed_price)
    {
        // Same price and money check as the HP request, for speed.
        if (Speed_price == System.Convert.ToInt32(Speed_Price_TMP.text) && TargetPlayer.Money_Networked >= Speed_price)
        {
            Speed_Price_TMP.text = (Speed_price * 2).ToString();
            RPC_SetSpeedStat(Speed_price);
        }
    }


    [Rpc(RpcSources.StateAuthority, RpcTargets.All, HostMode = RpcHostMode.SourceIsServer)]
    public void RPC_SetSpeedStat(int Speed_price)
    {
        // Adds one to speed and takes the price the request was accepted at.
        TargetPlayer.PlayerSpeed_Networked += 1;
        TargetPlayer.Money_Networked -= Speed_price;
    }

    public void SetAttackStat()
    {
        // Same flow as the HP purchase, for attack.
        int NowPrice = System.Convert.ToInt32(Attack_Price_TMP.text);

        if (TargetPlayer.Money_Networked >= NowPrice)
        {
            TargetPlayer.audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[13]);
            RPC_RequireSetAttack(NowPrice);
            Attack_Price_TMP.text = (NowPrice * 2).ToString();
        }

    }
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority, HostMode = RpcHostMode.SourceIsHostPlayer)]
    public void RPC_RequireSetAttack(int Attack_price)
    {
        // Same price and money check as the HP request, for attack.
        if (Attack_price == System.Convert.ToInt32(Attack_Price_TMP.text) && TargetPlayer.Money_Networked >= Attack_price)
        {
            Attack_Price_TMP.text = (Attack_price * 2).ToString();
            RPC_SetAttackStat(Attack_price);
        }
    }


    [Rpc(RpcSources.StateAuthority, RpcTargets.All, HostMode = RpcHostMode.SourceIsServer)]
    public void RPC_SetAttackStat(int Attack_price)
    {
        // Adds 25 attack per purchase.
        TargetPlayer.PlayerAttack_Networked += 25;
        
        TargetPlayer.Money_Networked -= Attack_price;
    }


    #region Random Skill

    public void RerollRandomSkill()
    {
        // Does nothing unless the player's CanRerollSkill flag is set; the button itself is only
        // shown after the 60-second counter.
        if (!TargetPlayer.CanRerollSkill)
        {
            return;
        }
        else
        {
            TargetPlayer.audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[13]);
            // Integer Random.Range excludes its upper bound, so RN is 0 to 5 and each UIManager
            // array needs at least six entries.
            RN = UnityEngine.Random.Range(0, 6);
            Skill_Name.text = UIManager.Instance.Skill_Names[RN];
            Skill_img.sprite = UIManager.Instance.Skill_imgs[RN];
            Skill_Explanation.text = UIManager.Instance.Skill_Explanations[RN];

            // Restarts the 60-second wait and swaps the reroll button for the buy button until the
            // counter runs out again.
            RefreshCounter = 0;
            Reroll_Btn.SetActive(false);
            RandomSkillBuy_Btn.SetActive(true);

            Refresh_Count_TMP.enabled = true;
        }
    }


    public void BuyRandomSkill()
    {
        // Every random skill costs a flat 400; the check here is local and the request RPCs check
        // again on the state authority.
        if(TargetPlayer.Money_Networked >= 400)
        {
            TargetPlayer.audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[14]);
            if (RN == 0)
            {
                // The state authority applies the effect RPC directly; other peers send a request
                // that re-checks money before forwarding it.
                if (Object.HasStateAuthority)
                {
                    RPC_ThrowingStar();
                }
                else
                {
                    RPC_RequestThrowingStar();
                }
            }

            else if (RN == 1)
            {
                if (Object.HasStateAuthority)
                {
                    RPC_DiggingPower();
                }
                else
                {
                    RPC_RequestDiggingPower();
                }

            }

            else if (RN == 2)
            {
                if (Object.HasStateAuthority)
                {
                    RPC_DodgePower();
                }
                else
                {
                    RPC_RequestDodgePower();
                }

            }

            else if (RN == 3)
            {
                if (Object.HasStateAuthority)
                {
                    RPC_BulletPower();
                }
                else
                {
                    RPC_RequestBulletPower();
                }

            }

            else if (RN == 4)
            {
                if (Object.HasStateAuthority)
                {
                    RPC_Tank();
                }
                else
                {
                    RPC_RequestTank();
                }

            }

            else if (RN == 5)
            {
                if (Object.HasStateAuthority)
                {
                    RPC_LotMoney();
                }
                else
                {
                    RPC_RequestLotMoney();
                }

            }


            // Set whatever the value of RN, ending rerolls and further random buys.
            isBuySkill = true;

            RandomSkillBuy_Btn.SetActive(false);
            Reroll_Btn.SetActive(false);
        }
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_RequestThrowingStar()
    {
        // Checks 400 again on the state authority before applying the effect to all peers.
        if (Object.HasStateAuthority && TargetPlayer.Money_Networked >= 400)
            RPC_ThrowingStar();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_ThrowingStar()
    {
        TargetPlayer.Money_Networked -= 400;
        // A 0.7 cooldown and bullet speed 15, with Skill_1_On marking this skill as owned.
        TargetPlayer.ShotCoolTime = 0.7f;
        TargetPlayer.BulletSpeed = 15f;
        TargetPlayer.Skill_1_On = true;
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_RequestDiggingPower()
    {
        if (Object.HasStateAuthority && TargetPlayer.Money_Networked >= 400)
            RPC_DiggingPower();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_DiggingPower()
    {
        TargetPlayer.Money_Networked -= 400;
        // Adds 100 each to attack, current HP and max HP, on top of setting DiggingPower.
        TargetPlayer.DiggingPower = 100;
        TargetPlayer.PlayerAttack_Networked += 100f;
        TargetPlayer.PlayerHp_Networked += 100f;
        TargetPlayer.PlayerMaxHp_Local += 100f;
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_RequestDodgePower()
    {
        if (Object.HasStateAuthority && TargetPlayer.Money_Networked >= 400)
            RPC_DodgePower();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_DodgePower()
    {
        TargetPlayer.Money_Networked -= 400;
        // Sets Skill_3_On, which keeps the speed upgrade button from being shown again in Update.
        TargetPlayer.DodgeDuration = 3;
        TargetPlayer.Skill_3_On = true;
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_RequestBulletPower()
    {
        if (Object.HasStateAuthority && TargetPlayer.Money_Networked >= 400)
            RPC_BulletPower();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_BulletPower()
    {
        TargetPlayer.Money_Networked -= 400;
        // Replaces attack with 500 rather than adding to it, so earlier attack upgrades are
        // overwritten, and trades it for an 8 cooldown.
        TargetPlayer.PlayerAttack_Networked = 500f;
        TargetPlayer.ShotCoolTime = 8f;
        TargetPlayer.BulletSpeed = 12f;
        TargetPlayer.Skill_4_On = true;
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_RequestTank()
    {
        if (Object.HasStateAuthority && TargetPlayer.Money_Networked >= 400)
            RPC_Tank();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_Tank()
    {
        TargetPlayer.Money_Networked -= 400;
        // Adds 1000 to both current and max HP.
        TargetPlayer.PlayerHp_Networked += 1000f;
        TargetPlayer.PlayerMaxHp_Local += 1000f;
    }


    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    private void RPC_RequestLotMoney()
    {
        if (Object.HasStateAuthority && TargetPlayer.Money_Networked >= 400)
            RPC_LotMoney();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_LotMoney()
    {
        // The net result is +2500 money after the 400 cost.
        TargetPlayer.Money_Networked -= 400;
        TargetPlayer.Money_Networked += 2900;
    }
    #endregion

    #endregion


}
