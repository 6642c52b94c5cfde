using UnityEngine;

/// <summary>
/// Gives the projector on its object a material of its own (Material: a copy of the projector's
/// material, made again when the projector gets another one), and scrolls its texture textureName
/// at scrollSpeed per second.
/// </summary>
public class AnimateProjectorMaterial : MonoBehaviour
{
	public string textureName = "_MainTex";
	public Vector2 scrollSpeed;

	private Projector projector;
	private Material instance;

	public Material Material
	{
		get
		{
			if (!projector)
			{
				projector = GetComponent<Projector>();
			}
			if (projector && projector.material && projector.material != instance)
			{
				instance = (Material)Instantiate(projector.material);
				projector.material = instance;
			}
			return instance;
		}
	}

	private void Update()
	{
		if (scrollSpeed != Vector2.zero && Material)
		{
			Material.SetTextureOffset(textureName, Material.GetTextureOffset(textureName) + scrollSpeed * Time.deltaTime);
		}
	}
}
