using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays a named trigger on an animator when CINEMATIC_SEQUENCE_START arrives and always answers
/// with CINEMATIC_SEQUENCE_END, even without an animator.
/// </summary>
public class CinematicSequence : MonoBehaviour
{
    public Animator animator;

    public const string BOSS_CODE = "<boss>";

    private void Awake()
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        if (animator)
        {
            // The animator stays off until a sequence is asked for.
            animator.enabled = false;
        }
    }

    private void OnEnable()
    {
        Messenger<string>.AddListener(MessengerEventsEnum.CINEMATIC_SEQUENCE_START, BeginSequence);
    }

    private void OnDisable()
    {
        Messenger<string>.RemoveListener(MessengerEventsEnum.CINEMATIC_SEQUENCE_START, BeginSequence);
    }

    private void BeginSequence(string id)
    {
        StartCoroutine(StartSequence(id));
    }

    private bool IsAnimatorPlaying()
    {
        var state = animator.GetCurrentAnimatorStateInfo(0);
        // Normalized time reaches 1 when the state's clip has played once.
        return state.normalizedTime < 1f;
    }

    private IEnumerator StartSequence(string id)
    {
        if (animator)
        {
            animator.enabled = true;
            while (IsAnimatorPlaying())
            {
                yield return null;
            }

            // if is a boss id, convert it to cinematic reference
            if (id.StartsWith(BOSS_CODE))
            {
                // An id of "<boss>" plus a key becomes the boss's cinematic name; an unknown key
                // is left as the bare key.
                id = id.Substring(BOSS_CODE.Length);
                if (Lanes.Content.BossFights.ContainsKey(id))
                {
                    id = Lanes.Content.BossFights[id].cinematic;
                }
            }

            // only triggers the animation if it exists
            if (animator.parameters.Any(p => p.name == id && p.type == AnimatorControllerParameterType.Trigger))
            {
                animator.SetTrigger(id);
                // The trigger takes effect at the animator's next update; the sequence lasts
                // until its clip has played.
                yield return null;
                while (IsAnimatorPlaying())
                {
                    yield return null;
                }
            }

            // The animator is switched off once the sequence has played.
            animator.enabled = false;

            Messenger.Broadcast(MessengerEventsEnum.CINEMATIC_SEQUENCE_END);
        }
        else
        {
            Messenger.Broadcast(MessengerEventsEnum.CINEMATIC_SEQUENCE_END);
        }
    }

    private void Taunt()
    {
        Messenger.Broadcast(MessengerEventsEnum.CINEMATIC_SEQUENCE_TAUNT);
    }
}
