/*
 * Displays the current clan boss fight and drives the buttons that start it or pay to skip the
 * wait. OnEnable fills every field once from ClanManager's clan and the content tables, fills them
 * again on CLAN_QUEST_REFRESH, and starts a coroutine that refreshes the timer text and the button
 * states every 0.1 s. BossFightStart sends ClanQuestStart and waits for the reply in
 * StartClanQuest before it launches the battle. PayToRetry charges the retry through the model and
 * can go straight to BossFightStart. The shared updateCoroutine field lets PayToRetry pause the
 * updater and StartClanQuest restart it after a failed request.
 */
using System;
using Common;
using Lanes;
using ServiceMessages;
using UnityEngine;
using System.Collections;
using System.Linq;
using InGame.Utils;

public class ClanChallengeWidget : MonoBehaviour
{
    /// <summary>
    /// Tracking context passed to both the skip-timer and the spend-currency events.
    /// </summary>
    private const string TRACKING_PAY_TO_RETRY_KEY = "clan_quest_retry";

    [Header("Boss data")]
	public UILabel nameLbl;
	public UILabel levelLbl;
	public UI2DSprite unitSprite;
	public UISprite hpBar;
	public UILabel timerLbl;
    [Comment("(Currently unsupported, so it's hidden)")]
    public UILabel numberClansAchievedLbl;
    public UnityEngine.GameObject panelQuestInfo;

    [Header("Description page")]
    public UILabel descriptionNameLbl;
    public UILabel descriptionLevelLbl;
    public UILabel descriptionTextLbl;
    public UI2DSprite descriptionUnitSprite;


    [Header("Fight button")]
    public UIButton fightButton;
    public UIButton payToRetryButton;
    /// <summary>
    /// Localization key that is formatted with the challenger's username as {0}.
    /// </summary>
    public string tidUserTakingQuest = "'{0} is currently fighting the boss'_TID";
    /// <summary>
    /// Each of these is active only while the fight or pay button is active in the hierarchy and
    /// enabled.
    /// </summary>
    public UnityEngine.GameObject[] enableIffCanPressButtons;
    /// <summary>
    /// When true, the pay button stays disabled while another member holds the fight lock.
    /// </summary>
    public bool disablePayButtonWhenQuestLocked = true;
    public bool goToBattleAfterPaying = true;
    public UILabel costToRetryLbl;
    public UILabel timeToRetryLbl;
    public UILabel userTakingQuest;

    [Header("Coins")]
    public UILabel rewardEpicAmountLbl;
    public UILabel rewardRareAmountLbl;
    public UILabel rewardCommonAmountLbl;

    /// <summary>
    /// Handle of the running UpdateTime loop; PayToRetry sets it to null when it stops the loop to
    /// start a battle.
    /// </summary>
    Coroutine updateCoroutine;

    public static string GetRemainingTimeString(DateTime endTime)
    {
        bool ended;
        return GetRemainingTimeString(endTime, out ended);
    }
    public static string GetRemainingTimeString(DateTime endTime, out bool ended)
    {
        // The remaining time is measured against server time, so the device clock does not affect
        // it.
        return GetRemainingTimeStringImpl(endTime - CurrentServerTime.Instance.now(), out ended);
    }
    private static string GetRemainingTimeStringImpl(TimeSpan remaining, out bool ended)
    {
        // Ended is true for zero or negative time, e.g. exactly at endTime.
        ended = remaining.TotalMilliseconds <= 0;
        // The extra second is added after ended is decided, so it changes only the shown text;
        // e.g. 59.5 s left is formatted from 60.5 s.
        remaining = remaining.Add(TimeSpan.FromSeconds(1));

        // An ended timer yields an empty string, so callers that prepend a localized prefix show
        // the prefix alone.
        return ended ? string.Empty : remaining.Format();
    }
    public static string GetRemainingTimeString(DateTime startTime, float durationHours, out bool ended)
    {
        // Remaining part of a wait of durationHours that began at startTime; ended means the wait
        // is over.
        return GetRemainingTimeStringImpl(InGame.Utils.Utils.GetRemainingTime(durationHours, startTime, CurrentServerTime.Instance.now()), out ended);
    }

