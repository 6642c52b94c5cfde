// Stand-in for NGUI's widgets and panels (NGUI is not here): they hold what is set on them (text, sprite, colour, alpha, size, value).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public Transform anchorTarget;

	public abstract float alpha { get; set; }

	/// <summary>Anchors the rectangle to the object.</summary>
	public void SetAnchor(GameObject go) { anchorTarget = go ? go.transform : null; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100, height = 100;
	public int depth;

	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1f;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	[SerializeField] float panelAlpha = 1f;

	public override float alpha { get { return panelAlpha; } set { panelAlpha = value; } }
}

public class UIProgressBar : MonoBehaviour
{
	public float value = 1f;
	public UIWidget foregroundWidget;
}

public class UISlider : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
	/// <summary>The scroll bars; a bar's value is how far the view is dragged on its axis, 0 to 1.</summary>
	public UIProgressBar horizontalScrollBar, verticalScrollBar;

	/// <summary>Moves the content back to its start.</summary>
	public void ResetPosition() { transform.localPosition = Vector3.zero; }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Centres its object's children on one of them.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public GameObject centeredObject;

	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
		transform.localPosition = -target.localPosition;
	}
}
