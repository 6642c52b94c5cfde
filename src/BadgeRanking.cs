/*
 * Shows one of five badge variants at a time and plays burn or sparkle effects on request. Reset
 * looks up child objects by name to fill the five variant fields. Awake hides all variants and
 * both effects once. The Type setter then activates only the variant that matches the chosen
 * value. Burn and Sparkle each switch on their effect object and start its tween, skipping either
 * part that is unassigned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BadgeRanking : MonoBehaviour
{
    public GameObject  shadow;
    public GameObject  current;
    public GameObject  lost;
    public GameObject  won;
    public GameObject  earned;

    public GameObject  burnFx;
    public UIPlayTween playTweenBurn;

    public GameObject  sparkleFx;
    public UIPlayTween playTweenSparkle;

    public enum TypeEnum
    {
        Shadow,
        Current,
        Lost,
        Won,
        New
    }

    /// <summary>
    /// Holds the last value given to Type. Until Type is set it stays Shadow, the first enum
    /// member.
    /// </summary>
    TypeEnum type;

    /// <summary>
    /// Guards Awake so the initial hide runs once, even if Type is set before Unity calls Awake.
    /// </summary>
    bool awoken;

    /// <summary>
    /// A missing child leaves the matching field as it was instead of clearing it.
    /// </summary>
    public void Reset()
    {
        var sh = transform.FindChild("black");
        var cu = transform.FindChild("white");
        var lo = transform.FindChild("red");
        var wo = transform.FindChild("green");
        var ea = transform.FindChild("new");

        if (sh)
            shadow = sh.gameObject;
        if (cu)
            current = cu.gameObject;
        if (lo)
            lost = lo.gameObject;
        if (wo)
            won = wo.gameObject;
        if (ea)
            earned = ea.gameObject;

    }

    /// <summary>
    /// Yields the five variant fields in enum order, including unassigned ones, so callers must
    /// filter out nulls.
    /// </summary>
    public IEnumerable<GameObject> All
    { 
        get
        {
            yield return shadow;
            yield return current;
            yield return lost;
            yield return won;
            yield return earned;
        }
    }

    public TypeEnum Type
    {
        get
        {
            return type;
        }

        set
        {
            // Type can be set before Unity has called Awake. Running Awake here first, and marking
            // it done, stops a later Awake from hiding the variant chosen below.
            if (!awoken)
                Awake();

            type = value;

            GameObject enableObject = null;

            switch (value)
            {
            case TypeEnum.Shadow:
                enableObject = shadow;
                break;

            case TypeEnum.Current:
                enableObject = current;
                break;

            case TypeEnum.Lost:
                enableObject = lost;
                break;

            case TypeEnum.Won:
                enableObject = won;
                break;

            case TypeEnum.New:
                enableObject = earned;
                break;
            }

            // Activates the chosen variant and deactivates every other one. If the chosen variant
            // is unassigned, all of them end up hidden.
            foreach (var obj in All.Where(o => o != null))
                obj.SetActive(obj == enableObject);
        }
    }


    void Awake()
    {
        if (!awoken)
        {
            if (burnFx)
                burnFx.SetActive(false);
            if (sparkleFx)
                sparkleFx.SetActive(false);

            foreach (var obj in All.Where(o => o != null))
                obj.SetActive(false);

            awoken = true;
        }
    
    }


    internal void Burn()
    {
        if (burnFx)
            burnFx.SetActive(true);

        if (playTweenBurn)
            playTweenBurn.Play(true);
    }

    internal void Sparkle()
    {
        if (sparkleFx)
            sparkleFx.SetActive(true);

        if (playTweenSparkle)
            playTweenSparkle.Play(true);
    }
}