    void FillFields()
    {
        // Expects ClanManager to hold a loaded clan; nothing is filled when the quest or its boss
        // fight entry is missing.
        Clan clan = ClanManager.Instance.clan;
        ClanQuestProgress bossQuest = clan.clanQuest;
        
        // Boss content and data
        if(bossQuest != null && Content.BossFights.ContainsKey(bossQuest.id))
        {
            MetaContentParser.BossFight bossFight = Content.BossFights[bossQuest.id];
            if (Content.UnitsData.ContainsKey(bossFight.boss))
            {
                UnitData boss = Content.UnitsData[bossFight.boss];
                
                if (nameLbl) nameLbl.text = LocUtils.Localize(boss.name);
                if (descriptionNameLbl) descriptionNameLbl.text = LocUtils.Localize(boss.name);
                if (levelLbl) levelLbl.text = bossFight.level.ToString();
                if (descriptionLevelLbl) descriptionLevelLbl.text = bossFight.level.ToString();
                if (descriptionTextLbl) descriptionTextLbl.text = LocUtils.Localize(boss.hero_desc);
                
                if (unitSprite) unitSprite.sprite2D = UnitExtensions.GetUnitAvatar(boss.id, Lanes.Avatar.Hud);
                if (descriptionUnitSprite) descriptionUnitSprite.sprite2D = UnitExtensions.GetUnitAvatar(boss.id, Lanes.Avatar.Hud);

                if (hpBar)
                {
                    // A bossBaseHp of zero or less falls back to the unit's own hp, and a negative
                    // bossHealth means full health; e.g. base 1000 and health 250 give a fill of
                    // 0.25, and health -1 gives 1.0.
                    int baseHealth = bossFight.bossBaseHp <= 0 ? CoreContent.Units[boss.id].stats.hp : bossFight.bossBaseHp;
                    float curHealth = bossQuest.bossHealth >= 0 ? bossQuest.bossHealth : baseHealth;
                    hpBar.fillAmount = curHealth / baseHealth;
                }
            }

            if (Content.Bundles.ContainsKey(bossFight.bossReward))
            {
                Bundle bossBundle = Content.Bundles[bossFight.bossReward];
                if (rewardEpicAmountLbl)
                {
                    ClanCoins epicCoins = bossBundle.clanCoins.FirstOrDefault(c => c.type == "coinEpic");
                    // A coin type that is missing from the reward bundle shows 0.
                    rewardEpicAmountLbl.text = (epicCoins != null ? epicCoins.value : 0).ToString();
                }
                if (rewardRareAmountLbl)
                {
                    ClanCoins rareCoins = bossBundle.clanCoins.FirstOrDefault(c => c.type == "coinRare");
                    rewardRareAmountLbl.text = (rareCoins != null ? rareCoins.value : 0).ToString();
                }
                if (rewardCommonAmountLbl)
                {
                    ClanCoins commonCoins = bossBundle.clanCoins.FirstOrDefault(c => c.type == "coinCommon");
                    rewardCommonAmountLbl.text = (commonCoins != null ? commonCoins.value : 0).ToString();
                }
            }

            // This label is always hidden.
            if (numberClansAchievedLbl)
                numberClansAchievedLbl.gameObject.SetActive(false);
            if (timerLbl)
            {
                // The info panel is hidden only while the fight has not yet started.
                panelQuestInfo.SetActive(true);
                var now = CurrentServerTime.Instance.now();
                // There are three cases: before the start the label counts down to the start; a
                // player who joined after this level began sees "not available"; otherwise it
                // counts down to the end.
                if (now < bossQuest.started)
                {
                    timerLbl.text = LocUtils.Localize("TID_CLAN_BOSSFIGHT_START")
                                + GetRemainingTimeString(bossQuest.started);
                    panelQuestInfo.SetActive(false);
                }
                else if (PlayerProfile.Instance.data.clanJoinDate > bossQuest.levelStarted)
                    timerLbl.text = LocUtils.Localize("TID_CLAN_BOSSFIGHT_NOT_AVAILABLE");
                else
                    timerLbl.text = LocUtils.Localize("TID_CLAN_BOSSFIGHT_END")
                                  + GetRemainingTimeString(bossQuest.finished);
            }
            // Runs only when the boss fight exists; the coroutine keeps it current afterwards.
            RecalculateFightButtonsState();

            if (userTakingQuest)
            {
                // Include the player currently taking the boss fight
                var challengingPlayer = IsMemberFighting(clan);
                // The name comes from the member whose id equals clanQuestCurrentUser; if no
                // member matches, the label stays visible with its old text.
                userTakingQuest.gameObject.SetActive(challengingPlayer);
                if (challengingPlayer)
                {
                    var challenger = clan.members.FirstOrDefault(m => m.id == clan.clanQuestCurrentUser);
                    if (challenger != null)
                        userTakingQuest.text = LocUtils.Localize(tidUserTakingQuest, challenger.username);
                }
            }
        }
    }

