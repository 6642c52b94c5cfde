/*
 * Briefly shows an old price with an effect and tweens, then puts back the label's newer text once
 * the longest tween in group 14 has finished.
 */
using UnityEngine;
using System.Collections;

public class ShopPriceChanged : MonoBehaviour
{
    public GameObject fx;

    public UILabel amount;

    string current;

    public void Change(string old)
    {
        // Expects the label to already hold the new price when this is called.
        current = amount.text;
        amount.text = old;
        fx.SetActive(true);
        PlayTweens.ResetAndPlay(gameObject, 14);
        var delay = PlayTweens.getLongestDuration(gameObject, 14);
        StartCoroutine(SetCorrectPrice(delay));
    }

    IEnumerator SetCorrectPrice(float delay)
    {
        yield return new WaitForSeconds(delay);

        SetCurrentPrice();
    }

    public void SetCurrentPrice()
    {
        amount.text = current;
    }
}
