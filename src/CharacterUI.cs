/*
 * Builds the floating health, shield and power bars and a retreat icon for one game object, then
 * shows, hides and places them each frame. Awake subscribes to messages and finds the game and UI
 * cameras. SetModel must follow, because building the bars needs the UI camera; it records the
 * spawn health and shield and creates bars by object type under one container. LateUpdate projects
 * the anchor from the game camera into UI-camera space and shows a bar only once its values differ
 * from the spawn values. Cleanup destroys everything it created, once, on game finish or on
 * destroy.
 */
using System.Linq;
using UnityEngine;

public class CharacterUI : MonoBehaviour
{
    public Transform anchorPoint;
    /// <summary>
    /// Added to the shield bar's local position after it is created, which places it relative to
    /// the health bar it is parented to.
    /// </summary>
    public Vector3 shieldBarOffset = new Vector3(0f, 8.5f, 0f);
    /// <summary>
    /// Added to the power bar's local position under the container.
    /// </summary>
    public Vector3 powerBarOffset = new Vector3(0f, -7.5f, 0f);

    // internal parameters
    private GameObject healthBarObj;
    private GameObject shieldBarObj;
    private GameObject powerBarObj;
    private GameObject baseObj;
    private GameObject retreatIcon;

    private Camera mGameCamera;
    private Camera mUICamera;

    /// <summary>
    /// Null until SetModel runs; LateUpdate checks it, so frames before that just hide the bars.
    /// </summary>
    private Common.GameObject model;
    private bool isInitialized = false;
    private Common.MoveComponent moveComponent;

    /// <summary>
    /// Spawn-time values; the bars stay hidden until current values drift from these.
    /// </summary>
    private float initialHealth;
    private float initialShield;

    private HintViewer hintViewer;
    
    /// <summary>
    /// Copied from ModelConnection in Awake and handed to PowerBar.Initialize; both stay 0 when
    /// there is no ModelConnection.
    /// </summary>
    private int powerupChainNumber, powerupChainLast;

    private void Awake()
    {
        // These listeners are removed in OnDestroy; the add and remove pairs must use the same
        // events and signatures.
        Messenger<GameObject, string>.AddListener(MessengerEventsEnum.UNIT_CLICKED, OnUnitClicked);
        Messenger.AddListener(MessengerEventsEnum.GAME_ON_FINISHED, OnGameFinished);

        hintViewer = GetComponent<HintViewer>();
        mGameCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        // The UI camera's parent is where the bar container is created.
        mUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Ui menus"));

        ModelConnection modelConnection = GetComponent<ModelConnection>();
        if (modelConnection)
        {
            powerupChainNumber = modelConnection.powerupChainNumber;
            powerupChainLast = modelConnection.powerupChainLast;
        }
    }

    /// <summary>
    /// Calling this again reuses existing health, shield and power bars through their null checks
    /// and only re-initializes them with the new model.
    /// </summary>
    public void SetModel(Common.GameObject model)
    {
        this.model = model;
        initialHealth = model.health;
        initialShield = model.Stats.shield;
        moveComponent = model.MoveComponent;
        InitializeCharacterUI();
    }

    private void InitializeRetreatIcon()
    {
        retreatIcon = Instantiate(Resources.Load("Hints/Retreating")) as GameObject;
        retreatIcon.name = "RetreatIcon_" + name;
        retreatIcon.transform.SetParent(anchorPoint);
        retreatIcon.transform.localPosition = Vector3.zero;
        retreatIcon.SetActive(false);
    }

    private void InitializeCharacterUI()
    {
        isInitialized = true;

        InitializeBase();

        // Minions get small bar variants. Units and walls on the player's team also get a retreat
        // icon and power bar. Types not listed get only the container and no bars, and
        // LateUpdate's null checks cover that.
        switch (model.type)
        {
            case Common.GameObjectType.Minion:
                InitializeHealthBar("_small");
                InitializeShield("_small");
                break;
            case Common.GameObjectType.Unit:
            case Common.GameObjectType.Wall:
                InitializeHealthBar();
                InitializeShield();
                if (model.team == GameManager.Instance.GetPlayerTeam())
                {
                    InitializeRetreatIcon();
                    InitializePowerup();
                }
                SetBarsSize();
                break;
            case Common.GameObjectType.Invoker:
            case Common.GameObjectType.Tower:
                InitializeHealthBar();
                InitializeShield();
                SetBarsSize();
                break;
        }
    }

    /// <summary>
    /// Every bar hangs off this one container, so moving or deactivating it moves or hides them
    /// all.
    /// </summary>
    private void InitializeBase(string suffix = "")
    {
        if (baseObj == null)
        {
            baseObj = InGame.Utils.UnityUtils.CreateEmptyChild(mUICamera.transform.parent.gameObject, "Bars_" + name);
        }
    }

