using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    /// <summary>
    /// Gives the item its inventory icon from the loaded bundle. Does nothing when no bundle is
    /// loaded, and leaves the current icon in place when the sprite is missing or loading throws.
    /// </summary>
    private static void ApplyIcon(ItemDefinition def, GlassVariant meta)
    {
        var missingBundle = _bundle == null;

        if (missingBundle)
        {
            return;
        }

        Sprite icon;

        try
        {
            icon = _bundle.LoadAsset<Sprite>(
                $"assets/glassak/icons/{meta.Shortname}.png"
            );

            var hasIcon = icon != null;

            if (hasIcon)
            {
                def.iconSprite = icon;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Adds one item per variant, cloned from the parent item, to the game's item list, once. While
    /// the parent item is missing it returns, so that the next tick tries again.
    /// </summary>
    internal static void TryInjectItems()
    {
        if (_injected || _injectBusy) return;
        var parent = ItemManager.FindItemDefinition(ParentShortname);
        if (parent == null) return;
        _injectBusy = true;
        try
        {
            foreach (var variant in Variants)
            {
                var def = Prefabs.Clone(parent.gameObject).GetComponent<ItemDefinition>();
                def.shortname = variant.Shortname;
                def.itemid = variant.ItemId;
                def.displayName = variant.DisplayName;
                def.skin = variant.SkinId;
                ApplyIcon(def, variant);
                EnsureCraftable(def, parent);
                ItemManager.itemList.Add(def);
            }
            _injected = true;
        }
        finally
        {
            _injectBusy = false;
        }
    }

    private static void EnsureCraftable(ItemDefinition def, ItemDefinition parent)
    {
        var bp = def.GetComponent<ItemBlueprint>();
        var missing = bp == null;

        if (missing)
        {
            return;
        }

        bp.NeedsSteamItem = parent.itemid > 0;
        // Each flag is copied from a different flag on the parent's blueprint, and is false when
        // the parent has no blueprint.
        bp.defaultBlueprint =
            (parent.Blueprint != null && parent.Blueprint.isResearchable);
        bp.isResearchable =
            (parent.Blueprint != null && parent.Blueprint.userCraftable);
        // Weapons stay user-craftable even when the parent's blueprint is missing or not
        // craftable.
        bp.userCraftable = (parent.Blueprint != null && parent.Blueprint.userCraftable) || (parent.category == ItemCategory.Weapon);
    }

    internal static void ApplyViewModel(ViewModel vm, BaseEntity parent)
    {
        BaseViewModel vmInstance = vm == null ? null! : vm.field_Public_BaseViewModel_0;

        var missingInstance = vmInstance == null;

        if (missingInstance)
        {
            return;
        }

        HeldEntity held = parent == null
            ? null!
            : parent.TryCast<HeldEntity>()!;

        // When parent is null or not a HeldEntity, falls back to the entity stored on the view
        // model.
        held ??= vm!.field_Public_HeldEntity_0;

        TraceItem("ViewModel.Deploy", held);

        if (!TryGetVariant(held, out var meta))
        {
            return;
        }

        var assetsMissing = !EnsureRuntimeAssets();

        if (assetsMissing)
        {
            return;
        }

        var appliesVm = ApplyViewModelInstance(
            vm!.field_Public_BaseViewModel_0,
            held,
            meta
        );
    }

    internal static void RefreshViewModel(
        BaseViewModel vm,
        BasePlayer player
    )
    {
        ViewSwapState state;

        var needsVm = vm == null;

        if (needsVm)
        {
            return;
        }

        // Swaps are keyed by Unity instance ID, so only view models that already have a recorded
        // swap get refreshed.
        var found = ViewSwaps.TryGetValue(vm.GetInstanceID(), out state!);

        if (!found)
        {
            return;
        }

        RefreshViewSwap(state);
    }
}
