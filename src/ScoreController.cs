/*
 * Each frame, shows the score of the player's or the opponent's invoker, picked by side, in the
 * star label. Frames where the invoker or the label is missing are skipped.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
    public enum Side
    {
        Player,
        Opponent
    }

    public Side side;
    public UILabel starCount;

    private Common.GameObject invoker;

    void Update()
    {
        // The invoker is looked up again every frame, so a replaced invoker is picked up.
        invoker = side == Side.Player ?   GameManager.Instance.GetPlayerInvoker() 
                                        : GameManager.Instance.GetEnemyInvoker();

        if (invoker != null && starCount != null)
        {
            starCount.text = invoker.ScoreComponent.GetScore() + "";
        }
    }
}