    private void InitializeHealthBar(string suffix = "")
    {
        if (healthBarObj == null)
        {
            GameObject bar = Resources.Load("Characters_UIs/HealthBar" + suffix) as GameObject;
            healthBarObj = NGUITools.AddChild(baseObj, bar);
            // Drops the "(Clone)" suffix Unity adds to instantiated objects.
            healthBarObj.name = healthBarObj.name.Replace("(Clone)", string.Empty);
        }

        healthBarObj.GetComponent<HealthBar>().Initialize(model);
    }

    private void InitializeShield(string suffix = "")
    {
        Common.ShieldComponent shield = model.ShieldComponent;
        if (shield != null)
        {
            if (shieldBarObj == null)
            {
                GameObject bar = Resources.Load("Characters_UIs/ShieldBar" + suffix) as GameObject;
                // Parented to the health bar, so hiding the health bar also hides the shield.
                // LateUpdate keeps this consistent because showing the shield also forces the
                // health bar on.
                shieldBarObj = NGUITools.AddChild(healthBarObj, bar);
                shieldBarObj.name = "ShieldBar_" + name;
                shieldBarObj.transform.localPosition += shieldBarOffset;
                shieldBarObj.name = shieldBarObj.name.Replace("(Clone)", string.Empty);
            }

            shieldBarObj.GetComponent<ShieldBar>().Initialize(model);
        }
    }

    private void InitializePowerup(string suffix = "")
    {
        Common.PowerupComponent powerup = model.PowerupComponent;
        if (powerup != null)
        {
            if (powerBarObj == null)
            {
                GameObject bar = Resources.Load("Characters_UIs/PowerUpBar" + suffix) as GameObject;
                // Parented to the container rather than the health bar, so it can show while the
                // health bar is hidden.
                powerBarObj = NGUITools.AddChild(baseObj, bar);
                powerBarObj.name = powerBarObj.name.Replace("(Clone)", string.Empty);
                powerBarObj.transform.localPosition += powerBarOffset;
            }

            powerBarObj.GetComponent<PowerBar>().Initialize(model, powerupChainNumber, powerupChainLast);
        }
    }
    
    private void SetBarsSize()
    {
        float minWorldValue = 800f,
            maxWorldValue = 2500f;
        float minSizeX = 64f,
            maxSizeX = 128f;
        float minSizeY = 6f,
            maxSizeY = 12f;
        float minSizeXShield = 64f,
            maxSizeXShield = 128f;
        float minSizeYShield = 4f,
            maxSizeYShield = 9f;
        float minSizeXPower = 64f,
            maxSizeXPower = 128f;
        float minSizeYPower = 4f,
            maxSizeYPower = 9f;

        // InverseLerp clamps t to 0..1 from max hp. For example, hp 1650 gives t 0.5: health 96x9,
        // shield and power 96x6 (6.5 truncated by the int cast). Any hp at or below 800 gives the
        // smallest sizes, and any at or above 2500 the largest.
        float t = Mathf.InverseLerp(minWorldValue, maxWorldValue, model.Stats.hp);

        UISprite sprite = healthBarObj.GetComponent<UISprite>();
        sprite.width = (int) Mathf.Min(Mathf.Lerp(minSizeX, maxSizeX, t), maxSizeX);
        sprite.height = (int) Mathf.Min(Mathf.Lerp(minSizeY, maxSizeY, t), maxSizeY);

        if (shieldBarObj)
        {
            sprite = shieldBarObj.GetComponent<UISprite>();
            sprite.width = (int) Mathf.Min(Mathf.Lerp(minSizeXShield, maxSizeXShield, t), maxSizeXShield);
            sprite.height = (int) Mathf.Min(Mathf.Lerp(minSizeYShield, maxSizeYShield, t), maxSizeYShield);
        }

        if (powerBarObj)
        {
            sprite = powerBarObj.GetComponent<UISprite>();
            sprite.width = (int) Mathf.Min(Mathf.Lerp(minSizeXPower, maxSizeXPower, t), maxSizeXPower);
            sprite.height = (int) Mathf.Min(Mathf.Lerp(minSizeYPower, maxSizeYPower, t), maxSizeYPower);
        }
    }

    private void OnDestroy()
    {
        Cleanup();

        Messenger.RemoveListener(MessengerEventsEnum.GAME_ON_FINISHED, OnGameFinished);
        Messenger<GameObject, string>.RemoveListener(MessengerEventsEnum.UNIT_CLICKED, OnUnitClicked);
    }