    void RecalculateFightButtonsState()
    {
        Clan clan = ClanManager.Instance.clan;
        ClanQuestProgress bossQuest = clan.clanQuest;

        DateTime lastTimeQuestTaken = PlayerProfile.Instance.data.clanQuestLastTaken;
        // Per-player wait between fights, 6 hours if the global is missing; readyToPlay turns true
        // once that much time has passed since clanQuestLastTaken.
        float hoursToPlay = Content.Globals.GetFloat("CLAN_BOSS_WAIT_HOURS", 6f);
        bool readyToPlay;
        string timeRemainingToPlay = GetRemainingTimeString(lastTimeQuestTaken, hoursToPlay, out readyToPlay);

        // Another member holds the fight lock; this disables the fight button and, by default, the
        // pay button.
        bool IsFightGoingOn = IsMemberFighting(clan);

        // Calculate "pay to retry" values
        int costToRetry = Model.Clans.CostToRetryQuest(
            Content.Parser, PlayerProfile.Instance.data, CurrentServerTime.Instance.now());
        // The cost is computed at the current server time, so the label can change from tick to
        // tick.
        if (costToRetryLbl) costToRetryLbl.text = costToRetry.ToString();
        if (timeToRetryLbl) timeToRetryLbl.text = timeRemainingToPlay;

        // Fight button
        if (fightButton)
        {
            // The fight button shows when the wait is over, or always when there is no pay button;
            // e.g. with both buttons and the wait still running, only the pay button shows.
            fightButton.gameObject.SetActive(readyToPlay || !payToRetryButton);
            fightButton.isEnabled = readyToPlay && !IsFightGoingOn;
        }

        // Pay to Retry button
        if (payToRetryButton)
        {
            // The pay button shows only while waiting, and only if a fight button exists to take
            // its place afterwards.
            payToRetryButton.gameObject.SetActive(!readyToPlay && fightButton);
            // The pay button can be enabled during the wait even while no battle can start, since
            // paying only clears the wait.
            payToRetryButton.isEnabled = !IsFightGoingOn || !disablePayButtonWhenQuestLocked;
        }

        // Refresh the ones that show whether Buttons can actually be pressed or not
        foreach (var enableGO in enableIffCanPressButtons)
        {
            // && binds tighter than ||, so each button is tested as a whole: active in the
            // hierarchy and enabled.
            enableGO.SetActive( 
                fightButton && fightButton.gameObject.activeInHierarchy && fightButton.isEnabled ||
                payToRetryButton && payToRetryButton.gameObject.activeInHierarchy && payToRetryButton.isEnabled 
                );
        }
    }
    private static bool IsMemberFighting(Clan clan)
    {
        // The lock lasts 420 s unless the global sets it.
        var bossLockTime = TimeSpan.FromSeconds(Content.Globals.GetFloat("CLAN_BOSS_LOCK_TIME", 7f * 60f));
        // E.g. a lock taken 5 minutes ago still counts as fighting; one taken 8 minutes ago does
        // not.
        return CurrentServerTime.Instance.now() - clan.clanQuestLock <= bossLockTime;
    }

