/*
 * Makes sure an animator's GameObject has an AnimationEvents component, points it at the
 * animator's transform and a held entity, and can copy folder and clip-weight settings from
 * another AnimationEvents instance.
 */
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static AnimationEvents AttachAnimationEvents(Animator animator, HeldEntity target, AnimationEvents source)
        {
            AnimationEvents animationEvents;
            // A null animator returns null and nothing is attached.
            if (animator == null)
            {
                animationEvents = null;
            }
            else
            {
                // Reuses an existing component, so repeated calls don't stack duplicates.
                animationEvents = animator.GetComponent<AnimationEvents>();
                if (animationEvents == null)
                {
                    animationEvents = animator.gameObject.AddComponent<AnimationEvents>();
                }
                animationEvents.rootObject = animator.transform;
                animationEvents.targetEntity = target;
                // With no source, the folder and weight fields keep their current values, which
                // are defaults on a freshly added component.
                if (source != null)
                {
                    animationEvents.localFolder = source.localFolder;
                    animationEvents.customLocalFolder = source.customLocalFolder;
                    animationEvents.effectFolder = source.effectFolder;
                    animationEvents.enforceClipWeights = source.enforceClipWeights;
                }
            }
            return animationEvents;
        }
    }

}
