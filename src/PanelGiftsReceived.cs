/*
 * Rebuilds the grid with one view per received gift each time the panel is enabled, naming each
 * row by the sender's profile id.
 */
using UnityEngine;
using ServiceMessages;

public class PanelGiftsReceived : MonoBehaviour
{
    public UIGrid grid;
    public GameObject prefab;

    public GiftReceivedList GiftList { get; set; }

    void Start()
    {

    }

    void OnEnable()
    {
        NGUITools.DestroyChildren(grid.transform);
        // GiftList must be set before activation, as PanelFriendsManager does.
        if (GiftList != null)
        {
            foreach (var gift in GiftList.gifts)
            {
                var go = NGUITools.AddChild(grid.gameObject, prefab);
                go.name = gift.profile.id;
                var view = go.GetComponent<GiftReceived>();

                view.LoadReceivedGift(gift);
            }
        }
        grid.repositionNow = true;
    }
}
