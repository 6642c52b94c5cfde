/*
 * Fires animator triggers when a tower is lost on either side, or when an invoker on either side
 * first takes fractional damage. Start logs an error and removes the component if no animator is
 * set. Otherwise it records which of the four trigger parameters the animator defines, so missing
 * ones are skipped instead of set. Update waits for a simulation, subscribes to its events on the
 * first frame one exists, and from then on compares each team's tower count with the stored
 * baseline. Invoker damage arrives through the event handler, and each side triggers at most once
 * per component lifetime.
 */
using Common;
using System;
using System.Linq;
using UnityEngine;

public class TriggerOnGameEvent : MonoBehaviour
{
    public Animator animator;
   
    /// <summary>
    /// Cleared after the first report, so later damage events for that side are ignored.
    /// </summary>
    private bool reportEnemyInvokerDamaged = true;
    private bool reportAllyInvokerDamaged = true;
    /// <summary>
    /// Set once the handler is attached and the tower baselines are recorded, so both happen only
    /// on the first frame that has a simulation.
    /// </summary>
    private bool listening = false;

    private int lastEnemyTowers;
    private int lastAllyTowers;

    private class AnimatorTrigger
    {
        /// <summary>
        /// The hashes are computed once and passed to SetTrigger instead of the names.
        /// </summary>
        public static int OnEnemyTowerDestroyed = Animator.StringToHash("OnEnemyTowerDestroyed");
        public static int OnAllyTowerDestroyed = Animator.StringToHash("OnAllyTowerDestroyed");
        public static int OnEnemyInvokerDamaged = Animator.StringToHash("OnEnemyInvokerDamaged");
        public static int OnAllyInvokerDamaged = Animator.StringToHash("OnAllyInvokerDamaged");
    }

    private struct AnimatorTriggerHas
    {
        internal bool OnEnemyTowerDestroyed;
        internal bool OnAllyTowerDestroyed;
        internal bool OnEnemyInvokerDamaged;
        internal bool OnAllyInvokerDamaged;

        internal void Set(Animator animator)
        {
            // Collects the name of every parameter the animator defines; each of the four checks
            // below searches this list.
            var assigned = from p in animator.parameters
                           select p.name;

            OnEnemyTowerDestroyed = assigned.Contains("OnEnemyTowerDestroyed");
            OnAllyTowerDestroyed = assigned.Contains("OnAllyTowerDestroyed");
            OnEnemyInvokerDamaged = assigned.Contains("OnEnemyInvokerDamaged");
            OnAllyInvokerDamaged = assigned.Contains("OnAllyInvokerDamaged");
        }
    }

    private AnimatorTriggerHas animatorTriggerHas;

    public void Start()
    {
        if (animator == null)
        {
            Debug.LogError("TriggerOnGameEvent: Animator not found");

            Destroy(this);
            return;
        }

        animatorTriggerHas.Set(animator);
    }

    public void Update()
    {
        var sim = GameManager.Instance.GetSimulation();

        if (sim == null)
            return;

        // Towers are split by comparing their team with the player's team; any other team counts
        // as enemy.
        var enemyTowers = sim.GetObjectsByType(GameObjectType.Tower).Where(o => o.team != GameManager.Instance.GetPlayerTeam()).Count();
        var allyTowers = sim.GetObjectsByType(GameObjectType.Tower).Where(o => o.team == GameManager.Instance.GetPlayerTeam()).Count();

        if (!listening)
        {
            sim.OnEvent += OnSimulationEvent;

            lastEnemyTowers = enemyTowers;
            lastAllyTowers = allyTowers;

            listening = true;
        }

        // Comparamos el número de torres para saber sin alguna ha sido destruida
        if (enemyTowers < lastEnemyTowers)
        {
            if (animatorTriggerHas.OnEnemyTowerDestroyed)
            {
                animator.SetTrigger(AnimatorTrigger.OnEnemyTowerDestroyed);
            }

            // Several towers lost in the same frame still give one trigger: a count going from 3
            // to 1 fires once and sets the baseline to 1.
            lastEnemyTowers = enemyTowers;
        }

        // Comparamos el número de torres para saber sin alguna ha sido destruida
        if (allyTowers < lastAllyTowers)
        {
            if (animatorTriggerHas.OnAllyTowerDestroyed)
            {
                animator.SetTrigger(AnimatorTrigger.OnAllyTowerDestroyed);
            }

            lastAllyTowers = allyTowers;
        }
    }

    private void OnSimulationEvent(object sender, SimulationEvent args)
    {
        switch (args.type)
        {
            // Other event types fall through without action.
            case "InvokerFractionDamaged":
                // The damaged target's team decides the side; any team other than the player's is
                // treated as the enemy.
                var isAlly = args.target.team == GameManager.Instance.GetPlayerTeam();

                if (isAlly)
                {
                    if (reportAllyInvokerDamaged)
                    {
                        reportAllyInvokerDamaged = false;

                        if (animatorTriggerHas.OnAllyInvokerDamaged)
                        {
                            animator.SetTrigger(AnimatorTrigger.OnAllyInvokerDamaged);
                        }
                    }
                }
                else
                {
                    if (reportEnemyInvokerDamaged)
                    {
                        reportEnemyInvokerDamaged = false;

                        if (animatorTriggerHas.OnEnemyInvokerDamaged)
                        {
                            animator.SetTrigger(AnimatorTrigger.OnEnemyInvokerDamaged);
                        }
                    }
                }

                break;
        }
    }
}
