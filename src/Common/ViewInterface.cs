/*
 * Declares the callbacks a simulation object's view receives, one per event kind. Each takes
 * ViewEventArgs except OnRemoved, which takes no arguments. Event type strings carry these method
 * names; for example, ProjectileComponent dispatches "OnViewProjectile" for a visible shot, with
 * speed and depth in its parameters. An event string and its method here therefore go together.
 */
namespace Common {
    /// <summary>
    /// The view of a simulation object; GameObject.DispatchEvent calls the method named by the
    /// event's type.
    /// </summary>
    public interface ViewInterface {
        void OnViewStart(ViewEventArgs args);
        void OnViewDestroyed(ViewEventArgs args);
        void OnViewBonusActivate(ViewEventArgs args);
        void OnViewDeploy(ViewEventArgs args);
        void OnViewCharge(ViewEventArgs args);
        void OnViewIdle(ViewEventArgs args);
        void OnViewAttack(ViewEventArgs args);
        void OnViewWalk(ViewEventArgs args);
        void OnViewStunnedBegin(ViewEventArgs args);
        void OnViewStunnedEnd(ViewEventArgs args);
        void OnViewTeleport(ViewEventArgs args);
        void OnViewShovedBegin(ViewEventArgs args);
        void OnViewShovedEnd(ViewEventArgs args);
        void OnViewProjectile(ViewEventArgs args);
        void OnViewAttackIdle(ViewEventArgs args);
        void OnViewRideEnd(ViewEventArgs args);
        void OnViewEvadeBegin(ViewEventArgs args);
        void OnViewEvadeEnd(ViewEventArgs args);
        void OnViewStatModifierEnd(ViewEventArgs args);
        void OnViewSpawnedFrom(ViewEventArgs args);
        void OnRemoved();
    }
}
