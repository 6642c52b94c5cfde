// The scenes, built as Unity would load them (scenes are not written: each builder creates the
// scene's objects inactive, sets their inspector fields, then activates them).
using UnitType = Common.UnitType;
using Lanes;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// The first scene: the splash, which loads GameFlow after its delay.
	/// </summary>
	public static Splash Splash(float delay)
	{
		var splash = Root("Splash").AddComponent<Splash>();
		splash.delay = delay;
		splash.gameObject.SetActive(true);
		return splash;
	}

	/// <summary>
	/// Registers the GameFlow scene: the game's managers, with the session's settings pointing at
	/// the game server (port) and its content (contentURL), and the connection error and
	/// permission popups (hidden), each with its button.
	/// </summary>
	public static void RegisterGameFlow(int port, string contentURL)
	{
		EngineHost.RegisterScene("GameFlow", () => {
			var session = Root("ClientSession").AddComponent<ClientSession>();
			session.serverPort = port;
			session.contentURL = contentURL;
			session.gameObject.SetActive(true);
			Manager<PlayerProfile>();
			Manager<FeedsDownloader>();
			Manager<ShopOffersDownloader>();
			Manager<FriendsManager>();
			Manager<FriendsController>();
			Manager<IAPManager>();
			Manager<ClanManager>();
			Manager<ClanChatManager>();
			Manager<InboxManager>();
			Manager<Tutorial>();
			Popups();
		});
	}

	/// <summary>
	/// The connection error and permission popups (hidden), each with its button, as GameFlow and
	/// the battle scene hold them.
	/// </summary>
	static void Popups()
	{
		var error = Root("ConnectionError").AddComponent<ConnectionError>();
		error.popup = Part("Popup", error.gameObject);
		error.popup.SetActive(false);
		error.message = Part<UILabel>("Message", error.popup);
		EventDelegate.Add(Part<UIButton>("Retry", error.popup).onClick, error.Retry);
		error.gameObject.SetActive(true);
		var permission = Root("PermissionRequest").AddComponent<PermissionRequest>();
		permission.popup = Part("Popup", permission.gameObject);
		permission.popup.SetActive(false);
		EventDelegate.Add(Part<UIButton>("Accept", permission.popup).onClick, permission.Accept);
		permission.gameObject.SetActive(true);
	}

	/// <summary>
	/// Registers the battle scene, "Battle", and the clan boss fights' "BossFight" (the same): the
	/// main camera with the GameManager, the unit selection (VisualManager) and the UI: its camera,
	/// the taps on units (TapManager), the hero buttons, the lanes, the power-up taps, surrender,
	/// the scores, the versus data, the match-event and cinematic animators and the result's
	/// quest lines and rank change (the rank strip, the rank tag and the stars), and the connection
	/// error and permission popups. Its prefabs are
	/// registered with Resources (the art is blank): each battle unit's view (at the content's
	/// prefab path, else "Prefabs/Lanes/" and the unit id), the bars and the bonus countdown.
	/// </summary>
	public static void RegisterBattle()
	{
		EngineHost.RegisterScene("Battle", BuildBattle);
		EngineHost.RegisterScene("BossFight", BuildBattle);
	}

	static void BuildBattle()
	{
		int uiLayer = LayerMask.NameToLayer("Ui menus");
		var projectile = Asset("Projectile");
		Script(projectile, "ProjectileController");
		foreach (var unit in CoreContent.Units)
		{
			EngineHost.RegisterResource(GameManager.PrefabPath(unit.Key),
				unit.Value.bonus == "Pickup" ? PickupPrefab(unit.Key) : unit.Value.bonus == "ControlBonus" ? ControlPrefab(unit.Key) : UnitPrefab(unit.Key, projectile));
		}
		var division = Asset("Division");
		division.AddComponent<UISprite>();
		foreach (var suffix in new[] { "", "_small" })
		{
			Bar<HealthBar>("Characters_UIs/HealthBar" + suffix).divisionPrefab = division;
			Bar<ShieldBar>("Characters_UIs/ShieldBar" + suffix);
		}
		var powerBar = Bar<PowerBar>("Characters_UIs/PowerUpBar");
		powerBar.overlay = Part<UISprite>("Overlay", powerBar.gameObject);

		var countdown = Asset("PickupAnticipationUI").AddComponent<PickupAnticipationUI>();
		countdown.icon = Part<UISprite>("Icon", countdown.gameObject);
		countdown.bar = Part<UISlider>("Time", countdown.gameObject);
		var anticipation = Asset("PickupAnticipation").AddComponent<PickupAnticipation>();
		anticipation.uiPrefab = countdown.gameObject;
		anticipation.anchor = Part("Anchor", anticipation.gameObject).transform;
		anticipation.projector = anticipation.gameObject.AddComponent<Projector>();
		anticipation.projector.material = new Material { name = "area" };
		anticipation.projectorMaterials = new[] { new Material { name = "bomb" }, new Material { name = "boost" } };

		var popup = Asset("PopupSurrender").AddComponent<Popup>();
		popup.panel = popup.gameObject.AddComponent<UIPanel>();
		popup.header = Part<UILabel>("Header", popup.gameObject);
		popup.body = Part<UILabel>("Body", popup.gameObject);
		popup.accept = Part<UIButton>("Accept", popup.gameObject);
		popup.cancel = Part<UIButton>("Cancel", popup.gameObject);

		var camera = Root("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.cullingMask = 1;
		camera.orthographicSize = 9f;
		camera.transform.position = new Vector3(15f, 2.5f, -10f);
		camera.gameObject.AddComponent<GameManager>().pickupAnticipationPrefab = anticipation.gameObject;
		var visuals = Root("VisualManager");
		visuals.AddComponent<VisualManager>();

		var ui = Root("UI_Root");
		ui.layer = uiLayer;
		var uiCamera = Part<Camera>("Camera", ui);
		uiCamera.gameObject.layer = uiLayer;
		uiCamera.cullingMask = 1 << uiLayer;
		Part<TapManager>("Taps", ui);
		for (var slot = UnitType.Unit1; slot <= UnitType.Unit4; slot++)
		{
			Part<Hud_HeroDeploy>("Hero" + (int)slot, ui).unitType = slot;
		}
		var lanes = Part<LaneSelectionController>("Lanes", ui);
		lanes.lanes = new[] { Part<UIWidget>("Lane0", lanes.gameObject).gameObject, Part<UIWidget>("Lane1", lanes.gameObject).gameObject };
		lanes.marks = Part("Marks", lanes.gameObject);
		lanes.highlights = new[] { Part("Mark0", lanes.marks), Part("Mark1", lanes.marks) };
		lanes.marks.SetActive(false);
		Script(Part("PowerupTaps", ui), "TapScreenToDeployPowerup");
		var surrender = Part<SurrenderButton>("Surrender", ui);
		surrender.panelSurrenderPrefab = popup.gameObject;
		surrender.panelPopUps = Part("PopUps", ui);
		surrender.text_header = "TID_SURRENDER_TITLE";
		surrender.text_body = "TID_SURRENDER_TEXT";
		foreach (var side in new[] { ScoreController.Side.Player, ScoreController.Side.Opponent })
		{
			var score = Part<ScoreController>(side + "Score", ui);
			score.side = side;
			score.starCount = Part<UILabel>("Stars", score.gameObject);
		}
		var versus = Part<DataProvider>("Versus", ui);
		versus.player = new DataProvider.Player();
		versus.enemy = new DataProvider.Player();
		var events = Part<Animator>("MatchEvents", ui);
		events.parameters = Triggers("OnEnemyTowerDestroyed", "OnAllyTowerDestroyed", "OnEnemyInvokerDamaged", "OnAllyInvokerDamaged");
		events.gameObject.AddComponent<TriggerOnGameEvent>().animator = events;
		var cinematics = Part<Animator>("Cinematics", ui);
		cinematics.parameters = Triggers("boss_intro");
		cinematics.clipLengths["boss_intro"] = 2f;
		cinematics.gameObject.AddComponent<CinematicSequence>().animator = cinematics;
		for (int i = 0; i < 3; i++)
		{
			var quest = Part<ResultQuestProgress>("Quest" + i, ui);
			quest.quest = i;
			quest.title = Part<UILabel>("Title", quest.gameObject);
			quest.check = Part("Check", quest.gameObject);
			quest.check.SetActive(false);
		}
		var rank = Part<ResultRankProgress>("Rank", ui);
		rank.strip = Part<RankFlagsCtrl>("Strip", rank.gameObject);
		rank.strip.grid = Part<UICenterOnChild>("Grid", rank.strip.gameObject).gameObject;
		rank.strip.badge_prefab = RankBadge();
		rank.rankTag = Part<RankTag>("Tag", rank.gameObject);
		rank.rankTag.transform.localPosition = new Vector3(0f, 200f, 0f);
		rank.rankTag.prevRankLabel = Part<UILabel>("Prev", rank.rankTag.gameObject);
		rank.rankTag.sameRankLabel = Part<UILabel>("Same", rank.rankTag.gameObject);
		rank.rankTag.nextRankLabel = Part<UILabel>("Next", rank.rankTag.gameObject);
		rank.rankTag.badgeFlightHook = Part("Hook", rank.rankTag.gameObject).transform;
		rank.badges = new BadgeRanking[5];
		for (int i = 0; i < rank.badges.Length; i++)
		{
			rank.badges[i] = Star("Star" + i, rank.gameObject);
		}

		camera.gameObject.SetActive(true);
		visuals.SetActive(true);
		ui.SetActive(true);
		Popups();
	}

	/// <summary>
	/// A unit's view: tagged "Unit" with a collider for taps, its bars and hits over its anchor.
	/// </summary>
	static GameObject UnitPrefab(string id, GameObject projectile)
	{
		var unit = Asset(id);
		unit.tag = "Unit";
		unit.AddComponent<BoxCollider>();
		var anchor = Part("Anchor", unit).transform;
		anchor.localPosition = new Vector3(0f, 1f, 0f);
		var connection = unit.AddComponent<ModelConnection>();
		if (id == "archer")
		{
			// The archer's power bar fills through its volley and the rain's charge, then drains
			// through the rain's repeats.
			connection.powerupChainNumber = 1;
			connection.powerupChainLast = 1;
		}
		unit.AddComponent<CharacterEffects>().anchorTargetHit = anchor;
		unit.AddComponent<CharacterUI>().anchorPoint = anchor;
		unit.AddComponent<UnitView>().projectilePrefab = projectile;
		return unit;
	}

	static GameObject PickupPrefab(string id)
	{
		var pickup = Asset(id);
		pickup.AddComponent<PickupView>().timeToDestroy = 1f;
		return pickup;
	}

	static GameObject ControlPrefab(string id)
	{
		var zone = Asset(id);
		var view = zone.AddComponent<ControlBonusView>();
		view.timeToDestroy = 1f;
		view.projector = zone.AddComponent<Projector>();
		view.projector.material = new Material { name = "zone" };
		view.projectorMaterials = new[] { new Material { name = "boost" } };
		view.areaMaterial = zone.AddComponent<AnimateProjectorMaterial>();
		view.neutral = Color.white;
		view.playerControlled = new Color(0.2f, 0.4f, 1f);
		view.enemyControlled = new Color(1f, 0.2f, 0.2f);
		return zone;
	}

	/// <summary>
	/// A badge of the rank strip: its league's icon, which grows when it is the rank's and fades
	/// when it is far from it, its number and its league's name.
	/// </summary>
	static GameObject RankBadge()
	{
		var badge = Asset("RankBadge").AddComponent<LeagueRankResultScreenLogic>();
		badge.icon = Part<UISprite>("rank_icon", badge.gameObject);
		var grow = badge.icon.gameObject.AddComponent<TweenScale>();
		grow.to = new Vector3(1.5f, 1.5f, 1.5f);
		grow.enabled = false;
		var fade = badge.icon.gameObject.AddComponent<TweenAlpha>();
		fade.to = 0.3f;
		fade.enabled = false;
		badge.number = Part<UILabel>("Number", badge.gameObject);
		badge.leagueName = Part<UILabel>("League", badge.gameObject);
		return badge.gameObject;
	}

	/// <summary>
	/// A star of the result screen: its looks (named as its Reset finds them), its burn and
	/// sparkle, and its flight.
	/// </summary>
	static BadgeRanking Star(string name, GameObject parent)
	{
		var star = Part<BadgeRanking>(name, parent);
		foreach (var look in new[] { "black", "white", "red", "green", "new" })
		{
			Part(look, star.gameObject);
		}
		star.Reset();
		star.burnFx = Part("Burn", star.gameObject);
		star.sparkleFx = Part("Sparkle", star.gameObject);
		star.gameObject.AddComponent<TweenPosition>().enabled = false;
		star.gameObject.AddComponent<BadgeRankingFlying>().tweenersOnFlight = star.gameObject.AddComponent<UIPlayTween>();
		return star;
	}

	static T Bar<T>(string path) where T : GenericBar
	{
		var bar = Asset(path.Substring(path.LastIndexOf('/') + 1));
		bar.AddComponent<UISprite>();
		var component = bar.AddComponent<T>();
		component.backdrop = Part<UISprite>("Backdrop", bar);
		foreach (var name in new[] { "Lost", "Front" })
		{
			var slider = Part<UISlider>(name, bar);
			slider.foregroundWidget = Part<UISprite>("Foreground", slider.gameObject);
			if (name == "Lost") component.sliderLost = slider; else component.slider = slider;
		}
		EngineHost.RegisterResource(path, bar);
		return component;
	}

	static AnimatorControllerParameter[] Triggers(params string[] names)
	{
		return System.Array.ConvertAll(names, name => new AnimatorControllerParameter { name = name, type = AnimatorControllerParameterType.Trigger });
	}

	/// <summary>
	/// A prefab asset.
	/// </summary>
	static GameObject Asset(string name)
	{
		return EngineHost.Prefab(new GameObject(name));
	}

	/// <summary>
	/// A scene root, inactive while it is built.
	/// </summary>
	static GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Part(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Part<T>(string name, GameObject parent) where T : Component
	{
		return Part(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// A script the game's assembly keeps internal (a scene names scripts, not types).
	/// </summary>
	static Component Script(GameObject go, string script)
	{
		return go.AddComponent(typeof(GameManager).Assembly.GetType(script));
	}

	/// <summary>
	/// A manager of GameFlow: an object named after its script, activated once built.
	/// </summary>
	static void Manager<T>() where T : MonoBehaviour
	{
		Root(typeof(T).Name).AddComponent<T>().gameObject.SetActive(true);
	}
}
