/*
 * Drives one networked player in a Photon Fusion 2D match. Each network tick, FixedUpdateNetwork
 * reads NetInput, sets horizontal velocity, and reacts to newly pressed buttons by jumping,
 * digging ground tiles, shooting or dodging. [Networked] properties carry the shared state
 * (health, money, team, timers, flags), and Render, Update and LateUpdate push that state into the
 * animator, the sprite and the world and overlay text. Physics callbacks apply bullet damage, coin
 * pickups, store access and team color. Work that belongs to the state authority is called
 * directly there and sent as RPCs from other peers. A lethal hit sets isDead, which Dead then
 * turns into a timed respawn.
 */
using Dig_Dirvers;
using Fusion;
using Fusion.Addons.Physics;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player_Host_Custom : NetworkBehaviour
{
    [Header("Player Component")]
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private SpriteRenderer SR;
    [SerializeField]
    private NetworkRigidbody2D RB_Network;
    [SerializeField]
    private float JumpForce = 4.5f;
    [SerializeField]
    public ParticleSystem DiggingParticleEffect;
    [SerializeField]
    public ParticleSystem BloodingParticleEffect;
    [SerializeField]
    public AudioSource audioSource_Player;

    [Header("Player World Canvas")]
    [SerializeField]
    private TMP_Text PlayerName_TMP;
    [SerializeField]
    private TMP_Text PlayerCoins_TMP;
    [SerializeField]
    private TMP_Text PlayerHp_TMP;
    [SerializeField]
    private TMP_Text PlayerDeadTimer_TMP;
    
    [Header("Player Overlay Canvas")]
    [SerializeField]
    private GameObject StoreSystem;
    [SerializeField]
    private GameObject SkillSystem;
    [SerializeField]
    private Image Shot_Cooldown_img;
    [SerializeField]
    private Image Dodge_Cooldown_img;
    [SerializeField]
    private TMP_Text ShotCoolTimer_TMP;
    [SerializeField]
    private TMP_Text DodgeCoolTimer_TMP;

    
    [Header("Player Skill Variable")]
    [SerializeField]
    private SkillStoreSystem SkillStoreSystem;
    [SerializeField]
    private int layerMask_Ground;
    /// <summary>
    /// Second phase of death: false until Dead has started DeadCD and dropped a coin, then true
    /// until the respawn completes.
    /// </summary>
    [Networked]
    [SerializeField]
    private NetworkBool isRespawnTime { get; set; } = false;
    public int DiggingPower = 50;
    public float BulletSpeed = 10f;
    public float ShotCoolTime = 1f;
    public float DodgeCoolTime = 5f;
    /// <summary>
    /// The dodge ends once DodgeCD's remaining time falls to this value. With DodgeCoolTime 5 the
    /// dodge lasts 5 − 4 = 1 second, and the last 4 seconds are cooldown only.
    /// </summary>
    public float DodgeDuration = 4f; //회피 시간
    /// <summary>
    /// Counts down by Runner.DeltaTime each tick. TryDigging refuses to dig while it is zero or
    /// above and sets it back to 0.1.
    /// </summary>
    public float DigCoolTime = 0.1f;//파는 시간
    public float RespawnTime = 3f;
    public float RNSkillTime;
    public bool Skill_1_On = false;
    public bool Skill_3_On = false;
    public bool Skill_4_On = false;

    [Header("Player Local Variable")]
    public float PlayerMaxHp_Local;
    private bool isPlayedJumpSound = false;

    [Header("Network Variable")]
    [SerializeField]
    private NetworkPrefabRef BulletPrefab;
    [SerializeField]
    private NetworkPrefabRef BigBulletPrefab;
    [SerializeField]
    private NetworkPrefabRef ThrowingStarsPrefab;
    [SerializeField]
    private NetworkPrefabRef Coin;

    // 닉네임
    [Networked]
    [SerializeField]
    public NetworkString<_16> NickName { get; set; }

    // 이동 및 공격 monitoring 
    [Networked]
    [SerializeField]
    private NetworkButtons PreviousButtons { get; set; }

    /// <summary>
    /// Started by TryShot. Update shows its remaining time, and FixedUpdateNetwork uses it to
    /// restore CanShoot.
    /// </summary>
    [Networked]
    [SerializeField]
    private TickTimer ShotCD { get; set; }
    [Networked]
    [SerializeField]
    private TickTimer DodgeCD { get; set; }
    /// <summary>
    /// Started by Dead when death begins. UpdateInformation shows its remaining seconds above the
    /// player.
    /// </summary>
    [Networked]
    [SerializeField]
    private TickTimer DeadCD { get; set; }

    /// <summary>
    /// Re-derived from TeamColor by UpdateInformation and handed to bullets as their team marker.
    /// </summary>
    [Networked]
    [SerializeField]
    public NetworkBool TeamBool   { get; set; }  // true -> Red Team , false -> Blue Team
    [Networked]
    [SerializeField] 
    private NetworkBool isGrounded { get; set; }
    [Networked]
    [SerializeField]
    private NetworkBool isWalk { get; set; } = false;
    [Networked]
    [SerializeField]
    private NetworkBool isJump { get; set; } = false;
    [Networked]
    [SerializeField]
    public NetworkBool isDead { get; set; } = false;
    [Networked]
    [SerializeField]
    public NetworkBool isInvincible { get; set; } = false;
    [Networked]
    [SerializeField]
    private NetworkBool isDodge { get; set; } = false;
    [Networked]
    [SerializeField]
    private NetworkBool CanShoot { get; set; } = false;
    [Networked]
    [SerializeField]
    public NetworkBool CanBuySkill { get; set; } = false;
    [Networked]
    [SerializeField]
    public NetworkBool CanRerollSkill { get; set; } = false;
    /// <summary>
    /// Set from the sign of horizontal input. It also picks the shot direction, with true meaning
    /// left.
    /// </summary>
    [Networked]
    [SerializeField]
    private NetworkBool FlipX { get; set; } = false;
    [Networked]
    [SerializeField]
    public Color TeamColor { get; set; }

    //player Stat
    [Networked]
    [SerializeField]
    public float PlayerHp_Networked            { get; set; }
    [Networked]
    [SerializeField]
    public float PlayerAttack_Networked        { get; set; }
    [Networked]
    [SerializeField]
    public float PlayerSpeed_Networked          { get; set; }
    [Networked]
    [SerializeField]
    public int Money_Networked                 { get; set; }


    /// <summary>
    /// Incremented once for each shot fired by TryShot.
    /// </summary>
    [Networked]
    private int shotsoundSync { get; set; }


    private void Awake()
    {
        // A mask with only the Ground layer's bit set, used by the dig raycast. It replaces any
        // value set in the inspector.
        layerMask_Ground = 1 << LayerMask.NameToLayer("Ground");
        // These assignments override the field initializers and inspector values, so RespawnTime
        // becomes 6 rather than 3.
        PlayerMaxHp_Local = 100f;
        ShotCoolTime = 1f;
        DodgeCoolTime = 5f;
        DigCoolTime = 0.1f;
        RespawnTime = 6f;
    }

    private void Update()
    {
        //jump sound
        if (isJump && !isPlayedJumpSound)
        {
            // Latches so the jump sound plays once per jump. OnCollisionEnter2D clears the latch
            // on landing.
            isPlayedJumpSound = true;
            audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[7]);
        }

        //Timer
        ShotCoolTimer_TMP.text = ShotCD.RemainingTime(Runner).GetValueOrDefault().ToString("F1") + "s";
        // The fill is the fraction of cooldown left: 0.5 s remaining of ShotCoolTime 1 gives 0.5.
        // A timer that is not running yields 0, so the bar is empty.
        Shot_Cooldown_img.fillAmount = ShotCD.RemainingTime(Runner).GetValueOrDefault() / ShotCoolTime;
        if (ShotCD.ExpiredOrNotRunning(Runner))
        {
            ShotCoolTimer_TMP.enabled = false;
        }
        else
        {
            ShotCoolTimer_TMP.enabled = true;
        }


        DodgeCoolTimer_TMP.text = DodgeCD.RemainingTime(Runner).GetValueOrDefault().ToString("F1") + "s";
        // The same fraction for dodge: 2.5 s left of DodgeCoolTime 5 fills half the image, and the
        // bar starts full when a dodge begins.
        Dodge_Cooldown_img.fillAmount = DodgeCD.RemainingTime(Runner).GetValueOrDefault() / DodgeCoolTime;
        if (DodgeCD.ExpiredOrNotRunning(Runner))
        {
            DodgeCoolTimer_TMP.enabled = false;
        }
        else
        {
            DodgeCoolTimer_TMP.enabled = true;
        }

    }

    private void LateUpdate()
    {
        // Applied each frame from the networked FlipX, so every peer shows the same facing.
        SR.flipX = FlipX;
    }

    public override void Spawned()
    {
        // Runs on every peer and resets per-spawn state: health 100, speed 4, attack 50, money 0.
        isDead = false;
        isInvincible = true;
        CanShoot = true;
        AudioManager.Instance.audioSource_PlayerList.Add(audioSource_Player);
        PlayerHp_Networked = 100f;
        PlayerSpeed_Networked = 4f;
        PlayerAttack_Networked = 50f;
        Money_Networked = 0;

        // Only the owning client wires up the camera, the store UI and the nickname. Every other
        // peer hides the skill overlay.
        if (HasInputAuthority)
        {
            settingPlayer();
        }
        else if (!HasInputAuthority)
        {
            SkillSystem.SetActive(false);
        }


        if (HasStateAuthority)
        {
            // The state authority starts every player red. TeamColor changes later when the player
            // enters a Red or Blue trigger.
            TeamBool = true;
            TeamColor = Color.red;
        }

        UIManager.Instance.WaitingPanel.SetActive(false);
        Runner.ProvideInput = true;
    }

    public void settingPlayer()
    {
        // The name comes from the title menu. It is set locally and then sent by RPC, so the state
        // authority stores the networked copy.
        string curName = TitleMenu.curNickName;
        UIManager.Instance.LocalPlayerName = curName;
        NickName = curName;
        // If either setup step throws, the scene is reloaded and the cooldown reset and nickname
        // RPC are skipped.
        if (!TrySetCameraFollow())
        {
            ReloadScene();
            return;
        }

        if (!TrySetStoreSystem())
        {
            ReloadScene();
            return;
        }

        ResetCooldown();
        RPC_SetNickName(curName);
    }

    private bool TrySetCameraFollow()
    {
        try
        {
            // Any exception here is caught and reported as false. That includes a missing main
            // camera, a missing Follow_Camera component, or no child at index 0.
            Follow_Camera focusCam = Camera.main.GetComponent<Follow_Camera>();
            // Child 0 is the camera anchor that UpdateCameraTransform keeps on the player.
            focusCam.Target_Transform = transform.GetChild(0);
            focusCam.isFollowStart = true;
            return true;
        }
        catch
        {
            return false;
        }
    }

    private bool TrySetStoreSystem()
    {
        try
        {
            UIManager.Instance.StoreSystem = StoreSystem;
            return true;
        }
        catch
        {
            return false;
        }
    }

    private void ReloadScene()
    {
        // Queues a warning text for WarningMessage and destroys the UI and audio manager objects.
        // It then reloads the active scene by build index.
        WarningMessage.Instance.isPrintMessage = true;
        WarningMessage.Instance.Message = "설정 초기화 중 오류 발생으로 세션에서 나와졌습니다.\n원활한 네트워크 환경을 유지해 주세요.";
        Destroy(UIManager.Instance.gameObject);
        Destroy(AudioManager.Instance.gameObject);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public override void Render()
    {
        UpdateCameraTransform();
        // While dead, the walk, jump and dodge parameters stay frozen at their last values, so
        // only isDead changes the animation.
        if (!isDead)
        {
            animator.SetBool("isWalk", isWalk);
            animator.SetBool("isJump", isJump);
            animator.SetBool("isDodge", isDodge);
        }
        animator.SetBool("isDead", isDead);
       
        UpdateInformation();
    }

    public override void FixedUpdateNetwork()
    {
        UpdateCameraTransform();
        // Input is processed only while alive. While dead, every tick goes to Dead instead, and
        // PreviousButtons is left unchanged.
        if (GetInput(out NetInput input) && !isDead)
        {
            input.Direction.Normalize();
            isWalk = input.Direction != Vector2.zero;
            if (input.Direction.x > 0)
            {
                FlipX = false;
            }
            else if (input.Direction.x < 0)
            {
                FlipX = true;
            }
            // Only x is replaced, so y keeps gravity and jump momentum. For example, speed 4 with
            // direction x 1 gives a horizontal velocity of 4.
            Vector2 vel = RB_Network.Rigidbody.velocity;
            vel.x = PlayerSpeed_Networked * input.Direction.x;
            RB_Network.Rigidbody.velocity = vel;
            // WasPressed compares against the previous tick's buttons, so a held button fires
            // once. isGrounded stays false until the next ground contact.
            if (input.Buttons.WasPressed(PreviousButtons, InputButton.Jump) && isGrounded)
            {
                vel.y = JumpForce;
                RB_Network.Rigidbody.velocity = vel;
                isGrounded = false;
                isJump = true;
            }

            // The else-if chain allows at most one dig direction per tick, checked in the order
            // up, down, left, right, and only while grounded.
            if (input.Buttons.WasPressed(PreviousButtons, InputButton.Dig_up) && isGrounded)
            {
                TryDigging(Vector2.up);
            }
            else if (input.Buttons.WasPressed(PreviousButtons, InputButton.Dig_down) && isGrounded)
            {
                TryDigging(Vector2.down);
            }
            else if (input.Buttons.WasPressed(PreviousButtons, InputButton.Dig_left) && isGrounded)
            {
                TryDigging(Vector2.left);
            }
            else if (input.Buttons.WasPressed(PreviousButtons, InputButton.Dig_right) && isGrounded)
            {
                TryDigging(Vector2.right);
            }
            if (input.Buttons.WasPressed(PreviousButtons, InputButton.Shoot))
            {
                TryShot();
            }
            if (input.Buttons.WasPressed(PreviousButtons, InputButton.Dodge))
            {
                TryDodge();
            }
            // Saved after all checks, so the next tick's WasPressed treats this tick as the
            // previous one.
            PreviousButtons = input.Buttons;
        }
        else if (isDead)
        {
            Dead();
        }

        if (isDodge)
        {
            // With DodgeCD started at 5 s, remaining time reaches 4 after about 1 s, which ends
            // the dodge. Skill_3 then undoes the +10 from TryDodge (speed 4 → 14 → 4). A timer
            // that is not running gives null here, and the comparison is false.
            if (DodgeCD.RemainingTime(Runner) <= DodgeDuration)
            {
                isDodge = false;
                CanShoot = true;
                if (Skill_3_On)
                {
                    PlayerSpeed_Networked -= 10f;
                }
            }
        }
        else if (!CanShoot)
        {
            // Restores shooting once the shot timer reads zero. This branch is skipped while
            // dodging, so after a dodge CanShoot comes back from the dodge-end branch instead.
            if (ShotCD.RemainingTime(Runner) == 0)
            {
                CanShoot = true;
            }
        }
        
        // Decrements only while not negative, so the value stops just below zero. With a tick
        // delta of 1/60 s, the 0.1 cooldown lasts about six ticks.
        if(DigCoolTime>=0)DigCoolTime -= Runner.DeltaTime;
    }  // 호스트에서 일정주기로 실행
    private void UpdateCameraTransform()
    {
        // Keeps child 0 on the player's x and y at z −10.
        this.gameObject.transform.GetChild(0).position = transform.position + new Vector3(0, 0, -10);
    }

    private void UpdateInformation()
    {
        PlayerName_TMP.text = NickName.ToString();
        PlayerName_TMP.color = TeamColor;
        // TeamBool is re-derived from TeamColor every render frame: red gives true, and any other
        // color gives false.
        if (TeamColor == Color.red)
        {
            TeamBool = true;
        }
        else
        {
            TeamBool = false;
        }
        PlayerHp_TMP.text = PlayerHp_Networked.ToString();
        PlayerCoins_TMP.text = Money_Networked.ToString();

        if (isDead)
        {
            PlayerDeadTimer_TMP.enabled = true;
            // Shows the seconds left until respawn, with one decimal place.
            PlayerDeadTimer_TMP.text = DeadCD.RemainingTime(Runner).GetValueOrDefault().ToString("F1");
        }
        else
        {
            PlayerDeadTimer_TMP.enabled = false;
        }
    }

    private void Dead()
    {
        // Second phase: runs once the started respawn timer reads zero. A timer that is not
        // running gives null, which never equals 0.
        if (DeadCD.RemainingTime(Runner) == 0 & isRespawnTime)
        {
            isRespawnTime = false;
            // Money is cut to a third with integer division, so 1000 becomes 333. The player then
            // teleports to x 6.5 for red or x 30.5 otherwise, at y 1.2.
            PlayerHp_Networked = PlayerMaxHp_Local;
            Money_Networked /= 3;
            if (TeamBool)
            {
                RB_Network.Teleport(new Vector2(6.5f, 1.2f));
            }
            else
            {
                RB_Network.Teleport(new Vector2(30.5f, 1.2f));
            }
            isDead = false;
        }
        else if (DeadCD.ExpiredOrNotRunning(Runner) && !isRespawnTime)
        {
            // First phase, on the first dead tick: starts the 6 s timer and drops a coin at the
            // body through the state authority. It then marks the respawn as pending so this
            // branch does not repeat.
            DeadCD = TickTimer.CreateFromSeconds(Runner, RespawnTime);
            if (HasStateAuthority)
            {
                SpawnCoin(RB_Network.RBPosition);
            }
            else
            {
                RPC_RequestSpawnCoin(RB_Network.RBPosition);
            }
            isRespawnTime = true;
        }
    }
    private void TryDigging(Vector2 Direction)
    {
        if (DigCoolTime >= 0)
        {
            return;
        }
        DigCoolTime = 0.1f;

        // Casts a one-unit ray from the rigidbody position against the Ground layer only. If
        // nothing is hit, the dig does nothing.
        RaycastHit2D hit = Physics2D.Raycast(RB_Network.Rigidbody.position,Direction, 1, layerMask_Ground);
        if (hit.collider != null)
        {
            if (hit.collider.CompareTag("ProhibitedGround"))
            {
                return;
            }
            NetworkTile hitnetworkTile = hit.transform.gameObject.GetComponent<NetworkTile>();


            // A tile is removed only by a dig made after its Hp has reached zero. With Hp 100 and
            // DiggingPower 50, Hp goes to 50, then 0, and the third dig removes the tile and pays
            // its price.
            if (hitnetworkTile.Hp <= 0)
            {
                NetworkId networkId = hit.transform.GetComponent<NetworkObject>().Id;
                // The state authority broadcasts the removal directly. Other peers ask the state
                // authority, which re-checks the tile first.
                if (Object.HasStateAuthority)
                {
                    RPC_SetActiveTerrain(networkId, hitnetworkTile.price);
                }
                else
                {
                    RPC_RequestSetActiveTerrain(networkId, hitnetworkTile.price);
                }
                
            }
            else
            {
                hitnetworkTile.Hp -= DiggingPower;
                if(hitnetworkTile.Jewel_id == 2)
                {
                    audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[6]);                    
                }
                else
                {
                    // Integer Random.Range excludes the maximum, so this picks clip 3, 4 or 5.
                    // Jewel_id 2 uses clip 6 instead.
                    int RNTan = Random.Range(3, 6);
                    audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[RNTan]);
                }
                
            }
        }
    }
    public void TryShot()
    {
        // CanShoot is also false during a dodge, so both the timer and the flag must allow the
        // shot.
        if (ShotCD.ExpiredOrNotRunning(Runner) && CanShoot)
        {
            CanShoot = false;
            ShotCD = TickTimer.CreateFromSeconds(Runner, ShotCoolTime);

            // Facing decides the direction: FlipX true shoots left.
            Vector3 dir = FlipX ? Vector2.left : Vector2.right;
            if (!HasStateAuthority)
            {
                // Non-authority peers request the bullet by RPC. The state authority spawns it at
                // its own transform position.
                RPC_RequestSpawnBullet(RB_Network.RBPosition, dir, PlayerAttack_Networked, TeamBool);
            }
            else if (HasStateAuthority)
            {
                SpawnBullet(gameObject.transform.position, dir, PlayerAttack_Networked, TeamBool);
            }
            shotsoundSync++;
        }
    }

    private void SpawnBullet(Vector3 position, Vector3 direction, float AttackDamage, bool teamBool)
    {
        NetworkPrefabRef bullet;
        // Skill_1 takes precedence over Skill_4. The same order decides whether the bullet is
        // marked as rolling or big below.
        if (Skill_1_On)
        {
            bullet = ThrowingStarsPrefab;
        }
        else if (Skill_4_On)
        {
            bullet = BigBulletPrefab;
        }
        else
        {
            bullet = BulletPrefab;
        }

        // The bullet is spawned with this player's input authority. Its velocity is direction
        // times BulletSpeed, so (1,0) × 10 gives 10 units per second.
        Rigidbody2D spawnedRigidBody = Runner.Spawn(bullet, position, Quaternion.identity, Object.InputAuthority).GetComponent<Rigidbody2D>();
        spawnedRigidBody.velocity = direction * BulletSpeed;
        NetworkBullet networkbullet = spawnedRigidBody.GetComponent<NetworkBullet>();
        if (Skill_1_On)
        {
            networkbullet.isRoll = true;
        }
        else if (Skill_4_On)
        {
            networkbullet.isBigBullet = true;
        }
        networkbullet.AttackDamage = AttackDamage;
        // TargetPlayer carries the shooter's team, true for red. OnTriggerEnter2D reads it back as
        // a color and skips same-team hits.
        if (teamBool)
        {
            networkbullet.TargetPlayer = true;
        }
        else
        {
            networkbullet.TargetPlayer = false;
        }
    }
    private void PlayShotSound()
    {
        // The state authority plays a skill-specific clip. Peers without input authority play the
        // default clip 1. A peer with input authority but not state authority plays nothing.
        if (HasStateAuthority)
        {
            if (Skill_1_On)
            {
                AudioSource.PlayClipAtPoint(AudioManager.Instance.player_SFX[11], this.gameObject.transform.position);
            }
            else if (Skill_4_On)
            {
                AudioSource.PlayClipAtPoint(AudioManager.Instance.player_SFX[12], this.gameObject.transform.position);
            }
            else
            {
                AudioSource.PlayClipAtPoint(AudioManager.Instance.player_SFX[1], this.gameObject.transform.position);
            }
            return;
        }

        if (!HasInputAuthority)
        {
            AudioSource.PlayClipAtPoint(AudioManager.Instance.player_SFX[1], this.gameObject.transform.position);
            return;
        }
    } 

    public void TryDodge()
    {
        if (DodgeCD.ExpiredOrNotRunning(Runner))
        {
            // A dodge starts only when the cooldown is not running. Shooting stays blocked until
            // FixedUpdateNetwork ends the dodge, and Skill_3 adds 10 speed that is removed at the
            // end.
            DodgeCD = TickTimer.CreateFromSeconds(Runner, DodgeCoolTime);
            CanShoot = false;
            isDodge = true;
            if (Skill_3_On)
            {
                PlayerSpeed_Networked += 10;
            }
            audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[10]);
        }
    }  // 회피 기술

    public void ResetCooldown()
    {
        // Sets all three timers to not running. Shooting and dodging are then available at once,
        // and Dead treats the respawn timer as unstarted.
        ShotCD = TickTimer.None;
        DodgeCD = TickTimer.None;
        DeadCD = TickTimer.None;
    }

    [Rpc(sources: RpcSources.InputAuthority, targets: RpcTargets.StateAuthority ,HostMode = RpcHostMode.SourceIsHostPlayer)]
    private void RPC_RequestSpawnBullet(Vector3 position, Vector3 direction, float AttackDamage, bool teamBool)
    {
        // Continues only on a peer that holds input authority over this object. Only the direction
        // argument is used, after normalizing. The spawn takes position, attack and team from the
        // receiving side.
        if (!(HasInputAuthority)) return;
        SpawnBullet(RB_Network.RBPosition, direction.normalized, PlayerAttack_Networked, TeamBool);
    }
    [Rpc(sources: RpcSources.InputAuthority, targets: RpcTargets.StateAuthority, HostMode = RpcHostMode.SourceIsHostPlayer)]
    private void RPC_RequestSpawnCoin(Vector3 position)
    {
        if (!(HasInputAuthority)) return;
        // The coin drop follows the same guard as the bullet request.
        SpawnCoin(position);
    }
    private void SpawnCoin(Vector3 position)
    {
        // The coin gets this player's input authority.
        Runner.Spawn(Coin, position, Quaternion.identity, Object.InputAuthority);
    }
    [Rpc(sources: RpcSources.InputAuthority, targets: RpcTargets.StateAuthority)]
    public void RPC_SetNickName(NetworkString<_16> nickName, RpcInfo info = default)
    {
        // Runs on the state authority, where the networked name is written.
        NickName = nickName;
    }

    [Rpc(sources:RpcSources.StateAuthority, targets: RpcTargets.All)]
    private void RPC_SetActiveTerrain(NetworkId networkId, int price)
    {
        // If the object is not found on this peer, nothing happens.
        NetworkObject networkObject = Runner.FindObject(networkId);
        if (networkObject != null )
        {
            // Every peer deactivates the tile, adds the price to Money_Networked and plays the dig
            // particles at the tile's position.
            networkObject.gameObject.SetActive(false);
            Money_Networked += price;
            DiggingParticleEffect.transform.position = networkObject.transform.position;
            DiggingParticleEffect.Play();
        } 
    }  // 터레인 kill

    [Rpc(sources: RpcSources.InputAuthority, targets: RpcTargets.StateAuthority)]
    private void RPC_RequestSetActiveTerrain(NetworkId networkId , int price)
    {
        if (Object.HasStateAuthority)
        {
            NetworkObject networkObject = Runner.FindObject(networkId);
            // The state authority re-validates the request. It ignores missing objects,
            // ProhibitedGround and non-tile objects, and pays the tile's own price rather than the
            // one sent.
            if (networkObject == null || networkObject.CompareTag("ProhibitedGround"))
            {
                return;
            }
            NetworkTile tile = networkObject.GetComponent<NetworkTile>();
            if (tile == null)
            {
                return;
            }
            RPC_SetActiveTerrain(networkId , tile.price);
        }
    }

    [Rpc(sources: RpcSources.InputAuthority, targets: RpcTargets.StateAuthority)]
    private void RPC_RequestBleeding()
    {
        if (Object.HasStateAuthority)
        {
            // Relays the bleeding effect, so every peer plays it through RPC_Bleeding.
            RPC_Bleeding();
        }
    }
    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    private void RPC_Bleeding()
    {
        audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[15]);
        BloodingParticleEffect.Play();
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Touching a Ground or ProhibitedGround collider re-enables jumping and the jump sound.
        if (collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("ProhibitedGround"))
        {
            isJump = false;
            isGrounded = true;
            isPlayedJumpSound = false;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Hits are ignored while the player is invincible, dodging or dead.
        if (collision.gameObject.CompareTag("Bullet")&& !isInvincible && !isDodge &&!isDead)
        {
            NetworkBullet enemyBullet = collision.gameObject.GetComponent<NetworkBullet>();
            Color enemyColor;
            // TargetPlayer true maps to red. A bullet whose color matches this player's TeamColor
            // is ignored and left in place.
            if (enemyBullet.TargetPlayer)
            {
                enemyColor = Color.red;
            }
            else
            {
                enemyColor = Color.blue;
            }

            if (TeamColor == enemyColor)
            {
                return;
            }
            // For example, with 100 HP and bullets of attack 50, the second hit brings health to 0
            // and sets isDead. FixedUpdateNetwork handles the rest through Dead.
            PlayerHp_Networked -= enemyBullet.AttackDamage;

            if (PlayerHp_Networked <= 0)
            {
                audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[8]);
                isDead = true;
            }

            if (Object.HasStateAuthority)
            {
                RPC_Bleeding();
            }
            else
            {
                RPC_RequestBleeding();
            }
            // The bullet is despawned after a counted hit, so it cannot hit again.
            Runner.Despawn(collision.GetComponent<NetworkObject>());
        }
        else if (collision.gameObject.CompareTag("Chest"))
        {
            audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[2]);
        }
        else if (collision.gameObject.CompareTag("Store"))
        {
            CanBuySkill = true;
        }
        else if (collision.gameObject.CompareTag("Coin") && !(isDead))
        {
            audioSource_Player.PlayOneShot(AudioManager.Instance.player_SFX[13]);
            // A coin adds 300 and is despawned. Coins are ignored while dead.
            Money_Networked += 300;
            Runner.Despawn(collision.GetComponent<NetworkObject>());
        }

        // Team-zone checks run whatever the earlier branch did. A TeamColor change reaches
        // TeamBool at the next render.
        if (collision.gameObject.CompareTag("Red"))
        {
            TeamColor = Color.red;
        }
        else if (collision.gameObject.CompareTag("Blue"))
        {
            TeamColor = Color.blue;
        }
    }  //Bullet, Chest, Store, Coin, Red, Blue

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving the store clears CanBuySkill again.
        if (collision.tag == "Store")
        {
            CanBuySkill = false;
        }
    }
    
}
