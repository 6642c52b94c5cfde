/*
 * Toggles a surrender confirmation popup. A click spawns the popup prefab under the popups panel,
 * fades it in, fills its localized header and body, and wires its accept and cancel buttons. A
 * click while the popup is showing acts as cancel. Accept calls the game's surrender and cancel
 * only closes; both destroy every child of the popups panel, not just this popup.
 */
using UnityEngine;

public class SurrenderButton : MonoBehaviour
{
    public GameObject	panelSurrenderPrefab;
    public GameObject	panelPopUps;
    public string		text_header;
    public string		text_body;

    private GameObject	panelSurrender;

    private void OnClick()
    {
        // The field stays set after the popup is destroyed, but Unity's null check then fails, so
        // the next click opens a fresh popup.
        if (panelSurrender != null && panelSurrender.activeSelf)
        {
            OnCancelClicked(null);
        }
        else
        {
            NGUITools.SetActive(panelPopUps, true);

            panelSurrender = NGUITools.AddChild(panelPopUps, panelSurrenderPrefab);

            panelSurrender.name = "popup - surrender";

            Popup popup = panelSurrender.GetComponent<Popup>();

            if (popup)
            {
                if (popup.panel)
                {
                    // The popup starts invisible, is anchored to the UI root, and fades to full
                    // opacity over a quarter second.
                    popup.panel.alpha = 0f;

                    popup.panel.SetAnchor(NGUITools.GetRoot(this.gameObject));

                    TweenAlpha.Begin(popup.panel.gameObject, 0.25f, 1.0f);
                }

                if (popup.header)
                {
                    popup.header.text = InGame.Utils.LocUtils.Localize(text_header);
                }

                if (popup.body)
                {
                    popup.body.text = InGame.Utils.LocUtils.Localize(text_body);
                }

                if (popup.accept)
                {
                    UIEventListener.Get(popup.accept.gameObject).onClick += OnAcceptClicked;
                }

                if (popup.cancel)
                {
                    UIEventListener.Get(popup.cancel.gameObject).onClick += OnCancelClicked;
                }
            }
        }
    }

    private void OnAcceptClicked(GameObject sender)
    {
        GameManager.Instance.Surrender();

        if(panelPopUps)
            NGUITools.DestroyChildren(panelPopUps.transform);
    }

    private void OnCancelClicked(GameObject sender)
    {
		if(panelPopUps)
        	NGUITools.DestroyChildren(panelPopUps.transform);
    }
}
