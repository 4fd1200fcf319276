/*
 * Harmony hooks on the game's view model, held item, planner, player, wearable, dropped item, rack
 * and entity methods forward their work to Glass, Plan, Hands and Plague. Prefixes run before the
 * patched method and postfixes after it, so several events are split into a prepare step and an
 * apply step. Almost every hook wraps its work in Run, which swallows exceptions and reports each
 * stage name at most once through the shared errors set. The frame hook is the exception: it
 * returns Plan.FrameAllowed's result directly to decide whether the original frame update runs.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleLin;

[HarmonyPatch]
internal static partial class Weapons
{
    /// <summary>
    /// Stage names whose failure has already been reported; Run only ever adds to it, so each stage
    /// is reported at most once for the lifetime of the process.
    /// </summary>
    private static readonly HashSet<string> errors = new HashSet<string>();

            /// <summary>
            /// As a prefix this runs before Deploy itself, so Plan.BeforeDeploy sees the view model
            /// before the original deployment work.
            /// </summary>
            [HarmonyPatch(typeof(ViewModel), nameof(ViewModel.Deploy), new Type[] { typeof(BaseEntity) })]
            [HarmonyPrefix]
            private static void BeforeView(ViewModel __instance, BaseEntity __0) => Run("Plan retire before deploy", () => Plan.BeforeDeploy(__instance, __0));

            [HarmonyPatch(typeof(ViewModel), nameof(ViewModel.Deploy), new Type[] { typeof(BaseEntity) })]
            [HarmonyPostfix]
            private static void Deploy(ViewModel __instance, BaseEntity __0)
            {
                // Each call has its own Run, so a failure in the Glass step still lets the Plan
                // step run.
                Run("Glass view", () => Glass.ApplyViewModel(__instance, __0));
                Run("Plan view", () => Plan.Apply(__instance, __0));
            }

            [HarmonyPatch(typeof(ViewModel), "Clear")]
            [HarmonyPrefix]
            private static void Clear(ViewModel __instance)
            {
                // Running as a prefix, this reads the view model's held entity before the original
                // Clear executes.
                Run("Plan clear", () => Plan.Clear(__instance));
                Run("Glass restore", () => Glass.CleanupForHolster(__instance.field_Public_HeldEntity_0));
            }

            [HarmonyPatch(typeof(HeldEntity), "OnDeploy")]
            [HarmonyPrefix]
            private static void BeforeHeld(HeldEntity __instance)
            {
                Run("Glass skin", () => Glass.NormalizeSkin(__instance));
                Run("Glass pose", () => Hands.Prepare(__instance));
            }

            [HarmonyPatch(typeof(Planner), "OnDeploy")]
            [HarmonyPrefix]
            private static void BeforePlan(Planner __instance) => Run("Plan prepare", () => Plan.Prepare(__instance));

            [HarmonyPatch(typeof(Planner), "OnDeploy")]
            [HarmonyPostfix]
            private static void PlanShown(Planner __instance) => Run("Plan show", () => Plan.Show(__instance));

            /// <summary>
            /// Under Harmony, a false result skips the original OnFrame. This call is not wrapped
            /// in Run, so an exception from it is not caught here.
            /// </summary>
            [HarmonyPatch(typeof(ViewModel), "OnFrame")]
            [HarmonyPrefix]
            private static bool ViewFrame(ViewModel __instance) => Plan.FrameAllowed(__instance);

            [HarmonyPatch(typeof(HeldEntity), "OnDeployed")]
            [HarmonyPostfix]
            private static void Held(HeldEntity __instance)
            {
                // Both calls share one Run, so if Glass.Held throws, Hands.Queue is skipped for
                // that event.
                Run("Glass world", () =>
                {
                    Glass.Held(__instance);
                    Hands.Queue(__instance);
                });
            }

            [HarmonyPatch(typeof(HeldEntity), "OnHolster")]
            [HarmonyPrefix]
            private static void Holster(HeldEntity __instance)
            {
                Run("Glass holster", () => Glass.CleanupForHolster(__instance));
                // TryCast yields null for non-planners, so only planners get their view model
                // cleared on holster.
                if (__instance.TryCast<Planner>() != null)
                    Run("Plan holster", () =>
                    {
                        ViewModel viewModel = __instance.field_Private_ViewModel_0;

                        // When no view model is attached, nothing is cleared.
                        viewModel?.Clear();
                    });
            }

            [HarmonyPatch(typeof(HeldEntity), "OnHolstered")]
            [HarmonyPrefix]
            private static void BeforeBack(HeldEntity __instance) => Run("Glass back pose", () => Hands.Prepare(__instance));

            /// <summary>
            /// Reuses the Held postfix, so after OnHolstered a failure is reported under the same
            /// "Glass world" stage as after OnDeployed and OnHolster.
            /// </summary>
            [HarmonyPatch(typeof(HeldEntity), "OnHolstered")]
            [HarmonyPostfix]
            private static void Holstered(HeldEntity __instance) => Held(__instance);

            /// <summary>
            /// Pairs with the Holster prefix: cleanup runs before the original OnHolster, and the
            /// world-model work runs after it.
            /// </summary>
            [HarmonyPatch(typeof(HeldEntity), "OnHolster")]
            [HarmonyPostfix]
            private static void BackModel(HeldEntity __instance) => Held(__instance);

            [HarmonyPatch(typeof(BaseEntity), "ClientOnEnable")]
            [HarmonyPostfix]
            private static void Created(BaseEntity __instance)
            {
                // ClientOnEnable fires for every entity, so anything that is not a held item is
                // ignored.
                HeldEntity held = __instance.TryCast<HeldEntity>();

                if (held is not null)
                    Run("Glass pending", () => Hands.Queue(held));
            }

            [HarmonyPatch(typeof(Planner), "OnHolstered")]
            [HarmonyPrefix]
            private static void PlanHolstered(Planner __instance) => Run("Plan close", () =>
            {
                // The cast to HeldEntity is needed to reach the view model field from a Planner.
                ViewModel viewModel = ((HeldEntity)__instance).field_Private_ViewModel_0;

                viewModel?.Clear();
            });

            [HarmonyPatch(typeof(Planner), "ResetState")]
            [HarmonyPrefix]
            private static void ResetPlan(Planner __instance) => Run("Plan reset", () => Plan.Forget(__instance));

            [HarmonyPatch(typeof(BasePlayer), "RebuildWorldModel")]
            [HarmonyPostfix]
            private static void Rebuild(BasePlayer __instance) => Run("Glass rebuild", () =>
            {
                // Passing true includes inactive children, so held items that are not currently
                // active are processed as well.
                foreach (HeldEntity held in __instance.GetComponentsInChildren<HeldEntity>(true))
                {
                    Glass.Held(held);
                    Hands.Queue(held);
                }
            });

            [HarmonyPatch(typeof(BasePlayer), "RebuildWorldModel")]
            [HarmonyPrefix]
            private static void BeforeRebuild(BasePlayer __instance) => Run("Glass prepare back", () =>
            {
                // This is the prefix half of the rebuild: each held item is prepared here, and the
                // postfix applies and queues it after the rebuild.
                foreach (HeldEntity held in __instance.GetComponentsInChildren<HeldEntity>(true))
                    Hands.Prepare(held);
            });

            [HarmonyPatch(typeof(BaseViewModel), nameof(BaseViewModel.UpdateRenderersAndSkin), new Type[] { typeof(BasePlayer) })]
            [HarmonyPostfix]
            private static void Skin(BaseViewModel __instance, BasePlayer __0)
            {
                Run("Glass skin render", () => Glass.RefreshViewModel(__instance, __0));
                Run("Plan skin cache", () => Plan.Refresh(__instance));
            }

            [HarmonyPatch(typeof(BasePlayer), "CL_ClothingChanged")]
            [HarmonyPostfix]
            private static void Clothing(BasePlayer __instance) => Run("Plan clothing", () => Plan.ClothingChanged(__instance));

            [HarmonyPatch(typeof(Wearable), "CacheComponents")]
            [HarmonyPostfix]
            private static void WearableCache(Wearable __instance) => Run("Plague LOD cache", () => Plague.CompleteLods(__instance));

            [HarmonyPatch(typeof(DroppedItem), "PostInitShared")]
            [HarmonyPostfix]
            private static void Drop(DroppedItem __instance)
            {
                // Native.GetItem is called inside the lambda, so an exception it throws is caught
                // and reported under "Glass drop".
                Run("Glass drop", () => Glass.ApplyDropped(__instance, Native.GetItem(__instance)));
                Run("Plan drop", () => Plan.Drop(__instance));
            }

            [HarmonyPatch(typeof(WeaponRack), nameof(WeaponRack.SetupDisplayItem))]
            [HarmonyPostfix]
            private static void Rack(Transform __0, ItemDefinition __1, bool __2, ObjectPublicIt1PlGC1SiItInTrVeUnique __3, int __4, int __5) => Run("Glass rack", () => Glass.ApplyRackModel(__0, __1, __2, __3, __4, __5));

            [HarmonyPatch(typeof(BaseEntity), "DestroyShared")]
            [HarmonyPrefix]
            private static void Destroy(BaseEntity __instance)
            {
                HeldEntity held = __instance.TryCast<HeldEntity>();

                if (held is null)
                    return;
                // Planners are only forgotten by Plan and then return early, so Hands.Forget is
                // never called for a planner here.
                Planner planner = held.TryCast<Planner>();

                if (planner is not null)
                {
                    Run("Plan remove", () => Plan.Forget(planner));
                    return;
                }
                Run("Glass remove", () => Hands.Forget(held));
            }

            [HarmonyPatch(typeof(BaseEntity), "OnFlagsChanged")]
            [HarmonyPostfix]
            private static void Flags(BaseEntity __instance) => Run("Glass visibility", () => Hands.Changed(__instance));

            [HarmonyPatch(typeof(BaseEntity), "ResetState")]
            [HarmonyPrefix]
            private static void ResetHeld(BaseEntity __instance)
            {
                HeldEntity held = __instance.TryCast<HeldEntity>();

                if (held is null)
                    return;
                // The view is cleaned up before the model is forgotten, and each step has its own
                // Run so one failure does not block the other.
                Run("Glass reset view", () => Glass.CleanupForHolster(held));
                Run("Glass reset model", () => Hands.Forget(held));
            }

    /// <summary>
    /// Runs one hook's work so that no exception reaches the game; each stage's failure is reported
    /// once.
    /// </summary>
    private static void Run(string stage, Action action)
    {
        // The exception never reaches the game whether or not it is reported.
        try
        {
            action();
        }
        catch (Exception error)
        {
            // HashSet.Add returns false for a stage that is already present, so repeated failures
            // of the same stage are silently swallowed.
            if (errors.Add(stage)) Plugin.Failure(stage, error);
        }
    }
}