    private void Cleanup()
    {
        // Makes Cleanup run at most once, since both OnGameFinished and OnDestroy call it.
        if (!isInitialized)
        {
            return;
        }

        isInitialized = false;
        // Stops LateUpdate from touching objects that are about to be destroyed.
        enabled = false;

        // Runs before the bars are destroyed because it needs their components.
        RemoveBarsFromList();

        if (healthBarObj != null)
        {
            Destroy(healthBarObj);
            healthBarObj = null;
        }

        if (shieldBarObj != null)
        {
            Destroy(shieldBarObj);
            shieldBarObj = null;
        }

        if (powerBarObj != null)
        {
            Destroy(powerBarObj);
            powerBarObj = null;
        }

        if (retreatIcon != null)
        {
            Destroy(retreatIcon);
            retreatIcon = null;
        }

        if (baseObj != null)
        {
            Destroy(baseObj);
            baseObj = null;
        }
    }

    private void LateUpdate()
    {
        var viewportPoint = mGameCamera.WorldToViewportPoint(anchorPoint.position);

        // Visible only when the anchor is in front of the game camera and strictly inside the
        // viewport.
        bool visible = viewportPoint.z > 0 && viewportPoint.x > 0 && viewportPoint.x < 1 && viewportPoint.y > 0 &&
                       viewportPoint.y < 1;

        if (visible && baseObj != null)
        {
            // Uses the negated z of the UI camera as the depth, which puts the container at world
            // z zero for a camera looking along +z.
            viewportPoint.z = -mUICamera.transform.position.z;
            baseObj.transform.position = mUICamera.ViewportToWorldPoint(viewportPoint);
        }

        // Evaluated even off screen, because the retreat icon hangs off the anchor rather than the
        // container.
        bool retreating = model != null && model.health > 0f && moveComponent != null && moveComponent.Retreating;
        if (retreatIcon)
        {
            retreatIcon.SetActive(retreating);
        }

        if (hintViewer)
        {
            hintViewer.ShowTargets = !retreating;
        }

        if (visible && baseObj != null && model != null && model.health > 0f)
        {
            if (baseObj)
            {
                baseObj.SetActive(true);
            }

            Common.ShieldComponent shield = model.ShieldComponent;
            float shieldHp = shield != null ? shield.shield : 0;
            // The shield shows only while it is positive and differs from spawn. With an initial
            // shield of 50, a value of 50 hides it, 30 shows it, and 0 hides it.
            bool mustShowShield = shieldHp > 0 && shieldHp != initialShield;

            var stats = model.Stats;
            // Any change since spawn shows the health bar, whether to max hp, current health or
            // the shield stat, or a shield now below its start. A full-health unit with an
            // untouched shield keeps it hidden.
            bool mustShowHealth = stats.hp != initialHealth || model.health != initialHealth ||
                                  stats.shield != initialShield || shieldHp < initialShield || mustShowShield;

            bool mustShowPower = powerBarObj != null && powerBarObj.GetComponent<PowerBar>().MustShow();

            if (healthBarObj != null)
            {
                healthBarObj.SetActive(mustShowHealth);
            }

            if (shieldBarObj != null)
            {
                shieldBarObj.SetActive(mustShowShield);
            }

            if (powerBarObj != null)
            {
                powerBarObj.SetActive(mustShowPower);
            }

            // With nothing to show, the bars are taken out of their lists, which Hide and Cleanup
            // do as well.
            if (!mustShowHealth && !mustShowPower)
            {
                RemoveBarsFromList();
            }
        }
        else
        {
            // Reached when off screen, before SetModel, or once health is zero or below.
            Hide();
        }
    }

    /// <summary>
    /// Deactivating the container hides every bar but not the retreat icon, which lives under the
    /// anchor.
    /// </summary>
    public void Hide()
    {
        RemoveBarsFromList();
        if (baseObj)
        {
            baseObj.SetActive(false);
        }
    }

    private void RemoveBarsFromList()
    {
        // Each bar is null-checked because which bars exist depends on the object type and team.
        if (healthBarObj != null)
        {
            healthBarObj.GetComponent<HealthBar>().RemoveFromList();
        }

        if (shieldBarObj != null)
        {
            shieldBarObj.GetComponent<ShieldBar>().RemoveFromList();
        }

        if (powerBarObj != null)
        {
            powerBarObj.GetComponent<PowerBar>().RemoveFromList();
        }
    }

    public void OnUnitClicked(GameObject obj, string owner)
    {
    }

    private void OnGameFinished()
    {
        Cleanup();
    }

    internal void OnViewAttackIdle()
    {
        // Does nothing for objects without a power bar, i.e. non-player units or ones lacking a
        // powerup component.
        if (powerBarObj != null)
        {
            powerBarObj.GetComponent<PowerBar>().ResetValue();
        }
    }
}
