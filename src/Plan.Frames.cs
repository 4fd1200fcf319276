/*
 * Hides a view model after unhooking and disabling its renderers, lets a leased view model pass
 * FrameAllowed at most once per frame, and queues leases with a null holder for Forget, using the
 * shared leases map and expired list.
 */
using UnityEngine;

namespace JalleLin;

internal static partial class Plan
{
    private static void Retire(BaseViewModel view)
    {
        if (view == null) return;

        // Passing true also reaches renderers under inactive children.
        foreach (var r in view.GetComponentsInChildren<ViewModelRenderer>(true))
        {
            r.RemoveDrawEvents();
            r.enabled = false;
        }

        view.gameObject.SetActive(false);
    }

    internal static bool FrameAllowed(ViewModel vm)
    {
        foreach (var l in leases.Values)
        {
            if (l.View != vm) continue;

            var baseView = vm.field_Public_BaseViewModel_0;
            if (baseView == null || !baseView.gameObject.activeInHierarchy) return false;

            // A repeat call in the same frame is refused. Unleased view models fall through to
            // true.
            if (l.Frame == Time.frameCount) return false;

            l.Frame = Time.frameCount;
            break;
        }

        return true;
    }

    internal static void Tick()
    {
        foreach (var (id, lease) in leases)
        {
            if (lease.Held == null) expired.Add(id);
        }

        // Ids are gathered first, so Forget runs only after the enumeration of leases has
        // finished.
        foreach (var id in expired) Forget(leases[id].Held);
        expired.Clear();
    }
}
