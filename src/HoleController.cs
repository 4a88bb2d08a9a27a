/*
 * Moves one hole, either the player's or a bot, and grows it as it swallows items. The player
 * steers with a joystick and the Rigidbody is moved directly. A bot's NavMeshAgent is pointed at
 * the nearest entry of listItemTF on every physics step. Items entering the trigger add exp, and
 * CheckSize calls UpSize once the current cSVHoleDatas row's ExpToUpSize is reached; UpSize reads
 * the next row for scale, speed and the slider maximum. Booster_* methods set a flag and a
 * wall-clock start time, and CheckBooster, run each physics step for the player only, updates the
 * booster sliders and undoes each effect once its fixed duration has passed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class HoleController : MonoBehaviour
{
    [Header("Move")]
    FloatingJoystick floatingJoystick;
    Rigidbody rgHole;

    [Header("Is Bot?")]
    public bool isBot;

    /// <summary>
    /// Candidate targets for a bot. Every hole that eats an item removes it from each bot's list,
    /// and null entries are skipped during the search.
    /// </summary>
    [SerializeField] public List<Transform> listItemTF = new List<Transform>();

    [Header("Level Upgrade")]
    [SerializeField] Slider sliderLevel;
    /// <summary>
    /// Row index into cSVHoleDatas. OnEnable sets it to 0 and Start's UpSize raises it to 1, so a
    /// fresh hole starts at row 1.
    /// </summary>
    int m_currentSize;
    /// <summary>
    /// Exp gathered toward the next size; UpSize sets it back to 0.
    /// </summary>
    public int m_currentExp;

    /// <summary>
    /// Killed before each new tween so only one slider animation runs at a time.
    /// </summary>
    Tween tweenSlider;

    [SerializeField] ParticleSystem VFX_Flash;
    [SerializeField] ParticleSystem VFX_AddTime;
    [SerializeField] ParticleSystem VFX_LevelUp;
    [SerializeField] ParticleSystem VFX_BoosterMagnet;
    [SerializeField] ParticleSystem VFX_BoosterFreeze;
    [SerializeField] ParticleSystem VFX_StunByBomb;
    [SerializeField] TMPro.TextMeshPro txtSize;
    [SerializeField] Image imgSliderStun;
    [SerializeField] LayerMask layerItem;
    [SerializeField] ParticleSystem VFX_EndGame;

    /// <summary>
    /// Table scale for the current size, plus 0.5 while the enlarge booster is on; used for the x/z
    /// scale, the camera size and the magnet radius.
    /// </summary>
    public float m_scale;

    public bool isMagnet;
    /// <summary>
    /// Point the magnet pulls items toward and measures its stop range from.
    /// </summary>
    [SerializeField] Transform tf_Hole;
    /// <summary>
    /// Start times are compared with DateTime.Now, so a booster keeps running out in real time;
    /// ReturnTimeBooster moves them forward to add time.
    /// </summary>
    DateTime dateTimeStart_Magnet;

    public bool isUpSize;
    DateTime dateTimeStart_UpSize;

    public bool isIndicator;
    DateTime dateTimeStart_Indicator;

    public bool isFreeze;
    DateTime dateTimeStart_Freeze;

    public bool isFlash;
    DateTime dateTimeStart_Flash;

    /// <summary>
    /// Distance per physics step. Example for a bot: 0.1 per step with a 0.02 s fixed step gives an
    /// agent speed of 5 units per second.
    /// </summary>
    float m_speed;

    bool isStun;

    [SerializeField] Animator animHoleEating;
    [SerializeField] Transform TF_Skin;

    private Vector3 currentDirection = Vector3.zero;
    public float directionSmoothTime = 0.8f;   // Higher value for smoother transitions
    /// <summary>
    /// SmoothDamp's velocity state; it has to persist between steps for the smoothing to stay
    /// continuous.
    /// </summary>
    private Vector3 directionVelocity = Vector3.zero;

    [SerializeField] Transform target; // Assign in Inspector
    [SerializeField] NavMeshAgent agent; // Assign in Inspector

    /// <summary>
    /// One flag for contact with another hole: any enter sets it and any exit clears it.
    /// </summary>
    public bool isCollidingWithHole;

    void Start()
    {
        if (!isBot)
        {
            floatingJoystick = FindFirstObjectByType<FloatingJoystick>();
        }
        rgHole = GetComponent<Rigidbody>();

        // Finds the row of the saved chosen skin in the skin table.
        int index = Array.FindIndex(Singleton<GameData>.Instance.cSVSkinHoles, x => x.ID == DataSaveManager.playerSaveData.idChosen_skinhole);

        GameObject spawnItem = Instantiate(Resources.Load<GameObject>(Singleton<GameData>.Instance.cSVSkinHoles[index].URL_Prefab), transform);
        // The skin is moved under TF_Skin and centred at unit scale, so it turns with TF_Skin
        // while the root transform carries the size scaling.
        spawnItem.transform.SetParent(TF_Skin);
        spawnItem.transform.localPosition = Vector3.zero;
        spawnItem.transform.localScale = Vector3.one;

        if (isBot)
        {
            agent = GetComponent<NavMeshAgent>();
            if (agent && target)
            {
                // Initial destination only; UpdateBotTarget replaces it from the first playing
                // step.
                agent.SetDestination(target.position);
            }
        }

        // Runs after OnEnable, which reset the size to 0, so this sets up size 1's scale, speed
        // and slider.
        UpSize();
    }

    void OnEnable()
    {
        m_currentSize = 0;
        isStun = false;
        VFX_EndGame.gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        // While not playing nothing moves, but booster time still runs out because it is measured
        // by wall clock.
        if (!Singleton<GameController>.Instance.isPlaying)
            return;

        // While stunned, movement is skipped (the bot's agent stops too) but booster timers still
        // count down.
        if (agent) agent.isStopped = isStun;
        if (!isStun)
        {
            // Target direction (joystick for player, NavMesh for bot)
            Vector3 targetDirection = Vector3.zero;

            if (!isBot)
            {
                // Joystick magnitude is kept, so a partial tilt moves the hole more slowly.
                targetDirection = new Vector3(floatingJoystick.Direction.x, 0, floatingJoystick.Direction.y);
            }
            else if (agent)
            {
                // Update bot's nearest target
                UpdateBotTarget();

                if (agent.hasPath)
                {
                    // With no path the target stays zero and the smoothed direction slows to a
                    // stop.
                    targetDirection = agent.velocity.normalized;
                }
            }

            // === Apply smooth direction change ===
            currentDirection = Vector3.SmoothDamp(currentDirection, targetDirection, ref directionVelocity, directionSmoothTime);

            // Rotate skin
            if (currentDirection != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(currentDirection, Vector3.up);
                // Turns the skin by at most 360 degrees per second toward the smoothed heading.
                TF_Skin.rotation = Quaternion.RotateTowards(TF_Skin.rotation, targetRotation, 360f * Time.fixedDeltaTime);

                // Move player (for bot, NavMesh handles movement)
                if (!isBot)
                {
                    // m_speed is a distance per step and is not scaled by delta time.
                    Vector3 newPos = transform.position + (currentDirection * m_speed);
                    rgHole.MovePosition(newPos);
                }
            }
        }

        // Booster check
        if (!isBot)
        {
            // Bots run no boosters.
            CheckBooster();
        }
    }

    /// <summary>
    /// Straight-line scan over listItemTF on every physics step; the nearest item becomes the new
    /// destination, even if the agent's path to it is longer.
    /// </summary>
    void UpdateBotTarget()
    {
        if (!isBot || agent == null || listItemTF == null || listItemTF.Count == 0) return;

        Transform closest = null;
        float minDist = Mathf.Infinity;
        foreach (Transform t in listItemTF)
        {
            if (t == null) continue; // safety
            float dist = Vector3.Distance(transform.position, t.position);
            if (dist < minDist)
            {
                minDist = dist;
                closest = t;
            }
        }
        if (closest != null)
        {
            agent.SetDestination(closest.position);
        }
        else
        {
            // Speed stays at 0 until the next UpSize sets it again from the table.
            agent.speed = 0;
        }
    }

    void CheckSize()
    {
        tweenSlider.Kill();
        // Animates the slider to the new exp over 0.3 s. Example: ExpToUpSize 30 and exp 35
        // triggers UpSize.
        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);
        // Only one level-up per claim. Extra exp is dropped because UpSize sets m_currentExp to 0.
        // The table's last row is the largest size.
        if (m_currentSize < Singleton<GameData>.Instance.cSVHoleDatas.Length - 1 && m_currentExp >= Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize)
        {
            UpSize();
        }
    }

    /// <summary>
    /// Must run after m_currentSize changes or isUpSize flips. Example: a Scale of 1.5 gives 2.0
    /// while enlarged.
    /// </summary>
    void CheckUseBoosterSize()
    {
        if (isUpSize)
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale + 0.5f;
        }
        else
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale;
        }
    }

    public void UpSize()
    {
        // Clear before Play restarts the burst even if the previous one is still playing.
        VFX_LevelUp.Clear();
        VFX_LevelUp.Play();

        // Increment before reading the table: every lookup below uses the new size's row. CheckSize
        // stops at the last row.
        m_currentSize++;
        CheckUseBoosterSize();
        
        m_currentExp = 0;
        // Stops the slider tween started by CheckSize so it cannot overwrite the value reset
        // below.
        tweenSlider.Kill();

        sliderLevel.maxValue = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize;

        m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;

        if (isBot && agent)
        {
            // The agent wants units per second, so the per-step speed is divided by the fixed
            // step.
            agent.speed = m_speed / Time.fixedDeltaTime;
        }

        sliderLevel.value = m_currentExp;

        // The camera follows the player's scale, with the enlarge booster's 0.5 while it is active.
        if (!isBot)
        {
            Singleton<CameraController>.Instance.SetOrthoSizeCamera(m_scale);
        }

        // The label shows the row index.
        txtSize.text = "Size " + m_currentSize.ToString();

        // After 0.4 s the hole pulses to 1.2 times m_scale over 0.2 s, then settles back over 0.1
        // s; y stays 1.
        DOVirtual.DelayedCall(.4f, delegate
        {
            transform.DOScale(new Vector3(m_scale * 1.2f, 1f, m_scale * 1.2f), 0.2f).OnComplete(delegate
            {
                transform.DOScale(new Vector3(m_scale, 1f, m_scale), 0.1f);
            });
        });
    }

    public void ClaimExp()
    {
        // Snaps x/z to the current scale before the level check, so any level-up pulse starts from
        // the settled size.
        transform.localScale = new Vector3(m_scale, 1f, m_scale);

        // Every item adds 10 to the score, whatever its exp bonus.
        Singleton<GameController>.Instance.currentScore += 10;

        CheckSize();
    }

    public void AddTime()
    {
        VFX_AddTime.Clear();
        VFX_AddTime.Play();
    }

    /// <summary>
    /// Slider indices are 0 enlarge, 1 indicator, 2 magnet and 3 freeze. The durations in seconds
    /// are 10, 15, 8 and 10, and 15 for flash.
    /// </summary>
    void CheckBooster()
    {
        // Magnet
        if (isMagnet)
        {
            // Pull radius grows with size: m_scale 2 gives a radius of 4.
            float radiusDetect = 2f * m_scale;
            float speed = 3f;
            float stopRange = 1f;

            if (TimeUntilReset(dateTimeStart_Magnet, 8) > TimeSpan.Zero)
            {
                Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(2, TimeUntilReset(dateTimeStart_Magnet, 8));

                Collider[] listItems = Physics.OverlapSphere(transform.position, radiusDetect, layerItem);

                Transform item;
                Rigidbody rg;

                foreach (Collider itemCast in listItems)
                {
                    item = itemCast.transform;
                    rg = item.GetComponent<Rigidbody>();

                    if (rg == null)
                        continue;

                    float distance = Vector3.Distance(item.position, tf_Hole.position);
                    // Items within 1 unit of tf_Hole are left for the trigger to take.
                    if (distance <= stopRange)
                        continue;
                    Vector3 direction = (tf_Hole.position - item.position).normalized;

                    // Downward pull is removed so items are drawn sideways or up, not into the
                    // ground. Renormalizing keeps the pull at 3 units per second.
                    if (direction.y < 0f)
                    {
                        direction.y = 0f;
                    }
                    direction.Normalize();

                    Vector3 newPosition = item.position + direction * speed * Time.fixedDeltaTime;

                    rg.MovePosition(newPosition);
                }
            }
            else
            {
                isMagnet = false;
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[2].gameObject.SetActive(false);
                VFX_BoosterMagnet.gameObject.SetActive(false);
            }
        }

        // Freeze
        if (isFreeze)
        {
            // The slider is updated before the expiry check, so it shows zero or less on the last
            // step.
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(3, TimeUntilReset(dateTimeStart_Freeze, 10));
            if (TimeUntilReset(dateTimeStart_Freeze, 10) <= TimeSpan.Zero)
            {
                VFX_BoosterFreeze.gameObject.SetActive(false);
                isFreeze = false;

                // Each ice overlay fades from full to clear over 0.5 s and is then hidden.
                foreach (Image item in Singleton<MainCanvas>.Instance.popupGameplay.listImgIce)
                {
                    item.DOFade(0, 0.5f).From(1f).OnComplete(delegate
                    {
                        item.gameObject.SetActive(false);
                    });
                }

                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[3].gameObject.SetActive(false);

                // The game timer stopped by Booster_Freeze starts counting again.
                Singleton<GameController>.Instance.isCountingTime = true;
                Singleton<GameController>.Instance.OnResume();
            }
        }

        // UpSize
        if (isUpSize)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(0, TimeUntilReset(dateTimeStart_UpSize, 10));
            if (TimeUntilReset(dateTimeStart_UpSize, 10) <= TimeSpan.Zero)
            {
                isUpSize = false;

                // Drops the 0.5 bonus, then shrinks over 1.5 s and resets the camera to match.
                CheckUseBoosterSize();

                transform.DOScale(new Vector3(m_scale, 1f, m_scale), 1.5f);

                Singleton<CameraController>.Instance.SetOrthoSizeCamera(m_scale);
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[0].gameObject.SetActive(false);
            }
        }

        // Indicator
        if (isIndicator)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(1, TimeUntilReset(dateTimeStart_Indicator, 15));
            if (TimeUntilReset(dateTimeStart_Indicator, 15) <= TimeSpan.Zero)
            {
                isIndicator = false;
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[1].gameObject.SetActive(false);
                Singleton<MainCanvas>.Instance.popupGameplay.OffIndicator();
            }
        }

        // Flash
        if (isFlash)
        {
            if (TimeUntilReset(dateTimeStart_Flash, 15) > TimeSpan.Zero)
            {
                // Reapplied every step as table speed plus 0.03, so the bonus survives UpSize
                // resetting m_speed. Example: 0.1 becomes 0.13.
                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed + 0.03f;
                // Flash is the last check, so returning here skips nothing.
                return;
            }
            isFlash = false;
            VFX_Flash.gameObject.SetActive(false);
            m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
        }
    }

    /// <summary>
    /// Unlike the other boosters, calling again while active restarts its 15 s.
    /// </summary>
    public void Flash()
    {
        dateTimeStart_Flash = DateTime.Now;
        isFlash = true;
        VFX_Flash.gameObject.SetActive(true);
        VFX_Flash.Clear();
        VFX_Flash.Play();
    }

    /// <summary>
    /// Remaining time, which is negative after expiry. Example: started 3 s ago with 8 gives 5 s.
    /// </summary>
    TimeSpan TimeUntilReset(DateTime dateTimeStart, float time)
    {
        return dateTimeStart.AddSeconds(time) - DateTime.Now;
    }

    /// <summary>
    /// Ignored while already active, so a second use does not restart the 10 s.
    /// </summary>
    public void Booster_UpSize()
    {
        if (!isUpSize)
        {
            isUpSize = true;

            CheckUseBoosterSize();

            transform.DOScale(new Vector3(m_scale, 1f, m_scale), 1.5f);

            Singleton<CameraController>.Instance.SetOrthoSizeCamera(m_scale);

            dateTimeStart_UpSize = DateTime.Now;
        }
    }

    public void Booster_Freeze()
    {
        if (!isFreeze)
        {
            VFX_BoosterFreeze.gameObject.SetActive(true);
            VFX_BoosterFreeze.Clear();
            VFX_BoosterFreeze.Play();
            dateTimeStart_Freeze = DateTime.Now;
            isFreeze = true;

            // Pauses the game timer until CheckBooster ends the freeze.
            Singleton<GameController>.Instance.isCountingTime = false;
        }
    }

    public void Booster_Magnet()
    {
        if (!isMagnet)
        {
            VFX_BoosterMagnet.gameObject.SetActive(true);
            VFX_BoosterMagnet.Clear();
            VFX_BoosterMagnet.Play();
            dateTimeStart_Magnet = DateTime.Now;
            isMagnet = true;
        }
    }

    public void Booster_Indicator()
    {
        if (!isIndicator)
        {
            dateTimeStart_Indicator = DateTime.Now;
            isIndicator = true;
        }
    }

    /// <summary>
    /// Moves each active booster's start forward. Example: a magnet with 2 s left and time 3 gets 5
    /// s. Flash is not extended.
    /// </summary>
    public void ReturnTimeBooster(float time)
    {
        if (isFreeze)
        {
            dateTimeStart_Freeze = dateTimeStart_Freeze.AddSeconds(time);
        }
        if (isIndicator)
        {
            dateTimeStart_Indicator = dateTimeStart_Indicator.AddSeconds(time);
        }
        if (isMagnet)
        {
            dateTimeStart_Magnet = dateTimeStart_Magnet.AddSeconds(time);
        }
        if (isUpSize)
        {
            dateTimeStart_UpSize = dateTimeStart_UpSize.AddSeconds(time);
        }
    }

    public void StunByBomb()
    {
        // Pooled explosion spawned half a unit above the hole.
        ObjectPoolingManager.Instance.SpawnPooling("VFX_Bomb", new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z));
        imgSliderStun.gameObject.SetActive(true);
        VFX_StunByBomb.gameObject.SetActive(true);
        imgSliderStun.fillAmount = 1;
        VFX_StunByBomb.Clear();
        VFX_StunByBomb.Play();
        isStun = true;
        // The stun lasts 5 s and the fill image drains in step with it. A second bomb kills the
        // earlier tween, so the stun lasts 5 s from the latest bomb.
        imgSliderStun.DOKill();
        imgSliderStun.DOFillAmount(0f, 5).OnComplete(delegate
        {
            imgSliderStun.gameObject.SetActive(false);
            VFX_StunByBomb.gameObject.SetActive(false);
            isStun = false;
        });
    }

    public void EndGame()
    {
        VFX_EndGame.gameObject.SetActive(true);
        VFX_EndGame.Clear();
        VFX_EndGame.Play();
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.FireWork);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Any hole counts, bot or player.
        HoleController hole = collision.transform.GetComponent<HoleController>();

        if (hole)
        {
            isCollidingWithHole = true;
        }
    }

    void OnCollisionExit(Collision collision)
    {
        HoleController hole = collision.transform.GetComponent<HoleController>();

        if (hole)
        {
            isCollidingWithHole = false;
        }
    }

    // An item came inside: only the player's hole scores and plays the item's effect.
    void OnTriggerEnter(Collider other)
    {
        ItemController item = other.GetComponent<ItemController>();
        // Exp is added before either branch, so the size check below sees it.
        m_currentExp += item.m_expBonus;
        // Takes the item out of every bot's target list so no bot keeps chasing it.
        foreach (HoleController bot in Singleton<GameController>.Instance.listBot)
        {
            bot.RemoveItemFromList(item.transform);
        }

        if (isBot)
        {
            CheckSize();
            // A bot returns the item to the pool directly, with none of the item's effects.
            ObjectPoolingManager.Instance.DespawnPool(item.gameObject);
        }
        else
        {
            // ClaimExp scores and checks size, then the item plays its effect and returns to the
            // pool.
            ClaimExp();
            item.ClaimAndDestroy();
        }
    }

    public void RemoveItemFromList(Transform itemTrans)
    {
        // Removes only the first matching entry.
        if (listItemTF.Contains(itemTrans))
        {
            listItemTF.Remove(itemTrans);
        }
    }
}
