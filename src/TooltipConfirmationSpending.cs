/*
 * Enables this object's box collider only while the label parses to an integer above a configured
 * threshold; a click disables it, shows and tweens the content, then restores the hidden state
 * three seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class TooltipConfirmationSpending : MonoBehaviour {

	public GameObject content;
	public UILabel   value;
	
	//Members
	private BoxCollider tooltip_collider;

	//Private Members
	private int threshold;
	private bool clicked;
	private Coroutine resetRoutine;

	private void OnEnable() {
		tooltip_collider = gameObject.GetComponent<BoxCollider>();
		// Reread on each enable, so a changed global applies next time.
		threshold = Lanes.Content.Parser.Globals.GetInt("SPENDING_CONFIRMATION_THRESHOLD", 0);
		Init();
	}

	private void Init() {
		content.SetActive(false);
		tooltip_collider.enabled = true;
		clicked = false;
	}

	private void OnDisable() {
		if(resetRoutine != null) {
			StopCoroutine(resetRoutine);
			resetRoutine = null;
		}
	}

	private void Update() {

		bool valueExists = false;
		int newValue = 0;

		if(!String.IsNullOrEmpty(value.text)) {
			valueExists = int.TryParse(value.text, out newValue);
		}

		// After a click, Update leaves the collider off until ResetTooltip calls Init; unparsable
		// text keeps its current state.
		if(!clicked) {
			if(valueExists == true) {
				tooltip_collider.enabled = newValue > threshold;
			}
		}
	}

	private void OnClick() {
		tooltip_collider.enabled = false;
		content.SetActive(true);
		clicked = true;
		PlayTweens.ResetAndPlay(content, 5);
		resetRoutine = StartCoroutine(ResetTooltip());
	}
		
	IEnumerator ResetTooltip() {
		yield return new WaitForSeconds(3.0f);
		Init();
	}

}
