using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static void SetAmmoVisible(ViewSwapState state, bool visible)
    {
        // The ammo renderer wins when both exist; with neither, visibility is left unchanged.
        var renderer = state.AmmoRenderer ?? state.MagazineRenderer;
        if (renderer == null)
        {
            return;
        }

        renderer.enabled = visible;
        var viewModelRenderer = renderer.GetComponent<ViewModelRenderer>();
        if (viewModelRenderer != null)
        {
            viewModelRenderer.enabled = visible;
        }
    }

    internal static void RefreshAmmoDisplay(BaseProjectile? projectile)
    {
        if (projectile == null)
        {
            return;
        }

        int projectileId;
        try
        {
            // The instance ID can throw for a destroyed native object; in that case there is
            // nothing to refresh.
            projectileId = projectile.GetInstanceID();
        }
        catch
        {
            return;
        }

        foreach (var state in ViewSwaps.Values)
        {
            var tracked = state?.Projectile;
            if (tracked == null)
            {
                continue;
            }

            int trackedId;
            try
            {
                trackedId = state!.Projectile.GetInstanceID();
            }
            catch
            {
                continue;
            }

            if (trackedId != projectileId)
            {
                continue;
            }

            // A negative stored count forces the next update to redraw the ammo, since no real
            // count matches it.
            state.LastAmmo = -1;
            SyncBulletFeed(state);
            // Only the first swap tracking this projectile is refreshed.
            return;
        }
    }
}
