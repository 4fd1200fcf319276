/*
 * Keeps each view swap's bullet-feed bones and ammo renderer in step with its projectile's
 * magazine count. RefreshBulletFeeds polls every entry in ViewSwaps and resyncs those whose count
 * differs from LastAmmo. RefreshAmmoDisplay forces that resync for one projectile. SyncBulletFeed
 * does the work, and LastAmmo is the shared state that records the count last applied.
 */
using System;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    private static void SetAmmoVisible(ViewSwapState state, bool visible)
    {
        // Falls back to the magazine renderer when no ammo renderer is set.
        var renderer = state.AmmoRenderer ?? state.MagazineRenderer;
        if (renderer == null)
        {
            return;
        }

        renderer.enabled = visible;
        // The ViewModelRenderer on the same object is toggled too, so both agree.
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
        // Any exception while reading an id ends the call without refreshing.
        try
        {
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

            // Resetting LastAmmo marks the state stale before the immediate sync; the loop stops
            // at the first matching state.
            state.LastAmmo = -1;
            SyncBulletFeed(state);
            return;
        }
    }

    /// <summary>
    /// Samples the feed clip for the ammo count (the last clip for any higher count) on the hidden
    /// copy of the rig, and gives its feed bones' poses to the swap's bones of the same names.
    /// </summary>
    private static void SyncBulletFeed(ViewSwapState state)
    {
        if (state.Projectile == null)
        {
            return;
        }

        var ammo = state.Projectile.primaryMagazine.contents;
        if (state.FeedSource != null && BulletFeedClips.Count > 0)
        {
            var source = state.FeedSource.transform;
            // The count is clamped to a clip index: with three clips, five rounds sample clip 2
            // and zero rounds sample clip 0.
            BulletFeedClips[Math.Clamp(ammo, 0, BulletFeedClips.Count - 1)].SampleAnimation(state.FeedSource, 0f);
            foreach (var bone in source.GetComponentsInChildren<Transform>(true))
            {
                // Bones that pass the feed-bone path test are matched by name anywhere under the
                // view.
                var target = IsBulletFeedBone(BonePath(bone, source)) ? FindDeep(state.View.transform, bone.name) : null;
                if (target == null)
                {
                    continue;
                }

                target.localPosition = bone.localPosition;
                target.localRotation = bone.localRotation;
                target.localScale = bone.localScale;
            }
        }

        SetAmmoVisible(state, ammo > 0);
        state.LastAmmo = ammo;
    }

    internal static void RefreshBulletFeeds()
    {
        foreach (var state in ViewSwaps.Values)
        {
            // States with an unchanged count are skipped, so nothing is resampled.
            if (state.Projectile != null && state.Projectile.primaryMagazine.contents != state.LastAmmo)
            {
                SyncBulletFeed(state);
            }
        }
    }
}
