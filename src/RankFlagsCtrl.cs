/*
 * Builds a scrolling column of rank badges and animates moves between ranks. Initialize adds one
 * badge per ranking reward, from the highest rank number down to 0, so list index and rank number
 * run in opposite directions. A frame later it centers on the current badge, enlarges its icon and
 * fades distant ones. Upgrade and Downgrade shift the current index by one through ChangeRank.
 * ChangeRank shrinks the old badge, enlarges the new one and swaps which neighbours are faded,
 * then recenters with a soft spring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankFlagsCtrl : MonoBehaviour
{
    const int MIN = 0;

    public GameObject grid;
    public GameObject badge_prefab;

    int current;
    UICenterOnChild centerOnchild;
    List<GameObject> badges = new List<GameObject>();
    /// <summary>
    /// Highest valid list index. Initialize replaces this default with the reward count minus one.
    /// </summary>
    int MAX = 24;

    // Use this for initialization
    void Awake ()
    {
        centerOnchild         = grid.GetComponent<UICenterOnChild>();
    }

    public void Initialize (int current)
    {
        // With 25 rewards, MAX is 24, giving indices 0 to 24.
        MAX         = PlayerProfile.Instance.data.ranking_rewards.Count - 1;

        for (int i = MAX ; i >= 0 ; i--)
        {
            addBadge(badge_prefab, i);
        }

        LeagueCompleted();

        // Converts a rank to a list index because the badges were added in reverse order: with MAX
        // 24, rank 3 sits at index 21.
        this.current            = (MAX - current);

        // A stiff spring makes the first centering snap into place; ChangeRank later lowers it to
        // 8 so moves glide visibly.
        centerOnchild.springStrength  = 1000f;
        StartCoroutine(SetInitialPosition());
        
        Debug.Log("current rank : " + current);
    }

    void addBadge (GameObject prefab , int rank)
    {
        GameObject obj = NGUITools.AddChild(grid.gameObject, prefab);
        obj.GetComponent<LeagueRankResultScreenLogic>().Initialize(rank);
        obj.name = "Badge"+rank.ToString();
        badges.Add(obj); 
    }

    void LeagueCompleted()
    {
        foreach (var obj in badges)
        {
            obj.GetComponent<LeagueRankResultScreenLogic>().LeagueCompleted();
        }
    }

    IEnumerator SetInitialPosition()
    {
        // Waits until the end of the frame so the grid has laid out the new children before
        // centering on one.
        yield return new WaitForEndOfFrame();

        centerOnchild.CenterOn(badges[current].transform);

        // Sets the current icon straight to its enlarged end scale instead of animating it.
        badges[current].GetChildByName("rank_icon").transform.localScale = badges[current].GetChildByName("rank_icon").GetComponent<TweenScale>().to;
        SetAlphaValues();
    }

    void SetAlphaValues()
    {
        // Badges more than one index from the current one are given their faded alpha.
        for (int i = 0; i <= MAX; i ++)
        {
            if (i > current + 1 || i < current - 1)
            {
                Color color = badges[i].GetChildByName("rank_icon").GetComponent<UISprite>().color;
                color.a = badges[i].GetChildByName("rank_icon").GetComponent<TweenAlpha>().to;
                badges[i].GetChildByName("rank_icon").GetComponent<UISprite>().color = color;
            }
        }
    }

    public IEnumerator Upgrade()
    {
        yield return new WaitForSeconds(1.0f);

        // Upgrading moves the index up by one, which lowers the rank number; the last index (rank
        // 0) cannot go up.
        if (current < MAX)
        {
            ChangeRank(1);
        }
    }

    public void Downgrade()
    {
        // The first index (the lowest rank) cannot go down.
        if (current > MIN)
        {
            ChangeRank(-1);
        }
    }
    
    /// <summary>
    /// Worked example with value 1 at index 5: index 5 shrinks back, index 6 grows, index 4 fades
    /// out and index 7 fades back in. The current index becomes 6, which leaves 5 and 7 unfaded.
    /// Each step is skipped when its index falls outside 0 to MAX.
    /// </summary>
    void ChangeRank(int value)
    {
        PlayTweenScale(current, false);
        if (current + value >= MIN && current + value <= MAX)
        {
            PlayTweenScale(current + value, true);
        }
        if (current - value >= MIN && current - value <= MAX)
        {
            PlayTweenAlpha(current - value, true);
        }
        if (current + (value * 2) >= MIN && current + (value * 2) <= MAX)
        {
            PlayTweenAlpha(current + (value * 2), false);
        }
        current += value;

        centerOnchild.springStrength                         = 8f;
        centerOnchild.CenterOn(badges[current].transform);
    }

    /// <summary>
    /// Forward play starts from the current scale and heads toward the tween's end. Backward play
    /// pins the end to the current scale and returns to the start, so an interrupted tween carries
    /// on from where it is.
    /// </summary>
    void PlayTweenScale(int i, bool forward)
    {
        TweenScale tweenScale = badges[i].GetChildByName("rank_icon").GetComponent<TweenScale>();
        if (forward)
        {
            tweenScale.SetStartToCurrentValue();
        }
        else
        {
            tweenScale.SetEndToCurrentValue();
        }

        tweenScale.Play(forward);
    }

    void PlayTweenPosition(int i, bool forward)
    {
        TweenPosition tweenPosition = badges[i].GetChildByName("rank_icon").GetComponent<TweenPosition>();
        if (forward)
        {
            tweenPosition.SetStartToCurrentValue();
        }
        else
        {
            tweenPosition.SetEndToCurrentValue();
        }

        tweenPosition.Play(forward);
    }

    void PlayTweenAlpha(int i, bool forward)
    {
        TweenAlpha tweenAlpha = badges[i].GetChildByName("rank_icon").GetComponent<TweenAlpha>();
        if (forward)
        {
            tweenAlpha.SetStartToCurrentValue();
        }
        else
        {
            tweenAlpha.SetEndToCurrentValue();
        }

        tweenAlpha.Play(forward);
    }
}
