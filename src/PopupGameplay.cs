/*
 * Turns booster presses into calls on the player's hole, which is looked up through GameController
 * on each press. Speed (4) goes straight to Flash. Boosters 0–3 first show their bar and do their
 * own screen work (the indicator object, or the ice fade-in for freeze) before calling the hole.
 * The bars' values come through UpdateSlider, and the claim counts reach the texts only when
 * UpdateClaimEvent is called.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gameplay screen: booster buttons and bars, the freeze overlay, indicators and claims.
/// </summary>
public class PopupGameplay : MonoBehaviour
{
    public List<Slider> ListProgressBooster = new List<Slider>();
    public List<Image> listImgIce = new List<Image>();
    [SerializeField] GameObject objIndicator;
    [SerializeField] TMPro.TextMeshPro txtEvent;
    [SerializeField] TMPro.TextMeshPro txtCoin;

    public int m_EventClaim;
    public int m_CoinClaim;

    // The booster buttons' onClick: 0 enlarge, 1 indicator, 2 magnet, 3 freeze (their bars' index), 4 speed.
    public void OnClickBooster(int index)
    {
        HoleController hole = Singleton<GameController>.Instance.holeController;
        if (index == 4)
        {
            hole.Flash();
            return;
        }

        // Bars exist for indexes 0–3 only; speed has no bar, hence the early return above.
        ListProgressBooster[index].gameObject.SetActive(true);
        if (index == 0)
        {
            hole.Booster_UpSize();
        }
        else if (index == 1)
        {
            objIndicator.SetActive(true);
            hole.Booster_Indicator();
        }
        else if (index == 2)
        {
            hole.Booster_Magnet();
        }
        else
        {
            foreach (Image item in listImgIce)
            {
                item.gameObject.SetActive(true);
                // Fades each overlay from its current alpha to fully opaque over 0.3 s.
                item.DOFade(1f, 0.3f);
            }
            hole.Booster_Freeze();
        }
    }

    public void UpdateSlider(int index, TimeSpan timeLeft)
    {
        // The bar shows the remaining seconds, so 7.5 s left sets the value to 7.5.
        ListProgressBooster[index].value = (float)timeLeft.TotalSeconds;
    }

    public void OffIndicator()
    {
        objIndicator.SetActive(false);
    }

    public void UpdateClaimEvent()
    {
        txtEvent.text = m_EventClaim.ToString();
        txtCoin.text = m_CoinClaim.ToString();
    }
}
