/*
 * Serves as the in-game debug panel's backing object, offering scene loads, battle cheats,
 * campaign, profile, quest, gacha, tutorial, settings, content and account actions. The single
 * instance from Current holds all local state: coroutine handles for the repeating kill modes, the
 * selected unit and totem unit, the staged screen resolution and a cache of toggled scene objects.
 * Many profile edits change PlayerProfile.Instance.data in memory and are committed later through
 * Apply, which saves the profile, asks the server for it again and hides the panel. Several
 * actions subscribe a handler to ClientSession messages, then send a request, and the handler
 * unsubscribes itself once the expected reply type arrives.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using ServiceMessages;
using System.Linq;
using System.Collections.Generic;
using SRF;
using InGame.Utils;
using System.ComponentModel;
using System.Collections;
using Common;
using Model;
using Lanes;

// All categories, items, getters, setters, etc defined here will be visible in the debug panel in-game
public class SROptions 
{
    /// <summary>
    /// Holds a numeric range for a property as Min and Max; the constructor takes min first, e.g.
    /// [NumberRange(0, 10)] on the unit level fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;
	
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Holds a step size for a numeric property, given once in the constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }
	
    /// <summary>
    /// Holds an integer priority for a method or property; values here range from 0 to 1000, and
    /// some entries share one, such as 28 and 29 in the Battle category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    /// <summary>
    /// Holds label text for a method or property, e.g. "Kill All Towers" on DestroyAllTowers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    // singleton pattern
    private static readonly SROptions _current = new SROptions();

    /// <summary>
    /// Raised through OnPropertyChanged by UnitSelect, TotemUnitSelect, Vungle and UnityAds.
    /// </summary>
    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Handle of the running "No units mode" coroutine; null means the mode is off, which is what
    /// the start and stop methods test before acting.
    /// </summary>
    Coroutine destroyingUnits;
    /// <summary>
    /// Same role as destroyingUnits, for "No enemies mode".
    /// </summary>
    Coroutine destroyingEnemies;
    /// <summary>
    /// Same role as destroyingUnits, for "No minions mode".
    /// </summary>
    Coroutine destroyingMinions;

    /// <summary>
    /// Returns the one instance built by the static initializer, so every caller shares the same
    /// selections, coroutine handles and toggle cache.
    /// </summary>
    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Passes this instance and the name to every attached handler.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        // The null test skips the call when no handler is attached, which would otherwise throw.
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, propertyName);
        }
    }

    [Category("Scenes")]
    public void Main_Menu()
    {
        // Loads in single mode, so the current scene is unloaded; the other scene buttons below
        // work the same way with their own scene names.
        SceneManager.LoadScene("Main_Menu");
    }

    [Category("Scenes")]
    public void GameFlow()
    {
        SceneManager.LoadScene("GameFlow");
    }

    [Category("Scenes.Battle")]
    public void Castles()
    {
        SceneManager.LoadScene("Battle_castles");
    }

    [Category("Scenes.Battle")]
    public void Lava()
    {
        SceneManager.LoadScene("Battle_lava");
    }

    [Category("Scenes.Battle")]
    public void Snow()
    {
        SceneManager.LoadScene("Battle_snow");
    }

    [Category("Scenes.Battle")]
    public void Forest()
    {
        SceneManager.LoadScene("Battle_forest");
    }

    [Category("Campaign")]
    [DisplayName("Current")]
    public int CampaignCurrentBattle
    {
        get
        {
            var battles = PlayerProfile.Instance.data.campaignBattles;
            // SkipWhile drops battles until the first Locked one, so the Count after it is the
            // number of battles from that point to the end. With Completed, Completed, Fight,
            // Locked, Locked that is 2, and 5 - 2 - 1 = 2, the Fight battle. With no Locked battle
            // the result is the last index.
            return battles.Count - battles.SkipWhile(b => b.status != Campaign.Status.Locked).Count() - 1;
        }
        set
        {
            var battles = PlayerProfile.Instance.data.campaignBattles;
            // Too large a value is clamped to the last index, e.g. 9 on a five-battle list becomes
            // 4.
            value = Math.Min(value, battles.Count - 1);
            // Everything before the chosen index is Completed, the chosen one is Fight and the
            // rest are Locked, so the getter reads back the same index afterwards: Count - (Count
            // - value - 1) - 1 = value.
            for (var i = 0; i < value; i++)
                battles[i].status = Campaign.Status.Completed;
            battles[value].status = Campaign.Status.Fight;
            for (var i = value + 1; i < battles.Count; i++)
                battles[i].status = Campaign.Status.Locked;
        }
    }

    [Category("Campaign")]
    [DisplayName("Claimable")]
    public void CampaignAllClaimable()
    {
        var battles = PlayerProfile.Instance.data.campaignBattles;
        // With every battle at Claim and none Locked, the CampaignCurrentBattle getter then
        // reports the last index.
        foreach (var b in battles)
            b.status = Campaign.Status.Claim;
    }

    [Category("Battle")]
    [Sort(10)]
    [DisplayName("Kill All Towers")]
    public void DestroyAllTowers()
    {
        var gameManager = GameManager.Instance;
        // Towers of both teams match, so every tower is killed.
        DestroyUnits(gameManager, (o) => o.type == GameObjectType.Tower);
    }

    [Category("Battle")]
    [Sort(11)]
    [DisplayName("Kill own towers")]
    public void DestroyYourTowers()
    {
        var gameManager = GameManager.Instance;
        // GetPlayerTeam is called for each object while DestroyUnits walks the simulation, so the
        // team is read at kill time.
        DestroyUnits(gameManager, (o) => o.type == GameObjectType.Tower && o.team == gameManager.GetPlayerTeam());
    }

    [Category("Battle")]
    [Sort(12)]
    [DisplayName("Kill enemy towers")]
    public void DestroyHisTowers()
    {
        var gameManager = GameManager.Instance;
        DestroyUnits(gameManager, (o) => o.type == GameObjectType.Tower && o.team != gameManager.GetPlayerTeam());
    }

    [Category("Battle")]
    [Sort(20)]
    [DisplayName("Kill all units")]
    public void DestroyAllUnits()
    {
        var gameManager = GameManager.Instance;
        // Units and minions are both matched; the "units" buttons treat the two types together
        // throughout.
        DestroyUnits(gameManager, (o) => o.type == GameObjectType.Unit || o.type == GameObjectType.Minion);
    }

    [Category("Battle")]
    [Sort(21)]
    [DisplayName("Kill own units")]
    public void DestroyYourUnits()
    {
        var gameManager = GameManager.Instance;
        DestroyUnits(gameManager, (o) => (o.type == GameObjectType.Unit || o.type == GameObjectType.Minion) && o.team == gameManager.GetPlayerTeam());
    }

    [Category("Battle")]
    [Sort(22)]
    [DisplayName("Kill enemy units")]
    public void DestroyHisUnits()
    {
        var gameManager = GameManager.Instance;
        DestroyUnits(gameManager, (o) => (o.type == GameObjectType.Unit || o.type == GameObjectType.Minion) && o.team != gameManager.GetPlayerTeam());
    }

    /// <summary>
    /// Endless coroutine: kills whatever matches the filter, waits the given seconds and repeats
    /// until StopCoroutine is called on its handle. Only the first pass closes the debug panel, so
    /// the panel can be reopened while the mode keeps running.
    /// </summary>
    IEnumerator DestroyUnitsEvery(float time, GameManager gameManager, Func<Common.GameObject, bool> where)
    {
        var first = true;
        while(true)
        {
            DestroyUnits(gameManager, where, first);
            first = false;
            // WaitForSeconds follows Unity's scaled time, so a time scale of 0 pauses the loop.
            yield return new WaitForSeconds(time);
        }
    }

    [Category("Battle")]
    [Sort(26)]
    [DisplayName("No units mode")]
    public void StartNoUnitsMode()
    {
        var gameManager = GameManager.Instance;
        // Allows one loop per mode; a second press logs an error instead of starting a duplicate
        // coroutine.
        if(destroyingUnits == null)
        {
            // The coroutine runs on GameManager, and the returned handle is kept so
            // StopNoUnitsMode can stop exactly this loop.
            destroyingUnits = gameManager.StartCoroutine(DestroyUnitsEvery(1.0f, gameManager, (o) => o.type == GameObjectType.Unit || o.type == GameObjectType.Minion));
            Debug.Log("No u mode started!");
        }
        else
        {
            Debug.LogError("units already disabled!");
        }
    }

    [Category("Battle")]
    [Sort(27)]
    [DisplayName("Stop no units mode")]
    public void StopNoUnitsMode()
    {
        var gameManager = GameManager.Instance;
        if(destroyingUnits != null)
        {
            // Stopping and then clearing the handle lets the mode be started again later.
            gameManager.StopCoroutine(destroyingUnits);
            destroyingUnits = null;
            Debug.Log("No units mode stopped!");
        }
        else
        {
            Debug.LogError("No units mode was not active!");
        }
    }

    [Category("Battle")]
    [Sort(28)]
    [DisplayName("No enemies mode")]
    public void StartNoEnemiesMode()
    {
        var gameManager = GameManager.Instance;
        if(destroyingEnemies == null)
        {
            // Matches units and minions not on the player's team, evaluated again on every pass.
            destroyingEnemies = gameManager.StartCoroutine(DestroyUnitsEvery(1.0f, gameManager, (o) => (o.type == GameObjectType.Unit || o.type == GameObjectType.Minion) && o.team != gameManager.GetPlayerTeam()));
            Debug.Log("No enemies mode started!");
        }
        else
        {
            Debug.LogError("Enemy units already disabled!");
        }
    }

    [Category("Battle")]
    [Sort(29)]
    [DisplayName("Stop no enemies mode")]
    public void StopNoEnemiesMode()
    {
        var gameManager = GameManager.Instance;
        if(destroyingEnemies != null)
        {
            gameManager.StopCoroutine(destroyingEnemies);
            destroyingEnemies = null;
            Debug.Log("No enemies mode stopped!");
        }
        else
        {
            Debug.LogError("No enemies mode was not active!");
        }
    }

    [Category("Battle")]
    [Sort(28)]
    [DisplayName("No minions mode")]
    public void StartNoMinionsMode()
    {
        var gameManager = GameManager.Instance;
        if(destroyingMinions == null)
        {
            // Matches minions only; this mode's start and stop buttons use the same Sort values 28
            // and 29 as the enemies mode.
            destroyingMinions = gameManager.StartCoroutine(DestroyUnitsEvery(1.0f, gameManager, (o) => o.type == GameObjectType.Minion));
            Debug.Log("No minions mode started!");
        }
        else
        {
            Debug.LogError("Minions already disabled!");
        }
    }

    [Category("Battle")]
    [Sort(29)]
    [DisplayName("Stop no minions mode")]
    public void StopNoMinionsMode()
    {
        var gameManager = GameManager.Instance;
        if(destroyingMinions != null)
        {
            gameManager.StopCoroutine(destroyingMinions);
            destroyingMinions = null;
            Debug.Log("No minions mode stopped!");
        }
        else
        {
            Debug.LogError("No minions mode was not active!");
        }
    }

    [Category("Battle")]
    [Sort(1)]
    [DisplayName("Win")]
    public void WinMatch()
    {
        var gameManager = GameManager.Instance;
        // Wins by killing every Invoker that is not on the player's team, through the same
        // DevelopmentKill path the other kill buttons use.
        DestroyUnits(gameManager, (o) => o.type == GameObjectType.Invoker && o.team != gameManager.GetPlayerTeam());
    }

    [Category("Battle")]
    [Sort(2)]
    [DisplayName("Lose")]
    public void LoseMatch()
    {
        var gameManager = GameManager.Instance;
        // Loses by killing the player's own Invokers.
        DestroyUnits(gameManager, (o) => o.type == GameObjectType.Invoker && o.team == gameManager.GetPlayerTeam());
    }

    [Category("Battle")]
    [Sort(3)]
    [DisplayName("Draw")]
    public void DrawMatch()
    {
        // A draw has no kill to trigger it, so it ends the match directly through EndMatch with
        // the Draft result.
        EndMatch(MessageType.EndMatchResult.Draft);
    }

    /// <summary>
    /// Ends the match through GameManager with the given result and closes the panel; outside a
    /// battle, where GameManager.Instance is null, it logs an error and does nothing.
    /// </summary>
    void EndMatch(MessageType.EndMatchResult result)
    {
        var gameManager = GameManager.Instance;
        if(gameManager == null)
        {
            Debug.LogError("Win/Lose Match button only works while you're playing a battle.");
            return;
        }
        gameManager.DevelopmentEndMatch(result);
        SRDebug.Instance.HideDebugPanel();
    }

    /// <summary>
    /// Shared by every kill button and by DestroyUnitsEvery: runs the filter over the simulation's
    /// objects and calls DevelopmentKill on each match. closePanel defaults to true;
    /// DestroyUnitsEvery passes false after its first pass.
    /// </summary>
    void DestroyUnits(GameManager gameManager, Func<Common.GameObject, bool> where, bool closePanel = true)
    {
        // Unity's bool conversion is false both for null and for a destroyed object, so both cases
        // log and return.
        if(!gameManager)
        {
            Debug.LogError("Match buttons only work while you're playing a battle.");
            return;
        }

        // Where is evaluated lazily, so the filter runs for each object as this loop walks
        // GetObjects.
        foreach (var unit in gameManager.GetSimulation().GetObjects().Where(where))
        {
            gameManager.DevelopmentKill(unit);
        }

        // Close the panel so we can see the result!
        if (closePanel)
            SRDebug.Instance.HideDebugPanel();
    }

    [Category("Battle")]
    [Sort(10)]
    [DisplayName("Invoker powerup")]
    public void InvokerPowerup()
    {
        var gameManager = GameManager.Instance;
        // Spawns an Invoker powerup through GameManager.
        gameManager.DeployPowerup(UnitType.Invoker);
    }

    [Category("Battle")]
    [Sort(1000)]
    [DisplayName("Test Rejoin")]
    public void ForceStateRestore()
    {
        var gameManager = GameManager.Instance;
        gameManager.DevelopmentRestore();
    }

    [Category("Battle")]
    [Sort(1000)]
    [DisplayName("Trigger Timeout")]
    public void TriggerTimeout()
    {
        // lastError is set first so it already holds the key when GAME_ON_ERROR is broadcast with
        // its message text.
        ConnectionError.lastError = "game_ping_timeout";
        Messenger<string>.Broadcast(MessengerEventsEnum.GAME_ON_ERROR, "Ping was too high");
    }

    [Category("Profile")]
    [Sort(100)]
    [DisplayName("Apply")]
    public void Apply()
    {
        // Commits local edits: SaveAll writes the profile, ProfileRequest asks the server for a
        // fresh copy, and the panel closes. With no PlayerProfile it returns before touching the
        // session or the panel.
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile == null)
            return;

        playerProfile.SaveAll();
        ClientSession.instance.Send("ProfileRequest");
        SRDebug.Instance.HideDebugPanel();
    }

    /// <summary>
    /// Reads a public field of the profile data by name through reflection; the cast unboxes, so
    /// the field must be exactly int. Returns 0 without a profile, and a name with no matching
    /// field makes GetField return null so the GetValue call throws.
    /// </summary>
    int GetProfileProperty(string property)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if(playerProfile == null)
            return 0;

        return (int)playerProfile.data.GetType().GetField(property).GetValue(playerProfile.data);
    }

    /// <summary>
    /// Writes a field of the profile data by name; the change stays local until Apply runs.
    /// </summary>
    void SetProfileProperty(string property, int value)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if(playerProfile == null)
            return;

        playerProfile.data.GetType().GetField(property).SetValue(playerProfile.data, value);
    }

    /// <summary>
    /// Same as GetProfileProperty, but on the public part of the profile, data.pub.
    /// </summary>
    int GetPublicProfileProperty(string property)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if(playerProfile == null)
            return 0;

        return (int)playerProfile.data.pub.GetType().GetField(property).GetValue(playerProfile.data.pub);
    }

    /// <summary>
    /// Same as SetProfileProperty, on data.pub.
    /// </summary>
    void SetPublicProfileProperty(string property, int value)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if(playerProfile == null)
            return;

        playerProfile.data.pub.GetType().GetField(property).SetValue(playerProfile.data.pub, value);
    }

    /// <summary>
    /// Typed form for fields that are not int, such as the double elo; the cast unboxes and needs T
    /// to match the field's exact type.
    /// </summary>
    T GetPublicProfileProperty<T>(string property)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile == null)
            return default(T);

        return (T)playerProfile.data.pub.GetType().GetField(property).GetValue(playerProfile.data.pub);
    }

    /// <summary>
    /// Typed form of the public field setter; the value is boxed and must match the field type for
    /// SetValue to accept it.
    /// </summary>
    void SetPublicProfileProperty<T>(string property, T value)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile == null)
            return;

        playerProfile.data.pub.GetType().GetField(property).SetValue(playerProfile.data.pub, value);
    }

    [Category("Profile")]
    [Sort(0)]
    public void ResetPlayerProfile()
    {
        // Sends reset, GachaGuaranteed and ProfileRequest in that order, then subscribes
        // OnResetComplete, which finishes the reset locally when the ProfileLoaded reply arrives.
        ClientSession.instance.Send("ProfileReset");
        ClientSession.instance.Send("GachaGuaranteed");
        ClientSession.instance.Send("ProfileRequest");
        ClientSession.instance.OnMessage += OnResetComplete;

        if (Tutorial.Instance != null)
        {
            // Tutorial progress is reset only when a Tutorial object is present in the scene;
            // otherwise only the requests above go out.
            Tutorial.Instance.ResetTutorial(string.Empty);
        }

        // Close the panel so we can see the result!
        SRDebug.Instance.HideDebugPanel();
        // Logged as soon as the requests are sent, before any reply comes back.
        Debug.Log("Player profile has been successfully reset.");
    }

    [Category("Profile")]
    [Sort(10)]
    public void UnlockAllUnits()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile == null)
            return;
        // Math.Max raises level 0 to 1 and keeps higher levels, e.g. 4 stays 4; the same is done
        // for totem and disabled units before Apply commits all three lists.
        foreach (var u in playerProfile.data.units)
            u.level = Math.Max(1, u.level);
        foreach (var u in playerProfile.data.totem_units)
            u.level = Math.Max(1, u.level);
        foreach (var u in playerProfile.data.disabled_units)
            u.level = Math.Max(1, u.level);

        Apply();

        Debug.Log("Units successfully unlocked.");
    }

    [Category("Profile")]
    [Sort(11)]
    public int NumBattles
    {
        get
        {
            // Backed by the numBattles field of the profile data; edits stay local until Apply.
            return GetProfileProperty("numBattles");
        }

        set
        {
            SetProfileProperty("numBattles", value);
        }
    }

    [Category("Profile")]
    [Sort(12)]
    public int Season
    {
        get
        {
            // Backed by the season field on data.pub; edits stay local until Apply.
            return GetPublicProfileProperty("season");
        }

        set
        {
            SetPublicProfileProperty("season", value);
        }
    }

    [Category("Profile")]
    [Sort(13)]
    public int Gems
    {
        get
        {
            // Backed by the gems field of the profile data; edits stay local until Apply.
            return GetProfileProperty("gems");
        }

        set
        {
            SetProfileProperty("gems", value);
        }
    }

    [Category("Profile")]
    [Sort(14)]
    public string SetLanguage
    {
        get
        {
            // Reads and writes the language through LocUtils, not through the profile.
            return LocUtils.GetLanguage();
        }

        set
        {
            LocUtils.SetLanguage(value);
        }
    }

    [Category("Profile")]
    [Sort(15)]
    public void RateTheApp()
    {
        // Clears the rating flag and stores a reminder time RATE_THE_APP_TIME seconds in the past,
        // e.g. one hour back for 3600; DateTime.ToString writes it in the current culture's
        // format.
        PlayerPrefs.SetInt("rating_done", 0);
        PlayerPrefs.SetString("last_remainder_date", DateTime.Now.AddSeconds(-Content.Globals.GetInt("RATE_THE_APP_TIME")).ToString());
    }

    [Category("Profile")]
    [Sort(16)]
    public void EarlierClanJoinDate()
    {
        // DateTime.MinValue is the earliest value DateTime can hold; this edit is not followed by
        // Apply.
        PlayerProfile.Instance.data.clanJoinDate = DateTime.MinValue;
    }

    [Category("Profile")]
    [Sort(20)]
    public int CoinsCommon
    {
        get
        {
            // Index 0 holds the common clan coins, 1 the rare ones and 2 the epic ones, so
            // clanCoins must have at least three entries for these three properties.
            return PlayerProfile.Instance.data.clanCoins[0].value;
        }

        set
        {
            PlayerProfile.Instance.data.clanCoins[0].value = value;
        }
    }

    [Category("Profile")]
    [Sort(21)]
    public int CoinsRare
    {
        get
        {
            return PlayerProfile.Instance.data.clanCoins[1].value;
        }

        set
        {
            PlayerProfile.Instance.data.clanCoins[1].value = value;
        }
    }

    [Category("Profile")]
    [Sort(22)]
    public int CoinsEpic
    {
        get
        {
            return PlayerProfile.Instance.data.clanCoins[2].value;
        }

        set
        {
            PlayerProfile.Instance.data.clanCoins[2].value = value;
        }
    }

    [Category("Profile")]
    [Sort(23)]
    public void ResetLastFeedSeen()
    {
        // Moves the last seen feed time to the earliest possible value and commits it, the same as
        // ResetLastFeed.
        PlayerProfile.Instance.data.last_feed = DateTime.MinValue;
        Apply();
    }

    /// <summary>
    /// Finishes ResetPlayerProfile once the server answers: loads the new profile, unlocks units in
    /// the configured order until every army has five heroes, then saves and requests the profile
    /// again.
    /// </summary>
    void OnResetComplete(Message m)
    {
        // Other message types pass through, and the handler stays attached until ProfileLoaded
        // arrives.
        if(m.Type == "ProfileLoaded")
        {
            // Detaching first makes the handler run once per reset press.
            ClientSession.instance.OnMessage -= OnResetComplete;
            PlayerProfile profile = PlayerProfile.Instance;
            
            profile.data.ParseFromMessage(m);
            
            // Unlock entries are sorted by throws in ascending order, and from each the token at
            // the profile's unlock_preset index is taken as a unit name.
            IEnumerable<string> allUnlocks = 
                from r in Content.Parser.unlockOrder
                orderby r.throws
                select r.tokens.ElementAtChecked(profile.data.unlock_preset);
            
            using(IEnumerator<string> it = allUnlocks.GetEnumerator())
            {
                // Stops when no army has fewer than five heroes or the tokens run out; units
                // already at level 1 or above keep their level.
                while(profile.data.armies.Any(a => a.heroes.Count < 5) && it.MoveNext())
                {
                    ServiceMessages.Unit unitProfile = profile.data.units.Find(u => u.name == it.Current);
                    if(unitProfile.level == 0)
                        unitProfile.level = 1;
                }
            }
            
            // Saving and requesting again sends the unlocks to the server and brings back its
            // updated copy.
            profile.SaveAll();
            ClientSession.instance.Send("ProfileRequest");
        }
    }

    [Category("Profile")]
    [Sort(1)]
    public void ResetPlayerProfileForTutorial()
    {
        // Same three requests as ResetPlayerProfile, but without OnResetComplete, so no units are
        // unlocked afterwards.
        ClientSession.instance.Send("ProfileReset");
        ClientSession.instance.Send("GachaGuaranteed");
        ClientSession.instance.Send("ProfileRequest");
        if (Tutorial.Instance != null)
        {
            Tutorial.Instance.ResetTutorial(string.Empty);
            // Setting TutorialEnabled to true hides and reopens the panel; the HideDebugPanel call
            // below then closes it again.
            TutorialEnabled = true;
        }

        // Close the panel so we can see the result!
        SRDebug.Instance.HideDebugPanel();
    }

    [Category("Bundles")]
    public void ResetStarterPack()
    {
        // Each bundle action works only when the targeted bundle record exists, and commits
        // through Apply.
        if (PlayerProfile.Instance.data.starter_pack != null)
        {
            PlayerProfile.Instance.data.starter_pack.sku = string.Empty;
            Apply();
        }
    }

    [Category("Bundles")]
    public void SpeedUpStarterPack()
    {
        if (PlayerProfile.Instance.data.starter_pack != null)
        {
            // Setting finished to the current server time marks the starter pack timer as ending
            // now.
            PlayerProfile.Instance.data.starter_pack.finished = CurrentServerTime.Instance.now();
            Apply();
        }
    }

    [Category("Bundles")]
    public void SpeedUpCurrentBundle()
    {
        if (PlayerProfile.Instance.data.current_bundle != null)
        {
            PlayerProfile.Instance.data.current_bundle.finished = CurrentServerTime.Instance.now();
            Apply();
        }
    }

    [Category("Bundles")]
    public void SetTargetedBundle_6()
    {
        if (PlayerProfile.Instance.data.current_bundle != null)
        {
            // Writes fixed sku and bundle id strings into the current bundle.
            PlayerProfile.Instance.data.current_bundle.sku = "sku_13";
            PlayerProfile.Instance.data.current_bundle.bundle_id = "targeted_bundle_6";
            Apply();
        }
    }

    [Category("Bundles")]
    public void BundleUnlock()
    {
        if (PlayerProfile.Instance.data.current_bundle != null)
        {
            PlayerProfile.Instance.data.current_bundle.sku = "sku_13";
            PlayerProfile.Instance.data.current_bundle.bundle_id = "targeted_bundle_6";
            // Takes the first unit in list order whose level is 0 as the hero this bundle unlocks.
            string unitLocked = (from unit in PlayerProfile.Instance.data.units
                                where unit.level == 0
                                select unit).FirstOrDefault().name;
            PlayerProfile.Instance.data.current_bundle.unlock_hero = unitLocked;
            Apply();
        }
    }

    [Category("Bundles")]
    public void ResetShopOffers()
    {
        // Clearing the offers to null before Apply, which then saves and requests the profile from
        // the server.
        PlayerProfile.Instance.data.shopOffers = null;
        Apply();
    }

    [Category("Account")]
    [DisplayName("Device User")]
    public int DeviceUserId
    {
        get
        {
            // PlayerPrefs returns 0 when the key has never been set.
            return PlayerPrefs.GetInt("DeviceUserId");
        }

        set
        {
            PlayerPrefs.SetInt("DeviceUserId", value);
        }
    }

    [Category("Account")]
    public void Reload()
    {
        // Restarts the client session and then closes the panel.
        ClientSession.instance.RestartClient();

        // Close the panel so we can see the result!
        SRDebug.Instance.HideDebugPanel();
    }

    [Category("Account")]
    public void UnlinkDevice()
    {
        AccountManager.Instance.LinkRestore(true);
    }

    [Category("Feeds")]
    [DisplayName("Reset Last Feed")]
    public void ResetLastFeed()
    {
        PlayerProfile.Instance.data.last_feed = DateTime.MinValue;
        Apply();
    }

    /// <summary>
    /// Builds a spread of achievement progress for testing: each entry but the last gets a fraction
    /// of its goal, the second to last is completed and the last is completed and claimed.
    /// </summary>
    void DebugAchievements()
    {
        var achievements = PlayerProfile.Instance.data.achievements;

        for(int i = 0; i < achievements.Count - 1; ++i)
        {
            ServiceMessages.Achievement achievement = achievements[i];
            Model.Achievement achievementDefinition = Content.Achievements[achievement.id];

            achievement.completed = false;
            achievement.claimed = false;
            achievement.seen = false;
            // The fraction is i / (Count - 2); with five achievements, i runs 0 to 3 and values
            // are 0, 1/3, 2/3 and the full goal, truncated to int.
            achievement.value = (int)(((float)(i) / (float)(achievements.Count-2)) * Model.Achievements.GetGoal(achievementDefinition, Content.Parser));
        }

        // The second to last entry, already at its full goal from the loop, is also marked
        // completed.
        achievements[achievements.Count - 2].completed = true;

        ServiceMessages.Achievement lastAchievement = achievements[achievements.Count - 1];

        // The last entry is filled to its goal and marked completed and claimed but unseen.
        lastAchievement.value = Model.Achievements.GetGoal(lastAchievement, Content.Parser);
        lastAchievement.completed = true;
        lastAchievement.claimed = true;
        lastAchievement.seen = false;

        Apply();
    }

    /// <summary>
    /// Puts every achievement at its goal, completed but not claimed, so each one can be claimed.
    /// </summary>
    void DebugAchievementsClaimable()
    {
        var achievements = PlayerProfile.Instance.data.achievements;

        for (int i = 0; i < achievements.Count; ++i)
        {
            ServiceMessages.Achievement achievement = achievements[i];
            Model.Achievement achievementDefinition = Content.Achievements[achievement.id];

            achievement.completed = true;
            achievement.claimed = false;
            achievement.seen = false;
            achievement.value = Model.Achievements.GetGoal(achievementDefinition, Content.Parser);
        }

        Apply();
    }

    /// <summary>
    /// Reply handler for SetDebugQuestsSkippable: on QuestsNow it backdates the first NUM_QUESTS
    /// quests so their next one is ready five seconds after server time, then commits.
    /// </summary>
    void DebugQuestsSkippable(Message m)
    {
        if(m.Type == "QuestsNow")
        {
            // The first string of the reply is the server's current time, so the timestamps follow
            // the server clock, not the device.
            DateTime now = StringDate.DateTime(m.GetString(0));
            // Detached before the profile check, so it is removed even when no profile exists.
            ClientSession.instance.OnMessage -= DebugQuestsSkippable;

            PlayerProfile playerProfile = PlayerProfile.Instance;
            if (playerProfile == null)
                return;

            var quests = playerProfile.data.quests;
            foreach (var quest in quests.Take(Content.Globals.GetInt("NUM_QUESTS")))
            {
                var questData = Content.Quests[quest.id];
                quest.seenNextReady = false;
                // Timestamp is now minus timeNext hours plus five seconds; with timeNext 4 it
                // lands 3h59m55s before server time, so the wait ends five seconds later.
                quest.timestamp = StringDate.String(now - TimeSpan.FromHours(questData.timeNext) + TimeSpan.FromSeconds(5));
            }

            Apply();
        }
    }

    /// <summary>
    /// Like DebugQuestsSkippable, but also unlocks each quest and completes all its stages.
    /// </summary>
    void DebugQuestsClaimableSkippable(Message m)
    {
        if(m.Type == "QuestsNow")
        {
            DateTime now = StringDate.DateTime(m.GetString(0));
            ClientSession.instance.OnMessage -= DebugQuestsClaimableSkippable;

            PlayerProfile playerProfile = PlayerProfile.Instance;
            if (playerProfile == null)
                return;

            var quests = playerProfile.data.quests;
            foreach (var quest in quests.Take(Content.Globals.GetInt("NUM_QUESTS")))
            {
                var questData = Content.Quests[quest.id];
                quest.timestamp = StringDate.String(now - TimeSpan.FromHours(questData.timeNext) + TimeSpan.FromSeconds(5));
                quest.locked = false;
                quest.seenNextReady = false;
                foreach (var stage in quest.stages)
                {
                    stage.completed = true;
                }
            }

            Apply();
        }
    }

    /// <summary>
    /// Like DebugQuestsClaimableSkippable, but leaves each quest locked instead of unlocked.
    /// </summary>
    void DebugQuestsNextReady(Message m)
    {
        if(m.Type == "QuestsNow")
        {
            DateTime now = StringDate.DateTime(m.GetString(0));
            ClientSession.instance.OnMessage -= DebugQuestsNextReady;

            PlayerProfile playerProfile = PlayerProfile.Instance;
            if (playerProfile == null)
                return;

            var quests = playerProfile.data.quests;
            foreach (var quest in quests.Take(Content.Globals.GetInt("NUM_QUESTS")))
            {
                var questData = Content.Quests[quest.id];
                quest.timestamp = StringDate.String(now - TimeSpan.FromHours(questData.timeNext) + TimeSpan.FromSeconds(5));
                quest.locked = true;
                quest.seenNextReady = false;
                foreach (var stage in quest.stages)
                {
                    stage.completed = true;
                }
            }

            Apply();
        }
    }

    /// <summary>
    /// Completes every stage of the first NUM_QUESTS quests without changing timestamps or locks.
    /// </summary>
    [Category("Profile.Quests")]
    [DisplayName("All claimable")]
    public void SetDebugQuestsClaimable()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;

        var quests = playerProfile.data.quests;
        foreach (var quest in quests.Take(Content.Globals.GetInt("NUM_QUESTS")))
        {
            foreach (var stage in quest.stages)
            {
                stage.completed = true;
            }
        }
        Apply();
    }

    [Category("Profile.Quests")]
    [DisplayName("3 complete")]
    public void SetQuest3complete()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile == null)
            return;

        var quests = playerProfile.data.quests;
        // Index 2 is the third quest, so the list needs at least three entries.
        var quest = quests[2];
        // Replaces the stage list with one completed stage, which makes that quest complete.
        quest.stages = new List<QuestStage>();
        quest.stages.Add(new QuestStage());
        quest.stages[0].completed = true;
        quest.seenNextReady = false;
        Apply();
    }

    [Category("Profile.Quests")]
    [DisplayName("All next ready")]
    public void SetDebugQuestsNextReady()
    {
        // The handler is attached before the request goes out, so the QuestsNow reply is caught.
        ClientSession.instance.OnMessage += DebugQuestsNextReady;
        ClientSession.instance.Send("QuestsNow");
    }

    [Category("Profile.Quests")]
    [DisplayName("All ready")]
    public void SetDebugQuestsSkippable()
    {
        ClientSession.instance.OnMessage += DebugQuestsSkippable;
        ClientSession.instance.Send("QuestsNow");
    }

    [Category("Profile.Quests")]
    [DisplayName("All claimable & ready")]
    public void SetDebugQuestsClaimableSkippable()
    {
        ClientSession.instance.OnMessage += DebugQuestsClaimableSkippable;
        ClientSession.instance.Send("QuestsNow");
    }

    /// <summary>
    /// Quest id typed into the panel; DebugSetApply builds a quest from it.
    /// </summary>
    [Category("Profile.Quests.Set")]
    [DisplayName("Id")]
    [Sort(200)]
    public string QuestSetId { get; set; }

    /// <summary>
    /// Index of the quest to replace; the quests list must be longer than the chosen value.
    /// </summary>
    [Category("Profile.Quests.Set")]
    [DisplayName("Slot")]
    [NumberRange(0, 5)]
    [Sort(300)]
    public int QuestSetSlot { get; set; }

    [Category("Profile.Quests.Set")]
    [DisplayName("Set")]
    [Sort(1000)]
    public void DebugSetApply()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile != null)
        {
            // Creates the quest with a new System.Random; a null result logs an error and leaves
            // the slot unchanged.
            var quest = Quests.CreateQuest(Content.Parser, QuestSetId, playerProfile.data, new System.Random());
            if (quest != null)
            {
                playerProfile.data.quests[QuestSetSlot] = quest;
                Apply();
            }
            else
                Debug.LogError("Couldn't create quest " + QuestSetId + "!");
        }
    }

    [Category("Profile.Achievements")]
    [DisplayName("Debug")]
    public void SetDebugAchievements()
    {
        DebugAchievements();
    }

    [Category("Profile.Achievements")]
    [DisplayName("All claimable")]
    public void SetAchievementsClaimable()
    {
        DebugAchievementsClaimable();
    }

    [Category("Profile.Gacha")]
    [Sort(1)]
    public void AddGacha1()
    {
        // AddGacha1, AddGacha10 and AddGacha100 add that many random boxes.
        AddGacha(1);
    }

    [Category("Profile.Gacha")]
    [Sort(3)]
    public void AddGacha10()
    {
        AddGacha(10);
    }

    [Category("Profile.Gacha")]
    [Sort(5)]
    public void AddGacha100()
    {
        AddGacha(100);
    }

    [Category("Profile.Gacha")]
    [Sort(7)]
    public void FreeBoxReady()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        // An earliest possible last free gacha time makes any wait measured from it already over.
        playerProfile.data.last_free_gacha = DateTime.MinValue;
        Apply();
    }

    [Category("Profile.Gacha")]
    [Sort(8)]
    public void OpenAll()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if(playerProfile == null)
            return;

        // A new scene object carries OpenAllGatchas, set to destroy itself when done and to expect
        // one throw per box in the inventory.
        var clicker = new UnityEngine.GameObject("DEBUG-OpenAll").AddMissingComponent<OpenAllGatchas>();
        clicker.destroyWhenDone = true;
        clicker.bClicked = true;
        clicker.throws = playerProfile.data.gachas.Count;

        // The throw request carries the same box count given to the helper above.
        Message message = Message.Create("GachaThrow", playerProfile.data.gachas.Count);
        ClientSession.instance.Send(message);
    }

    /// <summary>
    /// Adds n boxes of random types drawn from Content.Boxes, excluding the "Guaranteed" box, then
    /// commits once with Apply.
    /// </summary>
    void AddGacha(int n)
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if(playerProfile == null)
            return;

        var r = new System.Random();
        for(int i = 0; i < n; ++i)
        {
            var g = new ServiceMessages.Gacha();
            var bs = 
                from b in Content.Boxes.Values
                where b.id != "Guaranteed"
                select b;
            // The query is deferred, so Count and ElementAt each enumerate it; with four eligible
            // boxes r.Next(4) gives 0 to 3, making each type equally likely.
            g.type = bs.ElementAt(r.Next(bs.Count())).id;

            playerProfile.data.gachas.Add(g);
        }
        Apply();
    }

    [Category("Profile.Gacha")]
    [Sort(9)]
    public void AddTrainingBox()
    {
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile == null)
            return;

        var g = new ServiceMessages.Gacha();
        // Adds one BoxTraining gacha with guaranteed_id 2 and commits it.
        g.type = "BoxTraining";
        g.guaranteed_id = 2;
        playerProfile.data.gachas.Add(g);
        Apply();
    }

    [Category("Profile.Gacha")]
    [Sort(10)]
    public void RewardBoxReset()
    {
        // Checks both the profile and its data before clearing the accumulated score, its last box
        // and its start time; no Apply follows.
        if(PlayerProfile.Instance != null && PlayerProfile.Instance.data != null)
        {
            PlayerProfile.Instance.data.accumulatedScore.last_box = 0;
            PlayerProfile.Instance.data.accumulatedScore.score = 0;
            PlayerProfile.Instance.data.accumulatedScore.started = DateTime.MinValue;
        }
    }

    [Category("Profile.Rank")]
    [Sort(10)]
    [DisplayName("Rank")]
    public int Rank
    {
        get
        {
            // Backed by the rank field on data.pub.
            return GetPublicProfileProperty("rank");
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            // Unlocks ranking rewards from the last index down to the new rank; with ten rewards
            // and rank 7, indexes 9, 8 and 7 are unlocked, and earlier ones keep their state.
            for(int i = playerProfile.data.ranking_rewards.Count - 1; i >= value; --i)
            {
                playerProfile.data.ranking_rewards[i].unlocked = true;
            }

            SetPublicProfileProperty("rank", value);
        }
    }

    [Category("Profile.Rank")]
    [Sort(11)]
    [DisplayName("Badges")]
    public int Badges
    {
        get
        {
            // The Badges label is backed by the profile's stars field.
            return GetProfileProperty("stars");
        }

        set
        {
            SetProfileProperty("stars", value);
        }
    }

    [Category("Profile.Rank")]
    [Sort(10)]
    [DisplayName("ELO")]
    public double Elo
    {
        get 
        {
            // Uses the typed helpers because elo is read and written as a double.
            return this.GetPublicProfileProperty<double>("elo");
        }


        set
        {
            this.SetPublicProfileProperty<double>("elo", value);
        }
    }

    [Category("GemsSubscription")]
    [Sort(10)]
    [DisplayName("Delivery Now")]
    public void DeliveryNow()
    {
        PlayerProfileData profile = PlayerProfile.Instance.data;
        // Setting the next delivery to server now makes the subscription delivery due immediately;
        // the expiry buttons below set expiration the same way.
        profile.gems_subscription.next_delivery = CurrentServerTime.Instance.now();
        Apply();
    }

    [Category("GemsSubscription")]
    [Sort(10)]
    [DisplayName("Expire Now")]
    public void ExpireNow()
    {
        PlayerProfileData profile = PlayerProfile.Instance.data;
        profile.gems_subscription.expiration = CurrentServerTime.Instance.now();
        Apply();
    }

    [Category("GemsSubscription")]
    [Sort(11)]
    [DisplayName("Expire in 1 Minute")]
    public void ExpireInMinute()
    {
        PlayerProfileData profile = PlayerProfile.Instance.data;
        profile.gems_subscription.expiration = CurrentServerTime.Instance.now().AddMinutes(1);
        Apply();
    }

    [Category("Profile.Unit")]
    [Sort(1000)]
    [DisplayName("Apply")]
    public void UnitApply()
    {
        // The three Apply buttons in the unit and totem sections all commit through the shared
        // Apply.
        Apply();
    }

    [Category("Profile.Unit")]
    [Sort(0)]
    [DisplayName("Select")]
    public Unit UnitSelect
    {
        // Selects which profile unit the Level, Powerup Level and Auto Level fields read and
        // write.
        get
        {
            return unitSelect;
        }

        set
        {
            unitSelect = value;
            // Notifies listeners so the level fields, whose values depend on the selection, can be
            // read again.
            OnPropertyChanged("UnitSelect");
        }
    }

    [Category("Profile.Unit")]
    [Sort(10)]
    [DisplayName("Level")]
    [NumberRange(0, 10)]
    public int UnitLevel
    {
        get
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            int unitLevel = -1;
            try
            {
                // The enum name is matched against the unit name; when no unit matches, Find
                // returns null, the access throws, the error is logged and -1 is returned.
                unitLevel = playerProfile.data.units.Find(unit => unit.name == UnitSelect.ToString()).level;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", UnitSelect.ToString(), ex.Message));
            }

            return unitLevel;
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            try
            {
                // A value set with no matching unit is logged and dropped; changes stay local
                // until Apply.
                playerProfile.data.units.Find(unit => unit.name == UnitSelect.ToString()).level = value;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", UnitSelect.ToString(), ex.Message));
            }
        }
    }

    [Category("Profile.Unit")]
    [Sort(20)]
    [DisplayName("Powerup Level")]
    [NumberRange(0, 10)]
    public int UnitPowerLevel
    {
        get
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            int unitPowerLevel = -1;
            try
            {
                // Same lookup as UnitLevel, reading power_level.
                unitPowerLevel = playerProfile.data.units.Find(unit => unit.name == UnitSelect.ToString()).power_level;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", UnitSelect.ToString(), ex.Message));
            }

            return unitPowerLevel;
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            try
            {
                playerProfile.data.units.Find(unit => unit.name == UnitSelect.ToString()).power_level = value;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", UnitSelect.ToString(), ex.Message));
            }
        }
    }

    [Category("Profile.Unit")]
    [Sort(30)]
    [DisplayName("Auto Level")]
    [NumberRange(0, 10)]
    public int UnitAutoLevel
    {
        get
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            int unitAutoLevel = -1;
            try
            {
                // Same lookup as UnitLevel, reading auto_level.
                unitAutoLevel = playerProfile.data.units.Find(unit => unit.name == UnitSelect.ToString()).auto_level;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", UnitSelect.ToString(), ex.Message));
            }

            return unitAutoLevel;
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            try
            {
                playerProfile.data.units.Find(unit => unit.name == UnitSelect.ToString()).auto_level = value;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", UnitSelect.ToString(), ex.Message));
            }
        }
    }

    [Category("Profile.Unit")]
    [DisplayName("Sponsored Timer")]
    [Sort(1000)]
    public void sponsoredTimer()
    {
        // Asks the server for its time; sponsoredTimerChange uses the reply to set the sponsored
        // start time.
        ClientSession.instance.OnMessage += sponsoredTimerChange;
        ClientSession.instance.Send("QuestsNow");
    }

    void sponsoredTimerChange(Message m)
    {
        if(m.Type == "QuestsNow")
        {
            // Server time from the first string of the reply, as in the quest handlers.
            DateTime now = StringDate.DateTime(m.GetString(0));
            ClientSession.instance.OnMessage -= sponsoredTimerChange;

            PlayerProfile playerProfile = PlayerProfile.Instance;
            if (playerProfile == null)
                return;
            double sponsoredDuration = Content.Globals.GetInt("SPONSORED_DURATION");
  
            // Start is backdated by SPONSORED_DURATION less 30 seconds, so 30 seconds of the
            // sponsored period remain; with 3600 the start is 3570 seconds before server time.
            playerProfile.data.sponsored.started = now - TimeSpan.FromSeconds(sponsoredDuration) + TimeSpan.FromSeconds(30);
                    
            Apply();
        }
    }


    [Category("Profile.Totem_Unit")]
    [DisplayName("Apply")]
    [Sort(1000)]
    public void TotemApply()
    {
        Apply();
    }

    [Category("Profile.Totem_Unit")]
    [Sort(0)]
    [DisplayName("Select")]
    public TotemUnit TotemUnitSelect
    {
        get
        {
            // Selects which totem unit the totem level fields read and write; like UnitSelect,
            // setting it notifies listeners.
            return totemUnitSelect;
        }

        set
        {
            totemUnitSelect = value;
            OnPropertyChanged("TotemUnitSelect");
        }
    }

    [Category("Profile.Totem_Unit")]
    [Sort(1000)]
    [DisplayName("Apply")]
    public void TotemUnitApply()
    {
        Apply();
    }

    [Category("Profile.Totem_Unit")]
    [Sort(10)]
    [DisplayName("Level")]
    [NumberRange(0, 10)]
    public int TotemUnitLevel
    {
        get
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            int unitLevel = -1;
            try
            {
                // Same pattern as the unit fields but on totem_units: a missing match logs an
                // error and returns -1.
                unitLevel = playerProfile.data.totem_units.Find(unit => unit.name == TotemUnitSelect.ToString()).level;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", TotemUnitSelect.ToString(), ex.Message));
            }

            return unitLevel;
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            try
            {
                playerProfile.data.totem_units.Find(unit => unit.name == TotemUnitSelect.ToString()).level = value;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", TotemUnitSelect.ToString(), ex.Message));
            }
        }
    }

    [Category("Profile.Totem_Unit")]
    [Sort(20)]
    [DisplayName("Powerup Level")]
    [NumberRange(0, 10)]
    public int TotemUnitPowerLevel
    {
        get
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            int unitPowerLevel = -1;
            try
            {
                unitPowerLevel = playerProfile.data.totem_units.Find(unit => unit.name == TotemUnitSelect.ToString()).power_level;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", TotemUnitSelect.ToString(), ex.Message));
            }

            return unitPowerLevel;
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            try
            {
                playerProfile.data.totem_units.Find(unit => unit.name == TotemUnitSelect.ToString()).power_level = value;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", TotemUnitSelect.ToString(), ex.Message));
            }
        }
    }

    [Category("Profile.Totem_Unit")]
    [Sort(30)]
    [DisplayName("Auto Level")]
    [NumberRange(0, 10)]
    public int TotemUnitAutoLevel
    {
        get
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            int unitAutoLevel = -1;
            try
            {
                unitAutoLevel = playerProfile.data.totem_units.Find(unit => unit.name == TotemUnitSelect.ToString()).auto_level;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", TotemUnitSelect.ToString(), ex.Message));
            }

            return unitAutoLevel;
        }

        set
        {
            PlayerProfile playerProfile = PlayerProfile.Instance;

            try
            {
                playerProfile.data.totem_units.Find(unit => unit.name == TotemUnitSelect.ToString()).auto_level = value;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("SrOptions.get_UnitLevel ({0}) : {1}", TotemUnitSelect.ToString(), ex.Message));
            }
        }
    }

    [Category("Tutorial")]
    [Sort(0)]
    public bool TutorialEnabled
    {
        get
        {
            // Stored as the string "True" or "False"; when unset, Tutorial.DefaultEnabledState is
            // compared instead.
            return PlayerPrefs.GetString("tutorial", Tutorial.DefaultEnabledState) == bool.TrueString;
        }

        set
        {
            PlayerPrefs.SetString("tutorial", (value ? bool.TrueString : bool.FalseString));
            // Enabling hides and reopens the panel; disabling only stores the value.
            if (value == true)
            {
                SRDebug.Instance.HideDebugPanel();
                SRDebug.Instance.ShowDebugPanel(true);
            }
        }
    }

    /// <summary>
    /// Returns false when no Tutorial object exists, so the TutorialCompleted toggles read as not
    /// done outside a scene that has one.
    /// </summary>
    bool TutorialGet(string tutorial)
    {
        if (Tutorial.Instance == null)
            return false;

        return Tutorial.Instance.IsTutorialCompleted(tutorial);
    }

    /// <summary>
    /// Marks one tutorial step and then sends ProfileFlush; without a Tutorial object it logs an
    /// error and sends nothing.
    /// </summary>
    void TutorialSet(string tutorial, bool value)
    {
        if (Tutorial.Instance == null)
        {
            Debug.LogError("Tutorial Object not found. Please be sure to have an enabled tutorial object in the scene.");
            return;
        }

        Tutorial.Instance.SetTutorialCompleted(tutorial, value);
        ClientSession.instance.Send("ProfileFlush");
    }

    [Category("TutorialCompleted")]
    [Sort(1)]
    public bool FirstBattle
    {
        get
        {
            // Each TutorialCompleted property maps one step name to TutorialGet and TutorialSet.
            return TutorialGet("FirstBattle");
        }

        set
        {
            TutorialSet("FirstBattle", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(2)]
    public bool AfterFirstBattle
    {
        get
        {
            return TutorialGet("AfterFirstBattle");
        }

        set
        {
            TutorialSet("AfterFirstBattle", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(3)]
    public bool SecondBattle
    {
        get
        {
            return TutorialGet("SecondBattle");
        }

        set
        {
            TutorialSet("SecondBattle", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(4)]
    public bool ClaimMission
    {
        get
        {
            return TutorialGet("ClaimMission");
        }

        set
        {
            TutorialSet("ClaimMission", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(5)]
    public bool AfterSecondBattle
    {
        get
        {
            return TutorialGet("AfterSecondBattle");
        }

        set
        {
            TutorialSet("AfterSecondBattle", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(6)]
    public bool ShowAltar
    {
        get
        {
            return TutorialGet("ShowAltar");
        }

        set
        {
            TutorialSet("ShowAltar", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(10)]
    public bool ThirdBattle
    {
        get
        {
            return TutorialGet("ThirdBattle");
        }

        set
        {
            TutorialSet("ThirdBattle", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(40)]
    public bool CongratsEndTutorial
    {
        get
        {
            return TutorialGet("CongratsEndTutorial");
        }

        set
        {
            TutorialSet("CongratsEndTutorial", value);
        }
    }

    [Category("TutorialCompleted")]
    [Sort(50)]
    public bool ShowCollectionVideo
    {
        get
        {
            return TutorialGet("ShowCollectionVideo");
        }

        set
        {
            TutorialSet("ShowCollectionVideo", value);
        }
    }

    [Category("Settings")]
    public QualityManager.QualityLevel QualityLevel
    {
        get 
        {
            // Passes the quality level straight through to QualityManager.
            return QualityManager.GetQualityLevel();
        }

        set 
        {
            QualityManager.SetQualityLevel(value);
        }
    }

    [Category("Settings")]
    public void AutoQualityLevel()
    {
        QualityManager.AutoQualityLevel();
    }

    [Category("Debug")]
    public void Scenery()
    {
        // Scenery, UI_Root and PanelTiers each flip the active state of one scene object by name.
        ToggleObject("Scenery");
    }

    [Category("Debug")]
    public void UI_Root()
    {
        ToggleObject("UI_Root");
    }

    [Category("Debug")]
    public void PanelTiers()
    {
        ToggleObject("Panel - tiers");
    }

    /// <summary>
    /// Flips an object's active state, remembering it so it can be found again after being hidden.
    /// </summary>
    private void ToggleObject(string name)
    {
        // GameObject.Find returns only active objects, so a hidden object is looked up in the
        // cache instead.
        var go = UnityEngine.GameObject.Find(name);
        if (go == null)
            toggleObjects.TryGetValue(name, out go);

        if (go != null)
        {
            // Caching on every toggle means the second press can reactivate what the first one
            // hid.
            toggleObjects[name] = go;
            go.SetActive(!go.activeSelf);
        }
        else
        {
            Debug.LogError(string.Format("object {0} not found.", name));
        }
    }

    /// <summary>
    /// Objects this instance has toggled, keyed by the name passed to ToggleObject.
    /// </summary>
    private Dictionary<string, UnityEngine.GameObject> toggleObjects = new Dictionary<string, UnityEngine.GameObject>();

    [Category("Debug")]
    public bool UnitParticles
    {
        get
        {
            // Defaults to on when the key is unset; stored as 1 or 0.
            return PlayerPrefs.GetInt("UnitParticles", 1) > 0;
        }

        set
        {
            PlayerPrefs.SetInt("UnitParticles", value ? 1 : 0);
        }
    }

    [Category("Debug")]
    public bool UnitsAreCubes
    {
        get
        {
            // Defaults to off when the key is unset.
            return PlayerPrefs.GetInt("UnitsAreCubes", 0) > 0;
        }

        set
        {
            PlayerPrefs.SetInt("UnitsAreCubes", value ? 1 : 0);
        }
    }

    [Category("Debug")]
    public bool TowerParticles
    {
        get
        {
            return PlayerPrefs.GetInt("TowerParticles", 1) > 0;
        }

        set
        {
            PlayerPrefs.SetInt("TowerParticles", value ? 1 : 0);
        }
    }

    [Category("Debug")]
    [Sort(1), DisplayName("FPS Start")]
    public bool SessionFPSReset
    {
        get
        {
            // Reads as on while the FPS counter instance exists; turning it on adds the counter to
            // the scene and turning it off destroys the instance.
            return CodeStage.AdvancedFPSCounter.AFPSCounter.Instance != null;
        }

        set
        {
            if (value)
            {
                CodeStage.AdvancedFPSCounter.AFPSCounter.AddToScene();
            }
            else
            {
                UnityEngine.GameObject.Destroy(CodeStage.AdvancedFPSCounter.AFPSCounter.Instance);
            }
        }
    }

    [Category("Resolution")]
    public int Width
    {
        get
        {
            // Shows the current screen resolution, not the staged value; setting stores into
            // resolutionWidth until ScreenResolutionApply runs.
            return Screen.currentResolution.width;
        }

        set
        {
            resolutionWidth = value;
        }
    }

    [Category("Resolution")]
    public int Height
    {
        get
        {
            return Screen.currentResolution.height;
        }

        set
        {
            resolutionHeight = value;
        }
    }

    [Category("Resolution")]
    public void ScreenResolutionApply()
    {
        // Applies the staged width and height and keeps the current fullscreen mode.
        Screen.SetResolution(resolutionWidth, resolutionHeight, Screen.fullScreen);
    }

    [Category("Notifications")]
    public void ScheduleNotification()
    {
        // forceSend is set before scheduling the Inactive7d notification to fire in 15 seconds.
        NotificationClient.forceSend = true;
        NotificationClient.ScheduleNotification(NotificationClient.NotificationID.Inactive7d, TimeSpan.FromSeconds(15));
    }

    [Category("Notifications")]
    public void CancelNotification()
    {
        NotificationClient.CancelNotification(NotificationClient.NotificationID.Inactive7d);
    }

    [Category("Content")]
    public void DownloadContent()
    {
        // Reports a fixed checksum string for the content file; the other two download buttons do
        // the same for their own files.
        ClientSession.instance.onChecksumUpdated("content.tsv.gz", "1234567890abcdef1234567890abcdef");
    }

    [Category("Content")]
    public void DownloadMetaContent()
    {
        ClientSession.instance.onChecksumUpdated("metagamecontent.tsv.gz", "1234567890abcdef1234567890abcdef");
    }

    [Category("Content")]
    public void DownloadLocalization()
    {
        ClientSession.instance.onChecksumUpdated("localization.tsv.gz", "1234567890abcdef1234567890abcdef");
    }

    [Category("Advertising")]
    public bool Vungle
    {
        get
        {
            // Vungle and UnityAds act as a pair of radio buttons over AdsController.AdSource.
            return AdsController.AdSource == AdsController.AdSources.VUNGLE;
        }

        set
        {
            if (value == true)
            {
                // Setting the other property to false does nothing in its setter, so the source is
                // switched by the assignment below, and the other option is then notified to
                // refresh.
                this.UnityAds = false;
                AdsController.AdSource = (value ? AdsController.AdSources.VUNGLE : AdsController.AdSources.UNITY_ADS);
                OnPropertyChanged("UnityAds");
            }
        }
    }

    [Category("Advertising")]
    public bool UnityAds
    {
        get
        {
            return AdsController.AdSource == AdsController.AdSources.UNITY_ADS;
        }

        set
        {
            if (value == true)
            {
                this.Vungle = false;
                AdsController.AdSource = (value ? AdsController.AdSources.UNITY_ADS : AdsController.AdSources.VUNGLE);
                OnPropertyChanged("Vungle");
            }
        }
    }

    [Category("Gifting")]
    public void SpeedupRequest()
    {
        // Sends the speedup request and then asks for the gift status.
        ClientSession.instance.Send("GiftsSpeedupRequest");
        ClientSession.instance.Send("GiftsStatus");
    }

    [Category("System")]
    public void DeleteSavedDeviceUID()
    {
        iOSDeviceId.deleteDeviceUID();
    }

	[Category("System")]
	public void RequestPermissions()
	{
		// The listener is attached before the broadcast so the grant event is caught; it removes
		// itself on the first call.
		Messenger<string>.AddListener(MessengerEventsEnum.GAME_ON_GRANTED_PERMISSION, OnRequestWritePermission);
		Messenger<string>.Broadcast(MessengerEventsEnum.GAME_ON_NEEDS_PERMISSION, AndroidPermission.WRITE_EXTERNAL_STORAGE.ToString());
	}

	private void OnRequestWritePermission(string permission)
	{
		Messenger<string>.RemoveListener(MessengerEventsEnum.GAME_ON_GRANTED_PERMISSION, OnRequestWritePermission);
		// Requests write storage and logs whether it was granted or denied.
		UniAndroidPermission.RequestPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () => {
			Debug.Log("SROptions.RequestPermissions : Storage permissions granted!");
		}, () => {
			Debug.LogError("SROptions.RequestPermissions : Storage permission denied");
		});
	}

    /// <summary>
    /// Number of copies CloneProfile saves.
    /// </summary>
    [Category("Clone Profile")]
    [Sort(0), DisplayName("Times")]
    public int CloneProfileTimes { get; set; }

    [Category("Clone Profile")]
    [Sort(1), DisplayName("GO")]
    public void CloneProfile()
    {
        // Saves the profile CloneProfileTimes times, each under a suffixed id, device id and
        // username, a cleared usercode and a shifted elo, then restores the original identity and
        // commits through Apply.
        PlayerProfile playerProfile = PlayerProfile.Instance;
        if (playerProfile != null)
        {
            // The copy keeps the original values, which each iteration derives from and which are
            // written back at the end.
            PlayerProfileData data = playerProfile.data.Copy();
            for(int i = 0; i < CloneProfileTimes; i++)
            {
                playerProfile.data.device_id = data.device_id + "-#" + i;
                playerProfile.data.pub.id = data.pub.id + "-#" + i;
                playerProfile.data.pub.username = data.pub.username + "-#" + i;
                playerProfile.data.pub.usercode = String.Empty;
                // The offset is (10 * (i + 1)) / 2, negative for even i: copy 0 gets elo - 5, copy
                // 1 elo + 10, copy 2 elo - 15.
                playerProfile.data.pub.elo = (data.pub.elo + ((10 * (i + 1)) / 2) * ((i % 2 == 0) ? -1 : 1));
                playerProfile.SaveAll();
            }
            // Restoring the identity before Apply keeps the live profile under its own ids.
            playerProfile.data.device_id = data.device_id;
            playerProfile.data.pub.id = data.pub.id;
            playerProfile.data.pub.username = data.pub.username;
            playerProfile.data.pub.usercode = data.pub.usercode;
            playerProfile.data.pub.elo = data.pub.elo;
            Apply();
        }
    }

    /// <summary>
    /// Both selections start at enum value 0, ElementalMage and FireDragonMinion.
    /// </summary>
    private Unit unitSelect;
    private TotemUnit totemUnitSelect;

    /// <summary>
    /// Enum names must equal profile unit names, since the level fields match on ToString.
    /// </summary>
    public enum Unit
    {
        ElementalMage = 0,
        ElementalMageB = 1,
        ElementalMageC = 2,
        RobVulcanoC = 3,
        RobVulcano = 4,
        RobVulcanoB = 5,
        DangerGirlC = 6,
        DangerGirl = 7,
        DangerGirlB = 8,
        MoonKnightB = 9,
        MoonKnightC = 10,
        MoonKnight = 11,
        HealerMonkB = 12,
        HealerMonk = 13,
        TeleporterB = 14,
        TeleporterC = 15,
        ThorB = 16,
        Thor = 17,
        ThorC = 18,
        Rhino = 19,
        RhinoC = 20,
        Panda = 21,
        PandaC = 22,
        PandaB = 23,
        ElfArcher = 24,
        ElfArcherB = 25,
        Engineer = 26,
        EngineerB = 27,
        EngineerC = 28,
        Hook = 29,
        DraconianPrince = 30,
        DraconianPrinceC = 31,
        CyclopsB = 32,
        Cyclops = 33,
        MechWarriorC = 34,
        MechWarriorB = 35,
        Poseidon = 36,
        FireDragon = 37,
        SerpentTree = 38,
        PoseidonTower = 39,
        FireDragonTower = 40,
        SerpentTreeTower = 41,
        PoseidonMinion = 42,
        FireDragonMinion = 43,
        SerpentTreeMinion = 44,
        SkeletonKing = 45,
        SkeletonKingTower = 46,
        SkeletonKingMinion = 47,
    };

    /// <summary>
    /// Totem unit names, matched the same way against totem_units.
    /// </summary>
    public enum TotemUnit
    {
        FireDragonMinion = 0,
        PoseidonMinion = 1,
        SerpentTreeMinion = 2,
        FireDragonTower = 3,
        PoseidonTower = 4,
        SerpentTreeTower = 5
    }

    /// <summary>
    /// Staged resolution written by the Width and Height setters and used by ScreenResolutionApply.
    /// </summary>
    static int resolutionWidth;
    static int resolutionHeight;
}
