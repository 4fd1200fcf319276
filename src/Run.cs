/*
 * Staged start-up and per-frame driver for the item, plague, gesture and plan systems. Update runs
 * at most every half second of real time and only once ItemManager reports ready. It initializes
 * Glass on one tick and Plan on the next, then injects items, refreshes state and ensures gestures
 * on every tick after that. LateUpdate runs per-frame ticks once Glass is initialized. Each
 * subsystem that throws is logged once and then skipped.
 */
using System;
using UnityEngine;

namespace JalleLin;

public sealed class Run : MonoBehaviour
{
    /// <summary>
    /// Real-time moment before which Update does nothing.
    /// </summary>
    private float next;
    private int stage;
    private bool failed;
    private bool glass;
    private bool ready;
    private bool plagueFailed;
    private bool gestureFailed;
    private bool frameFailed;
    private bool planFailed;

    public Run(IntPtr pointer) : base(pointer) { }

    private void Update()
    {
        if (failed || Time.realtimeSinceStartup < next) return;
        // Set before the readiness check, so polling while not ready also stays at half-second
        // steps.
        next = Time.realtimeSinceStartup + 0.5f;
        try
        {
            if (!ItemManager.Ready()) return;
            // Each stage returns, so per-tick work begins no earlier than the third ready tick,
            // about one second in.
            if (stage == 0)
            {
                Glass.Initialize(gameObject);
                glass = true;
                stage = 1;
                return;
            }
            if (stage == 1)
            {
                Plan.Warm();
                Plan.Install();
                stage = 2;
                return;
            }
            Glass.TryInjectItems();
            if (!plagueFailed)
            {
                // A Plague failure only disables Plague, and the Glass calls keep running.
                try { Plague.TryInjectItems(); }
                catch (Exception error) { plagueFailed = true; Plugin.Failure("Plague initialization", error); }
            }
            Glass.RefreshRuntimeState();
            if (!gestureFailed)
            {
                try
                {
                    ModernGestures.Ensure(LocalPlayer.Entity?.gestureList);
                }
                catch (Exception error) { gestureFailed = true; Plugin.Failure("Gesture initialization", error); }
            }
            if (!ready)
            {
                ready = true;
                Plugin.Note("Item definitions and plague prefab registries initialized");
            }
        }
        catch (Exception error)
        {
            // Stops all of Update for good, but LateUpdate still runs if glass is already set.
            failed = true;
            Plugin.Failure("Initialization", error);
        }
    }

    private void LateUpdate()
    {
        // glass is set only after Glass.Initialize returns, so no frame tick runs before it.
        if (!glass) return;
        if (!frameFailed)
        {
            try
            {
                GlassColor.Tick();
                Glass.RefreshBulletFeeds();
                Hands.Tick();
            }
            catch (Exception error)
            {
                frameFailed = true;
                Plugin.Failure("Glass frame", error);
            }
        }
        if (!planFailed)
        {
            try { Plan.Tick(); }
            catch (Exception error) { planFailed = true; Plugin.Failure("Plan frame", error); }
        }
    }
}
