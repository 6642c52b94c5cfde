/*
 * Exposes the local player's and the opponent's names, ranks, scores, flags, ids and avatars as
 * string properties for UI bindings. Start waits for the game start info, fills both Player
 * records through Populate, then refreshes every PropertyBinding below this object, including
 * inactive ones, so the bound UI shows the filled values.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Common;

public class DataProvider : MonoBehaviour {
    [System.Serializable]
    public class Player {
        public string name;
        public string rank;
        public string score;        
        public string flag;
        public string public_id;
        public string avatar;
    }

    public Player player;
    public Player enemy;

    // Properties for the UI
    public string PlayerName {
        get {
            return player.name;
        }
    }

    public string PlayerRank {
        get {
            return player.rank;
        }
    }

    public string PlayerScore {
        get {
            return player.score;
        }
    }

    /// <summary>
    /// Parses the stored rank text, so rank "5" gives "6"; non-numeric text makes int.Parse throw.
    /// </summary>
    public string PlayerRankPlusOne {
        get {
            return (int.Parse(player.rank) + 1).ToString();
        }
    }

    public string PlayerRankMinusOne {
        get {
            return (int.Parse(player.rank) - 1).ToString();
        }
    }

    public string PlayerFlag {
        get {
            return player.flag.ToLower();
        }
    }

    public string PlayerPublicId {
        get {
            return player.public_id;
        }
    }

    public string PlayerAvatar {
        get {
            return player.avatar;
        }
    }

    public string EnemyName {
        get {
            return enemy.name;
        }
    }

    public string EnemyRank {
        get {
            return enemy.rank;
        }
    }

    public string EnemyScore {
        get {
            return enemy.score;
        }
    }

    public string EnemyFlag {
        get {
            return enemy.flag.ToLower();
        }
    }

    public string EnemyPublicId {
        get {
            return enemy.public_id;
        }
    }

    public string EnemyAvatar {
        get {
            return enemy.avatar;
        }
    }

    // Use this for initialization
    IEnumerator Start() {		
        // Checks once per frame, at the end of the frame, until the game start info exists;
        // nothing is filled before then.
        while (GameManager.Instance.gameInfo == null) {
            yield return new WaitForEndOfFrame();
        }

        Populate(GameManager.Instance.gameInfo);

        var bindings = GetComponentsInChildren<PropertyBinding>(true);
        foreach (var binding in bindings) {
            binding.UpdateTarget();
        }
    }

    /// <summary>
    /// The enemy is the first config whose id differs from the local profile's id. The local slot
    /// is the first config other than that enemy.
    /// </summary>
    public void Populate(Messages.GameStartInfo info) {
        var local = PlayerProfile.Instance.data.pub;
        var enemyConfig = info.playersConfig.Where(p => p.profile.id != local.id).First();
        var localConfig = info.playersConfig.Where(p => p.profile.id != enemyConfig.profile.id).First();

        // With two configs, this holds only when neither config belongs to the local profile. In
        // that case, if the second config is Blue the two swap, so the Blue config is shown as the
        // enemy.
        if (localConfig.profile.id != local.id && localConfig.connection.team == PlayerTeam.Blue) {
            var temp = localConfig;
            localConfig = enemyConfig;
            enemyConfig = temp;
        }

        FillPlayer(enemyConfig.profile, enemy);
        FillPlayer(localConfig.profile, player);
    }

    private void FillPlayer(ServiceMessages.PublicProfile profile, Player player) {
        player.name = profile.username;
        player.rank = profile.rank.ToString();
        player.score = Model.Profile.getPlayerScore(profile, Lanes.Content.Parser, true).ToString();
        player.flag = profile.flag;
        player.public_id = profile.id;
        player.avatar = profile.avatar;
    }
}
