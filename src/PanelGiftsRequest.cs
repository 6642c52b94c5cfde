/*
 * Rebuilds the grid on each enable with one card per token the player's profile may request. Each
 * card gets its token id and quantity, and each row is named by its token id.
 */
using UnityEngine;

public class PanelGiftsRequest : MonoBehaviour
{
    public UIGrid grid;
    public GameObject prefab;

    void OnEnable()
    {
        NGUITools.DestroyChildren(grid.transform);
        PlayerProfile profile = PlayerProfile.Instance;
        var tokensAllowed = Model.Gifts.TokensAllowedToRequest(Lanes.Content.Parser, profile.data);
        foreach (var token in tokensAllowed)
        {
            var go = NGUITools.AddChild(grid.gameObject, prefab);
            go.name = token.id;
            go.GetComponent<GiftTokenCard>().initialize(token.id, token.quantity);
        }
        grid.GetComponent<UIGrid>().Reposition();
    }
}
