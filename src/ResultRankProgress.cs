using UnityEngine;

/// <summary>
/// The result screen's rank change: the strip and the tag start on the rank before the match and
/// the stars show those held then; a star won flies to the tag and sparkles, a star lost burns;
/// then the strip and the tag go up, go down or stay as the rank changed.
/// </summary>
public class ResultRankProgress : MonoBehaviour
{
    public RankFlagsCtrl strip;
    public RankTag rankTag;
    public BadgeRanking[] badges;

    private void Awake()
    {
        Messenger.AddListener(MessengerEventsEnum.GAME_ON_FINISHED, OnGameFinished);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener(MessengerEventsEnum.GAME_ON_FINISHED, OnGameFinished);
    }

    private void OnGameFinished()
    {
        // The stored profile still holds the state from before the match.
        var prev = PlayerProfile.Instance.data;
        var next = GameManager.Instance.GameResult.profile;
        int rank = prev.pub.rank;
        strip.Initialize(rank);
        rankTag.Initialize(rank, next.pub.rank);

        int count = Lanes.Content.Parser.rankStars[rank.ToString()].stars;
        for (int i = 0; i < badges.Length; i++)
        {
            badges[i].gameObject.SetActive(i < count);
            badges[i].Type = i < prev.stars ? BadgeRanking.TypeEnum.Current : BadgeRanking.TypeEnum.Shadow;
        }

        if (next.pub.rank < rank || (next.pub.rank == rank && next.stars > prev.stars))
        {
            var badge = badges[prev.stars];
            badge.Type = BadgeRanking.TypeEnum.Won;
            var flying = badge.GetComponent<BadgeRankingFlying>();
            flying.SetBadge(badge);
            flying.SetFlightPosition(rankTag.badgeFlightHook);
            flying.Fly();
        }
        else if (next.pub.rank > rank || next.stars < prev.stars)
        {
            // A drop to the rank below comes from no stars held: the first star burns.
            var badge = badges[System.Math.Max(prev.stars - 1, 0)];
            badge.Type = BadgeRanking.TypeEnum.Lost;
            badge.Burn();
        }

        if (next.pub.rank < rank)
        {
            strip.StartCoroutine(strip.Upgrade());
            rankTag.Upgrade();
        }
        else if (next.pub.rank > rank)
        {
            // Like Upgrade, a second after the strip is put on the rank before.
            strip.Invoke("Downgrade", 1f);
            rankTag.Downgrade();
        }
        else
        {
            rankTag.Stay();
        }
    }
}
