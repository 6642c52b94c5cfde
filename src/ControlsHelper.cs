/*
 * Static mouse-over helpers for input code: a screen-space test of which side of the cursor a unit
 * lies on, and a raycast that finds the unit under the cursor and checks whether the local player
 * owns it.
 */
using UnityEngine;


using Common;

internal class ControlsHelper
{
    private static GameManager gameManager;

    public static bool IsBehindUnit(Camera camera, Vector3 mousePosition, UnityEngine.GameObject unit)
    {
        if (Hud_HeroDeploy.UnitSelected == UnitType.None)
        {
            return false;
        }

        // Projects the unit to screen space; the result is true when the unit lies to the right of
        // the cursor.
        Vector3 pos = camera.WorldToScreenPoint(unit.transform.position);

        return pos.x > mousePosition.x;
    }

    private static GameManager GameManager()
    {
        if (gameManager != null)
        {
            return gameManager;
        }

        // Looked up once from the object tagged MainCamera and then kept in the static field.
        gameManager = UnityEngine.GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameManager>();
        return gameManager;
    }

    public static bool IsOverFriendlyUnit()
    {
        ModelConnection model = UnderMouseModel();
        if (model == null)
        {
            return false;
        }

        return model.model.owner == GameManager().GetPlayerConfig().profile.id;
    }

    public static ModelConnection UnderMouseModel()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10000))
        {
            UnityEngine.GameObject gameObject = hit.collider.gameObject;
            // Only colliders tagged Unit count; a Unit without a ModelConnection yields null,
            // which IsOverFriendlyUnit reads as not friendly.
            if (gameObject.tag == "Unit")
            {
                return gameObject.GetComponent<ModelConnection>();
            }
        }

        return null;
    }
}
