/*
 * Replaces the native building planner's visuals with models from an asset bundle. Warm loads the
 * rig, world model and animator controller once and pins them. Install then gives the native held
 * planner a view model whose prefab is the registered rig. Drop overlays the world model on
 * dropped planners. Warm should run before Install so that a loaded rig is what gets registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalleLin;
internal static partial class Plan
{
    internal const string Author = "Quillon";

    internal const string Stamp = "QuillonStampMark";

    private static readonly Dictionary<int, Lease> leases = new(8, EqualityComparer<int>.Default);

    private static readonly List<int> expired = new(8);

    private static GameObject? rig;

    private static GameObject? world;

    private static RuntimeAnimatorController? controller;

    private static GameObjectRef? viewPrefab;

    private static bool installed;

    internal static void Install()
    {
        // The flag is set only at the end, so a throw or an early return leaves a later call free
        // to retry.
        if (installed)
        {
            return;
        }

        var definition = ItemManager.FindItemDefinition("building.planner");
        var source = definition?.GetComponent<ItemModEntity>()?.entityPrefab is { } reference ? Native.Get(reference) : null;
        if (source is null)
        {
            throw new InvalidOperationException("Native planner entity prefab missing");
        }

        var held = source.GetComponent<Planner>();
        if (held == null)
        {
            return;
        }

        // Prefers the view model already stored on the planner, then an existing component, and
        // only adds a new one last.
        var holder = held.field_Private_ViewModel_0 ?? held.GetComponent<ViewModel>() ?? held.gameObject.AddComponent<ViewModel>();
        holder.field_Public_HeldEntity_0 = held;
        holder.viewModelPrefab = Template();
        if (held.GetComponent<Poolable>() is { } poolable)
        {
            poolable.Initialize(poolable.prefabID);
        }

        held.HeldCameraMode = BasePlayer.CameraMode.FirstPerson;
        held.field_Private_ViewModel_0 = holder;
        installed = true;
        Plugin.Note("Planner view installed on native held prefab before spawning");
    }

    /// <summary>
    /// The warmed rig, registered once in the game's prefab lookup.
    /// </summary>
    private static GameObjectRef Template()
    {
        // The ??= caches the reference, so the rig is registered in the prefab lookup only once.
        return viewPrefab ??= Prefabs.Register("assets/weaponports/planner/planner_rig.prefab", rig);
    }

    internal static void Warm()
    {
        if (rig != null)
        {
            return;
        }

        var bundle = Assets.Load("SRbundle");
        rig = bundle.LoadAsset<GameObject>("assets/weaponports/planner/planner_rig.prefab") ?? throw new System.IO.InvalidDataException("Planner rig missing");
        world = bundle.LoadAsset<GameObject>("assets/weaponports/planner/planner_world.prefab") ?? throw new System.IO.InvalidDataException("Planner world missing");
        controller = bundle.LoadAsset<RuntimeAnimatorController>("assets/weaponports/planner/planner.controller") ?? throw new System.IO.InvalidDataException("Planner controller missing");
        Sounds.Load(bundle, "veil-planner-sound:");
        Glass.PinWeaponPrefab(rig);
        Glass.PinWeaponPrefab(world);
        Glass.PinAsset(controller);
    }

    /// <summary>
    /// A dropped planner shows the warmed world model, fitted into the native model's box, and the
    /// native renderers stop rendering.
    /// </summary>
    internal static void Drop(DroppedItem dropped)
    {
        // Does nothing when the world model is not loaded yet or the item is not a planner.
        if (world == null || Native.GetItem(dropped)?.info?.shortname != "building.planner")
        {
            return;
        }

        // Passing true includes renderers on inactive children, so the box covers the whole native
        // model.
        var native = dropped.GetComponentsInChildren<Renderer>(true);
        var target = DropShape.BoundsOf(native, dropped.transform);
        DropShape.Fit(GameObject.Instantiate(world, dropped.transform, false).transform, dropped.transform, target);
        // The native renderers are hidden only after their bounds are measured above.
        foreach (var renderer in native)
        {
            renderer.forceRenderingOff = true;
        }
    }
}