    IEnumerator UpdateTime()
    {        
        while (true)
        {
            // The first refresh comes 0.1 s after start, which is why FillFields runs first in
            // OnEnable.
            yield return new WaitForSeconds(.1f);
            UpdateQuestRemainingTime();
            // updating every 0.1 secs in case the user pressed the "pay to retry" and the "Fight again" button
            // could become enabled, or the PlayerProfile.Instance.data.clanQuestLastTaken has changed, etc.
            RecalculateFightButtonsState();
        }
    }

    void OnEnable()
    {
        // Fills the fields right away so the widget is not blank before the first tick.
        FillFields();
        updateCoroutine = StartCoroutine(UpdateTime());
        Messenger.AddListener(MessengerEventsEnum.CLAN_QUEST_REFRESH, FillFields);
    }
    void OnDisable()
    {
        updateCoroutine = null;
        Messenger.RemoveListener(MessengerEventsEnum.CLAN_QUEST_REFRESH, FillFields);
    }

	void UpdateQuestRemainingTime()
	{
		// Returns quietly when the clan or quest is missing, unlike FillFields.
		if (ClanManager.Instance.clan != null)
		{
			ClanQuestProgress bossQuest = ClanManager.Instance.clan.clanQuest;
			if (bossQuest != null)
			{
				bool timeReached;
                // Computed up front, though only the third text case uses it.
                var remainingTimeString = GetRemainingTimeString(bossQuest.finished, out timeReached);

				// Boss content and data
				if (Content.BossFights.ContainsKey(bossQuest.id))
				{
					MetaContentParser.BossFight bossFight = Content.BossFights[bossQuest.id];
					if (Content.UnitsData.ContainsKey(bossFight.boss)){
						// The same text as FillFields: time to the start, not available, or time to
						// the end.
						if (timerLbl) timerLbl.text = CurrentServerTime.Instance.now() < bossQuest.started
							? LocUtils.Localize("TID_CLAN_BOSSFIGHT_START") + GetRemainingTimeString(bossQuest.started)
							: PlayerProfile.Instance.data.clanJoinDate > bossQuest.levelStarted
							? LocUtils.Localize("TID_CLAN_BOSSFIGHT_NOT_AVAILABLE")
							: LocUtils.Localize("TID_CLAN_BOSSFIGHT_END") + remainingTimeString;
					}
				}
			}
		}
	}

    public void BossFightStart()
    {
        // Subscribes before sending so the reply cannot arrive before the handler is attached.
        ClientSession.instance.OnMessage += StartClanQuest;
        ClientSession.instance.Send("ClanQuestStart");
    }

