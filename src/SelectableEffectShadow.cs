/*
 * Animates the Shadow effects under a Selectable's target graphic, so a shadow sinks while the
 * pointer is pressed inside the control and rises back when released or moved out. Base distances
 * are captured once in Awake and restored in OnEnable. Each pointer event starts one coroutine per
 * shadow: CoDown shrinks the distance toward zero and CoUp grows it back, both timed by the
 * Selectable's color fadeDuration. The hovered and pressed flags stop a running tween once the
 * pointer state no longer fits it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class SelectableEffectShadow : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    bool hovered = false;
    bool pressed = false;

    bool upTweening = false;
    bool downTweening = false;

    // for Event Handler
    EventTrigger trigger;
    EventTrigger.Entry downEntry;
    EventTrigger.Entry upEntry;
    EventTrigger.Entry enterEntry;
    EventTrigger.Entry exitEntry;

    Selectable selectableTarget;
    protected Selectable SelectableTarget
    {
        get
        {
            if (selectableTarget == null)
            {
                selectableTarget = GetComponent<Selectable> ();
            }
            return selectableTarget;
        }
    }
    Shadow[] shadows;
    protected Shadow[] Shadows
    {
        get
        {
            if (shadows == null)
            {
                // GetComponentsInChildren also returns a Shadow on the graphic's own object. The
                // array is cached, so shadows added later are not animated.
                shadows = SelectableTarget.targetGraphic.transform.GetComponentsInChildren<Shadow> ();
            }
            return shadows;
        }
    }

    List<Shadow> upTweens = new List<Shadow>();
    List<Shadow> downTweens = new List<Shadow>();

    Dictionary<Shadow, Vector2> baseDistances = new Dictionary<Shadow, Vector2>();

    void Awake()
    {
        for (int i = 0; i < Shadows.Length; i++)
        {
            baseDistances.Add (Shadows[i], Shadows[i].effectDistance);
        }
    }

    void OnEnable()
    {
        // Coroutines cut off by deactivation never remove their entries, so the lists are cleared
        // to let new tweens start.
        upTweens.Clear ();
        downTweens.Clear ();

        if (Shadows != null)
        {
            for (int i = 0; i < Shadows.Length; i++)
            {
                Shadows[i].effectDistance = baseDistances[Shadows[i]];
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovered = true;

        for (int i = 0; i < Shadows.Length; i++)
        {
            // Entering alone starts CoDown, which stops at once unless the pointer is also
            // pressed; this matters when a pressed pointer drags back over the control.
            StartCoroutine (CoDown (Shadows[i]));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;

        for (int i = 0; i < Shadows.Length; i++)
        {
            StartCoroutine (CoDown (Shadows[i]));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;

        for (int i = 0; i < Shadows.Length; i++)
        {
            StartCoroutine (CoUp (Shadows[i]));
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovered = false;

        for (int i = 0; i < Shadows.Length; i++)
        {
            StartCoroutine (CoUp (Shadows[i]));
        }
    }

    void ResetDistance()
    {
        for (int i = 0; i < Shadows.Length; i++)
        {
            Shadows[i].effectDistance = baseDistances[Shadows[i]];
        }
    }

    IEnumerator CoDown(Shadow shadow)
    {
        // Allows at most one down tween per shadow; a second request while one is running is
        // dropped.
        if (downTweens.Contains (shadow))
            yield break;

        downTweens.Add (shadow);

        float time = 0f;
        float totalDistance = Vector2.Distance(Vector2.zero, baseDistances[shadow]);
        float currentDistance = Vector2.Distance(Vector2.zero, shadow.effectDistance);
        // Scales the duration by the current length relative to the base length; at full length
        // with a fadeDuration of 0.2, this gives 0.2 seconds.
        float downDuration = (SelectableTarget.colors.fadeDuration) * (currentDistance/totalDistance);

        while (shadow.effectDistance.x > 0f || shadow.effectDistance.y > 0f)
        {
            if (pressed == false || hovered == false)
                break;

            time += Time.deltaTime;
            Vector2 nextDistance = Vector2.zero;
            // Mathf.Lerp clamps its fraction, so once time reaches downDuration both components
            // hit zero and the loop ends. With a base of (4, 4) and 0.2 s, the distance is (2, 2)
            // after 0.1 s.
            nextDistance.x = Mathf.Lerp (baseDistances[shadow].x, 0, time / downDuration);
            nextDistance.y = Mathf.Lerp (baseDistances[shadow].y, 0, time / downDuration);

            shadow.effectDistance = nextDistance;

            yield return null;
        }

        downTweens.Remove (shadow);
    }

    IEnumerator CoUp(Shadow shadow)
    {
        if (upTweens.Contains (shadow))
            yield break;

		upTweens.Add (shadow);

		float time = 0f;
		float totalDistance = Vector2.Distance(Vector2.zero, baseDistances[shadow]);
		float currentDistance = totalDistance - Vector2.Distance(Vector2.zero, shadow.effectDistance);
		float upDuration = (SelectableTarget.colors.fadeDuration) * (currentDistance/totalDistance);

		// Runs until both components reach their base values or the pointer is pressed inside the
		// control again.
		while (shadow.effectDistance.x < baseDistances[shadow].x || shadow.effectDistance.y < baseDistances[shadow].y)
		{
			if (pressed && hovered)
				break;

			time += Time.deltaTime;
			Vector2 nextDistance = Vector2.zero;
			// Grows from zero over the full fadeDuration whatever the current distance is; the
			// clamped fraction ends exactly at the base values.
			nextDistance.x = Mathf.Lerp (0f, baseDistances[shadow].x, time / SelectableTarget.colors.fadeDuration);
			nextDistance.y = Mathf.Lerp (0f, baseDistances[shadow].y, time / SelectableTarget.colors.fadeDuration);

			shadow.effectDistance = nextDistance;

			yield return null;
		}

		upTweens.Remove (shadow);
    }
}
