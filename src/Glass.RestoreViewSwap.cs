/*
 * Undoes a recorded view-model swap by writing back saved positions, the animator controller, and
 * each renderer's mesh, bones, materials and enabled flag, then destroying the feed source and any
 * objects the swap created. CleanupForHolster finds the swap entries tied to a held entity,
 * restores each one, and removes it from ViewSwaps.
 */
using System.Linq;

namespace JalleLin;

internal static partial class Glass
{
    private static void RestoreViewSwap(ViewSwapState state)
    {
        if (state == null) return;
        state.Aim?.Restore();

        if (state.ScopeMount != null)
        {
            state.ScopeMount.localPosition = state.ScopePosition;
        }

        if (state.Animator != null)
        {
            state.Animator.runtimeAnimatorController = state.Controller;
            state.Animator.transform.localPosition = state.AnimatorLocalPosition;
        }

        if (state.Muzzle != null)
        {
            state.Muzzle.localPosition = state.MuzzleLocalPosition;
        }

        if (state.FeedSource != null)
        {
            UnityEngine.Object.Destroy(state.FeedSource);
        }

        foreach (var renderer in state.Renderers)
        {
            var sourceRenderer = renderer.Renderer;
            if (sourceRenderer == null) continue;

            var viewRenderer = sourceRenderer.GetComponent<ViewModelRenderer>();
            // Exceptions from RemoveDrawEvents are swallowed, so one failing renderer does not
            // stop the rest from being restored.
            try
            {
                viewRenderer?.RemoveDrawEvents();
            }
            catch
            {
            }

            // The view renderer stays disabled while the mesh, bones and materials are written
            // back, and is re-enabled below using the saved enabled flag.
            if (viewRenderer != null)
            {
                viewRenderer.enabled = false;
            }

            sourceRenderer.sharedMesh = renderer.Mesh;
            sourceRenderer.bones = renderer.Bones;
            sourceRenderer.rootBone = renderer.RootBone;
            sourceRenderer.sharedMaterials = renderer.Materials;
            sourceRenderer.enabled = renderer.Enabled;

            if (viewRenderer != null)
            {
                // Points the view renderer back at the source renderer and re-caches its
                // references so it uses the restored mesh and bones.
                viewRenderer.field_Private_Renderer_0 = sourceRenderer;
                viewRenderer.CacheReferences();
                viewRenderer.enabled = renderer.Enabled;
            }
        }

        foreach (var created in state.CreatedObjects)
        {
            if (created != null)
            {
                UnityEngine.Object.Destroy(created);
            }
        }

        // Clearing the list means a second restore of the same state has nothing left to destroy.
        state.CreatedObjects.Clear();
    }

    internal static void CleanupForHolster(HeldEntity held)
    {
        // ToList snapshots the matches first because ViewSwaps is modified inside the loop, which
        // would otherwise invalidate the enumeration.
        foreach (var (id, state) in ViewSwaps.Where(swap => swap.Value.Held == held).ToList())
        {
            RestoreViewSwap(state);
            ViewSwaps.Remove(id);
        }
    }
}