    public void PayToRetry()
    {
        var profile = PlayerProfile.Instance.data;
        var now = CurrentServerTime.Instance.now();
        // The same now is used for the price check and for PayToRetryQuest, so both see the same
        // cost.
        int costToRetry = Model.Clans.CostToRetryQuest(Content.Parser, PlayerProfile.Instance.data, now);
        // Without enough gems the no-gems panel opens and nothing is sent or charged.
        if (costToRetry > profile.gems)
            DynamicPanelsController.Instance.showPanelNoGems();
        else
        {
            // Read before PayToRetryQuest runs, so tracking gets the wait as it stood before the
            // payment.
            var lastTimeQuestTaken = profile.clanQuestLastTaken;
            // The server is told first, then the same payment is applied to the local profile.
            ClientSession.instance.Send("ClanQuestPayToRetry");
            Model.Clans.PayToRetryQuest(Content.Parser, profile, now);

            if (goToBattleAfterPaying)
            {
                // If another member holds the lock, the battle is not started and only the buttons
                // are refreshed.
                if (IsMemberFighting(ClanManager.Instance.clan))
                    RecalculateFightButtonsState();
                else
                {
                    // Stops the updater so it cannot change the buttons while the start request is
                    // pending; StartClanQuest restarts it if the server refuses.
                    if (updateCoroutine != null)
                        StopCoroutine(updateCoroutine);
                    updateCoroutine = null;
                    BossFightStart();
                }
            }

            TrackPayToRetry(costToRetry, lastTimeQuestTaken);
        }
    }
    private static void TrackPayToRetry(int costToRetry, DateTime timeQuestTaken)
    {
        var bossQuest = ClanManager.Instance.clan.clanQuest;
        // Time still left on the wait at the moment of payment, sent as the skipped time.
        var timeLeftBeforePlaying = InGame.Utils.Utils.GetRemainingTime(
            Content.Globals.GetFloat("CLAN_BOSS_WAIT_HOURS"),
            timeQuestTaken,
            CurrentServerTime.Instance.now());
        TrackingClient.trackSkipTimer(timeLeftBeforePlaying, TRACKING_PAY_TO_RETRY_KEY, bossQuest.id, costToRetry);
        TrackingClient.trackSpendCurrency("gems", costToRetry, TRACKING_PAY_TO_RETRY_KEY, bossQuest.id);
    }

    void StartClanQuest(ServiceMessages.Message m)
    {
        // Other message types are ignored, and the handler stays subscribed until the
        // ClanQuestStart reply arrives.
        if (m.Type == "ClanQuestStart")
        {
            // Unsubscribes at once so a later ClanQuestStart message cannot launch a second
            // battle.
            ClientSession.instance.OnMessage -= StartClanQuest;

            // The first int of the reply is the request result.
            Model.Clans.QuestRequestResult result = (Model.Clans.QuestRequestResult)m.GetInt(0);
            if (ClanManager.Instance && ClanManager.Instance.clan != null &&
                ClanManager.Instance.clan.clanQuest != null)
            {
                ClanQuestProgress bossQuest = ClanManager.Instance.clan.clanQuest;
                if (result == Model.Clans.QuestRequestResult.OK)
                {
                    // The game mode is set before the launch so the next battle runs as a clan
                    // boss fight.
                    GameManager.NextGameMode = EGameMode.ClanBoss;
                    BattleConfig battleConfig = BattleConfigurator.CreateConfig(PlayerProfile.Instance.data.AsSingleElement(), Content.Parser);
                    if (Content.BossFights.ContainsKey(bossQuest.id))
                    {
                        MetaContentParser.BossFight bossFight = Content.BossFights[bossQuest.id];
                        // An unknown boss id keeps the scene that the config already has and only
                        // logs an error.
                        battleConfig.sceneId = bossFight.scene;
                    }
                    else
                        Debug.LogErrorFormat("The clan pointed to unknown boss fight \"{0}\"", bossQuest.id);
                    // Launches in a private room built for this player alone.
                    FightLauncher.LaunchOnRoom(FightLauncher.PrivateRoomName(), string.Empty, battleConfig, true);
                }
                else
                {
                    Debug.LogWarning("StartClanQuest: Server replied with error: " + result);
                    // The updater that PayToRetry stopped runs again.
                    if (updateCoroutine == null && isActiveAndEnabled)
                        updateCoroutine = StartCoroutine(UpdateTime());
                }
            }
            else
                Debug.LogError("StartClanQuest: Clan not loaded or no quest available");
        }
    }
}
