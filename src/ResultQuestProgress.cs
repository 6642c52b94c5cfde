/*
 * Shows a quest's name with a check mark when the match just finished completed a stage of that
 * quest, and removes itself otherwise. It subscribes to the game-finished message in Awake and
 * unsubscribes in OnDestroy. On that message it compares the result's profile with a copy of the
 * locally held profile, stage by stage.
 */
using UnityEngine;

public class ResultQuestProgress : MonoBehaviour
{
    public int quest;
    public UILabel title;
    public GameObject check;

    private void Awake()
    {
        if (title == null)
        {
            Debug.LogError("ResultQuestProgress: 'title' can't be null");
        }

        if (check == null)
        {
            Debug.LogError("ResultQuestProgress: 'check' can't be null");
        }

        // Limits the quest slot to index 0, 1 or 2; a value of 7 becomes 2.
        quest = Mathf.Clamp(quest, 0, 2);

        Messenger.AddListener(MessengerEventsEnum.GAME_ON_FINISHED, OnGameFinished);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener(MessengerEventsEnum.GAME_ON_FINISHED, OnGameFinished);
    }

    private void OnGameFinished()
    {
        PopulateWithUpdatedProfile(GameManager.Instance.GameResult.profile);
    }

    private void PopulateWithUpdatedProfile(ServiceMessages.PlayerProfileData profile)
    {
        var prev = PlayerProfile.Instance.data.Copy();
        bool questCompleted = false;
        string questName = null;
        for (int i = 0; i < profile.quests[quest].stages.Count; ++i)
        {
            if (prev.quests[quest].stages[i].completed == false && profile.quests[quest].stages[i].completed)
            {
                questCompleted = true;

                // If several stages flip to completed, the name is looked up again for each one;
                // every lookup uses the same quest id.
                questName = InGame.Utils.LocUtils.Localize(Lanes.Content.Quests[profile.quests[quest].id].name);
            }
        }

        if (questCompleted)
        {
            title.text = questName;
            check.SetActive(questCompleted);
        }
        else
        {
            // Destroying the row, rather than hiding it, also runs OnDestroy, which removes the
            // listener.
            NGUITools.Destroy(gameObject);
        }
    }
}
