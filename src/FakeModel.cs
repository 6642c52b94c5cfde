/*
 * A Unity component carrying a Common.GameObject built with a null argument.
 */
using UnityEngine;

public class FakeModel : MonoBehaviour
{
	public Common.GameObject model = new Common.GameObject(null);
}
