/*
 * Adds glass item variants to the game's item list and swaps a held weapon's first-person view
 * model to a glass rig. TryInjectItems clones a parent item definition for each variant, then sets
 * its icon and blueprint flags. ApplyViewModel finds the held entity's variant by item id or
 * marker skin. On first use for a view it builds a ViewSwapState, stored in ViewSwaps under the
 * view's instance id. Later deploys and RefreshViewModel reuse that state through RefreshViewSwap.
 * Rig renderers are matched to the native renderers by index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    /// <summary>
    /// Looks up the sprite by the variant's shortname. With no bundle, no sprite found, or a
    /// throwing load, the definition keeps whatever icon the clone already had.
    /// </summary>
    private static void ApplyIcon(ItemDefinition def, GlassVariant meta)
    {
        if (_bundle == null)
        {
            return;
        }

        try
        {
            var icon = _bundle.LoadAsset<Sprite>(
                $"assets/glassak/icons/{meta.Shortname}.png"
            );

            if (icon != null)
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
        // _injectBusy blocks re-entry while the loop runs, and _injected is set only after every
        // variant has been added.
        if (_injected || _injectBusy) return;
        var parent = ItemManager.FindItemDefinition(ParentShortname);
        if (parent == null) return;
        _injectBusy = true;
        try
        {
            foreach (var variant in Variants)
            {
                // Only the shortname, item id, display name and skin are taken from the variant;
                // every other setting is whatever the clone carries over from the parent.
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
        // A clone without a blueprint component is left unchanged.
        var bp = def.GetComponent<ItemBlueprint>();

        if (bp == null)
        {
            return;
        }

        // Set for any parent whose item id is positive.
        bp.NeedsSteamItem = parent.itemid > 0;
        // Each flag is copied from the same flag on the parent's blueprint, and is false when
        // the parent has no blueprint.
        bp.defaultBlueprint =
            (parent.Blueprint != null && parent.Blueprint.defaultBlueprint);
        bp.isResearchable =
            (parent.Blueprint != null && parent.Blueprint.isResearchable);
        // Weapon-category parents make the variant user-craftable even when the parent's blueprint
        // says otherwise, or when the parent has no blueprint at all.
        bp.userCraftable = (parent.Blueprint != null && parent.Blueprint.userCraftable) || (parent.category == ItemCategory.Weapon);
    }

    internal static void ApplyViewModel(ViewModel vm, BaseEntity parent)
    {
        // The instance is null when either vm or its view-model field is null, and the method then
        // stops.
        BaseViewModel vmInstance = vm == null ? null! : vm.field_Public_BaseViewModel_0;

        if (vmInstance == null)
        {
            return;
        }

        // The held entity comes from the parent when it casts to HeldEntity. Otherwise the view
        // model's own held-entity field is used.
        HeldEntity held = parent == null
            ? null!
            : parent.TryCast<HeldEntity>()!;

        held ??= vm!.field_Public_HeldEntity_0;

        TraceItem("ViewModel.Deploy", held);

        if (!TryGetVariant(held, out var meta))
        {
            return;
        }

        if (!EnsureRuntimeAssets())
        {
            return;
        }

        // Re-reads the same field that vmInstance holds, which was already checked for null.
        ApplyViewModelInstance(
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
        if (vm == null)
        {
            return;
        }

        // Only views that ApplyViewModelInstance has swapped have state, so all other views are
        // left alone.
        if (!ViewSwaps.TryGetValue(vm.GetInstanceID(), out var state))
        {
            return;
        }

        RefreshViewSwap(state);
    }

    private static bool TryGetVariant(HeldEntity held, out GlassVariant variant)
    {
        variant = null;
        var item = held == null ? null : held.GetItem();
        if (item == null) return false;
        // The definition id is checked first, then the item's skin as a marker skin. Because &&
        // binds tighter than ||, the skin lookup runs when info is null or its id is unknown.
        return item.info != null && ByItemId.TryGetValue(item.info.itemid, out variant) || ByMarkerSkin.TryGetValue(item.skin, out variant);
    }

    internal static void NormalizeSkin(HeldEntity held)
    {
        // Only a skin equal to the variant's marker skin is replaced by the variant's real skin;
        // any other skin stays as it is.
        if (TryGetVariant(held, out var variant) && held.skinID == variant.MarkerSkin) held.skinID = variant.SkinId;
    }

    /// <summary>
    /// Swaps the view model to the glass rig: the native skinned renderers take the rig's renderers in
    /// order, the rig's further renderers are added, and the state keeps what RestoreViewSwap puts back.
    /// </summary>
    private static bool ApplyViewModelInstance(BaseViewModel view, HeldEntity held, GlassVariant variant)
    {
        // A view that is already swapped is only refreshed, so the saved originals keep the game's
        // own meshes and materials.
        if (ViewSwaps.TryGetValue(view.GetInstanceID(), out var swapped))
        {
            RefreshViewSwap(swapped);
            return true;
        }
        var natives = view.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // With no skinned renderers, nothing is stored and the method returns false.
        if (natives.Length == 0) return false;
        var root = view.transform;
        var state = new ViewSwapState { Held = held, View = view, Projectile = held.TryCast<BaseProjectile>(), Variant = variant };
        foreach (var native in natives)
        {
            state.Renderers.Add(new SavedRenderer { Renderer = native, Mesh = native.sharedMesh, Bones = native.bones, RootBone = native.rootBone, Materials = native.sharedMaterials, Enabled = native.enabled });
        }
        ViewMaterials.TryGetValue(variant.Shortname, out var glass);
        var opaque = FindViewOpaqueTemplate(natives.ToList());
        // Runs before the state is stored in ViewSwaps. It reskins the natives whose index has a
        // matching rig renderer.
        RefreshViewSwap(state);

        var rigs = _viewPrefab.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        var boneMap = new Dictionary<int, Transform>();
        // Rig renderers beyond the native count have no native to take them, so new renderers are
        // created from natives[0]. For example, 3 natives and 5 rig renderers means renderers are
        // created for indexes 3 and 4.
        for (var i = natives.Length; i < rigs.Length; i++)
        {
            var material = PrepareViewMaterials(rigs[i].sharedMaterials, glass, opaque).FirstOrDefault();
            var extra = CreateViewSubmeshRenderer(natives[0], rigs[i].sharedMesh, material, state, i);
            extra.bones = rigs[i].bones.Select(bone => MapBone(bone, root, root, state, boneMap)).ToArray();
            extra.rootBone = MapBone(rigs[i].rootBone, root, root, state, boneMap);
            // A baked ammo mesh draws in place of the skinned one.
            var baked = AmmoMeshes.ContainsKey(rigs[i].sharedMesh.GetInstanceID());
            extra.enabled = !baked;
            if (baked) CreateAmmoRenderer(extra, material, state);
            else if (IsBulletFeedBone(BonePath(rigs[i].rootBone, _viewPrefab.transform))) state.MagazineRenderer = extra;
        }

        state.Animator = view.GetComponentInChildren<Animator>(true);
        if (state.Animator != null)
        {
            state.Controller = state.Animator.runtimeAnimatorController;
            state.AnimatorLocalPosition = state.Animator.transform.localPosition;
            // The original controller and animator position are kept in the state before the rig's
            // controller replaces them.
            state.Animator.runtimeAnimatorController = _viewController;
        }
        AttachAnimationEvents(state.Animator, held, _viewPrefab.GetComponentInChildren<AnimationEvents>(true));
        state.Muzzle = FindDeep(root, "muzzle");
        if (state.Muzzle != null) state.MuzzleLocalPosition = state.Muzzle.localPosition;
        ApplyMuzzleOffset(state);
        // The aim is held before the scope mount that carries it is raised.
        state.Aim = new Aim(root, FindDeep(root, "aim_point"), FindDeep(root, "aim_target"));
        state.ScopeMount = FindDeep(root, "scope_mount");
        if (state.ScopeMount != null)
        {
            state.ScopePosition = state.ScopeMount.localPosition;
            // Raises the mount by ScopeLift along its parent's up axis, starting from the saved
            // position.
            state.ScopeMount.localPosition = state.ScopePosition + Vector3.up * ScopeLift;
        }
        // A hidden, inactive copy of the rig prefab that serves as the state's feed source.
        state.FeedSource = UnityEngine.Object.Instantiate(_viewPrefab);
        state.FeedSource.hideFlags = HideFlags.HideAndDontSave;
        state.FeedSource.SetActive(false);
        // Stored under the same key that RefreshViewModel and later deploys look up. This happens
        // before the bullet feed is synced.
        ViewSwaps[view.GetInstanceID()] = state;
        SyncBulletFeed(state);
        return true;
    }

    /// <summary>
    /// Gives every native renderer that does not draw its rig renderer's mesh (a new swap, or one the
    /// game's re-skin reset) the rig's mesh, mapped bones and materials; natives beyond the rig are
    /// hidden. Every renderer of the swap is registered for drawing again.
    /// </summary>
    private static void RefreshViewSwap(ViewSwapState state)
    {
        var rigs = _viewPrefab.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        var natives = state.Renderers.Select(saved => saved.Renderer).ToList();
        // Picks the natives that have no rig renderer at their index or that draw a different
        // mesh. If the game resets only native 1's mesh, only native 1 is rebuilt.
        var reset = natives.Where((native, i) => native != null && (i >= rigs.Length || native.sharedMesh != rigs[i].sharedMesh)).ToList();
        ViewMaterials.TryGetValue(state.Variant.Shortname, out var glass);
        // The opaque template is taken from the reset natives, which still hold the game's
        // materials.
        var opaque = FindViewOpaqueTemplate(reset);
        var root = state.View.transform;
        var boneMap = new Dictionary<int, Transform>();
        // The bone map is shared by every native in this pass, so each source bone is mapped once.
        for (var i = 0; i < natives.Count; i++)
        {
            var native = natives[i];
            if (native == null) continue;
            // Natives past the rig's renderer count stay hidden.
            if (i >= rigs.Length)
            {
                native.enabled = false;
                continue;
            }
            if (reset.Contains(native))
            {
                native.sharedMesh = rigs[i].sharedMesh;
                native.bones = rigs[i].bones.Select(bone => MapBone(bone, root, root, state, boneMap)).ToArray();
                native.rootBone = MapBone(rigs[i].rootBone, root, root, state, boneMap);
                native.sharedMaterials = PrepareViewMaterials(rigs[i].sharedMaterials, glass, opaque);
                native.enabled = true;
            }
            RegisterViewRenderer(native);
        }
        foreach (var created in state.CreatedObjects)
        {
            var renderer = created == null ? null : created.GetComponent<Renderer>();
            if (renderer != null) RegisterViewRenderer(renderer);
        }
        // Registering enables the ammo's view renderer; the next frame's feed sync hides it again if empty.
        state.LastAmmo = -1;
    }

    /// <summary>
    /// Joins names from the bone up to, but not including, root. For example, bone "feed" under
    /// "gun" under root gives "gun/feed". A null bone gives null, and if root is not an ancestor
    /// the path runs to the top of the hierarchy.
    /// </summary>
    private static string BonePath(Transform bone, Transform root)
    {
        var path = bone == null ? null : bone.name;
        for (var up = bone == null ? null : bone.parent; up != null && up != root; up = up.parent) path = up.name + "/" + path;
        return path;
    }
}
