/*
 * Shows the rank change on the result screen as labels plus optional effects. Awake hides the
 * three effect objects. Initialize fills the labels: it shows only the same-rank label when the
 * rank is unchanged, otherwise only the previous-rank label, and always hides the next-rank label.
 * Upgrade and Downgrade then reveal the next-rank label and start their effect and tweens, while
 * Stay only shows its effect.
 */
using UnityEngine;

public class RankTag : MonoBehaviour
{
    public UILabel prevRankLabel;
    public UILabel sameRankLabel;
    public UILabel nextRankLabel;

    public Transform badgeFlightHook;

    public GameObject  	fxRankUp;
    public GameObject  	fxRankDown;
    public GameObject  	fxStay;

    public UIPlayTween  playTweensOnRankUp;
    public UIPlayTween  playTweensOnRankDown;

    void Awake()
    {
        if (fxRankUp)
            fxRankUp.SetActive(false);
        if (fxRankDown)
            fxRankDown.SetActive(false);
        if (fxStay)
            fxStay.SetActive(false);
    }

    internal void Initialize(int prevRank, int nextRank)
    {
        sameRankLabel.text              = prevRank.ToString();
        // Both labels get the previous rank; only one of them is shown below.
        prevRankLabel.text              = prevRank.ToString();
        nextRankLabel.text              = nextRank.ToString();

        sameRankLabel.gameObject.SetActive(prevRank == nextRank);
        prevRankLabel.gameObject.SetActive(prevRank != nextRank);

        nextRankLabel.gameObject.SetActive(false);
    }

    internal void Upgrade()
    {
        nextRankLabel.gameObject.SetActive(true);

        if (fxRankUp)
            fxRankUp.SetActive(true);

        if (playTweensOnRankUp)
            playTweensOnRankUp.Play(true);
    }

    internal void Downgrade()
    {
        nextRankLabel.gameObject.SetActive(true);

        if (fxRankDown)
            fxRankDown.SetActive(true);

        if (playTweensOnRankDown)
            playTweensOnRankDown.Play(true);
    }

    internal void Stay()
    {
        if (fxStay)
            fxStay.SetActive(true);
    }
}
