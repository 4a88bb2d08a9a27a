/*
 * A collectible item set up through Init with scale, rotation and exp, and picked up through
 * ClaimAndDestroy. ClaimAndDestroy plays the effect chosen by type and returns the object to the
 * pool. OnEnable undoes what a claim changed, so pooled objects can be reused.
 */
using UnityEngine;

public class ItemController : MonoBehaviour
{
    public string m_id;
    public int m_index;
    /// <summary>
    /// Added to the exp of the hole that swallows the item.
    /// </summary>
    public int m_expBonus;
    public int m_coinBonus;
    public bool isMission;

    public Collider coll;

    public Rigidbody rgItem;

    /// <summary>
    /// Selects the branch in ClaimAndDestroy. Empty means a plain item, and unknown values only
    /// despawn.
    /// </summary>
    public string type;

    protected virtual void Awake()
    {
        // Set in Awake, which runs before the first OnEnable.
        coll = GetComponent<Collider>();  // Get the Collider component
        rgItem = GetComponent<Rigidbody>();
    }

    protected virtual void OnEnable()
    {
        // A plain item's claim disables the collider, so it is turned back on when the object is
        // reused from the pool.
        if (coll != null)
        {
            coll.enabled = true;        // Ensure the collider is enabled
        }

        if (rgItem != null)
        {
            rgItem.freezeRotation = true;
        }

        gameObject.layer = LayerMask.NameToLayer("Item");
    }

    public virtual void UnFreezeRot()
    {
        if (rgItem != null)
        {
            rgItem.freezeRotation = false;
        }
    }

    /// <summary>
    /// Index defaults to -1 when the caller passes none.
    /// </summary>
    public virtual void Init(Vector3 scl, int exp, Vector3 eulers, int index = -1)
    {
        transform.localScale = scl;
        transform.rotation = Quaternion.Euler(eulers);
        m_expBonus = exp;
        m_index = index;
    }

    public virtual void ClaimAndDestroy()
    {
        if (type == "")
        {
            // Disabling the collider stops further trigger hits before the object is despawned.
            coll.enabled = false;
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Eating_1);
            Singleton<VibrationManager>.Instance.LightVibration();
        }
        else if (type == "Bomb")
        {
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Bomb);
            // Always stuns the hole held by GameController, whichever hole ate the bomb.
            Singleton<GameController>.Instance.holeController.StunByBomb();
            Singleton<VibrationManager>.Instance.HeavyVibration();
        }
        else if (type == "Event")
        {
            Singleton<MainCanvas>.Instance.popupGameplay.m_EventClaim++;
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateClaimEvent();
            DataSaveManager.SaveDailyRewardData();
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Eating_1);
            Singleton<VibrationManager>.Instance.LightVibration();
        }
        else if (type == "Coin")
        {
            Singleton<MainCanvas>.Instance.popupGameplay.m_CoinClaim += m_coinBonus;
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateClaimEvent();

            // The saved coins get three times the bonus. Example: 5 adds 5 to the popup count and
            // 15 to the saved coins.
            DataSaveManager.playerSaveData.m_coin += (m_coinBonus * 3);
            DataSaveManager.SavePlayerData();
            Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.Eating_1);
            Singleton<VibrationManager>.Instance.LightVibration();
        }
        else if(type == "AddTime")
        {
            Singleton<GameController>.Instance.OnResume();
            Singleton<GameController>.Instance.holeController.AddTime();

            Singleton<VibrationManager>.Instance.LightVibration();
        }
        
        // Every type ends here, back in the pool.
        ObjectPoolingManager.Instance.DespawnPool(this.gameObject);
    }
}
