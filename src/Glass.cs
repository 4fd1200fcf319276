/*
 * Holds a fixed table of glass rifle variants and a set of static lookup tables and caches shared
 * across the class. Initialize indexes each variant by shortname, item id and marker skin, reads
 * packed bytes from a bundled text asset, and passes them to CompleteInitialization.
 * InitializeProtected takes the bytes from the caller instead and does no indexing.
 * RefreshRuntimeState prunes the view swap and dropped item tables once their objects are gone.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JalleLin;

internal static partial class Glass
{
    internal const string MarkerName = "VeilGlassAkAttach";
    private const string ParentShortname = "rifle.ak";
    private const float MuzzleForwardOffset = 0.05f;
    private const float ScopeLift = 0.004f;
    internal const string Author = "Rowan Pike";
    internal const string Stamp = "RowanPikeMarkA";
    private const string ViewPrefabPath = "assets/glassak/model/v_ar_glass_rig.prefab";
    private const string WorldStaticPrefabPath = "assets/glassak/model/w_ar_glass_simple.prefab";
    private const string ViewControllerPath = "assets/glassak/controller/glass_ak_viewmodel.controller";
    private static Material? portedTemplate;
    /// <summary>
    /// Six variants; each one's Shortname, ItemId and MarkerSkin become keys in the three lookup
    /// tables filled by Initialize.
    /// </summary>
    internal static readonly GlassVariant[] Variants =
    [
        new()
        {
            Shortname = "rifle.glassak", DisplayName = "Stained Glass AK-47", ItemId = -1243874114,
            SkinId = 3987091596ul, MarkerSkin = 3986409127ul, GuideUrl = "https://www.gamepodium.com/rust-stained-glass-ak/",
            Base = new(0.786f, 0.059f, 0.133f), Secondary = new(0.725f, 0.086f, 0.412f), Accent = new(0.933f, 0.714f, 0.051f)
        },
        new()
        {
            Shortname = "rifle.glassak.pale", DisplayName = "Pale Glass AK-47", ItemId = 736694295,
            SkinId = 3987099269ul, MarkerSkin = 3987093710ul, GuideUrl = "https://glass-guide.example/",
            Base = new(0.816f, 0.882f, 0.933f), Secondary = new(0.553f, 0.773f, 0.894f), Accent = new(0.929f, 0.969f, 0.980f)
        },
        new()
        {
            Shortname = "rifle.glassak.jet", DisplayName = "Jet Glass AK-47", ItemId = 1128762094,
            SkinId = 3987188706ul, MarkerSkin = 3987175116ul, GuideUrl = "https://glass-guide.example/",
            Base = new(0.090f, 0.082f, 0.075f), Secondary = new(0.294f, 0.118f, 0.137f), Accent = new(0.020f, 0.569f, 0.600f)
        },
        new()
        {
            Shortname = "rifle.glassak.desert", DisplayName = "Desert Glass AK-47", ItemId = -1756246929,
            SkinId = 3987187517ul, MarkerSkin = 3987176335ul, GuideUrl = "https://glass-guide.example/",
            Base = new(0.302f, 0.271f, 0.169f), Secondary = new(0.663f, 0.565f, 0.322f), Accent = new(0.820f, 0.231f, 0.067f)
        },
        new()
        {
            Shortname = "rifle.glassak.forest", DisplayName = "Forest Glass AK-47", ItemId = -1345404985,
            SkinId = 3987188451ul, MarkerSkin = 3987174692ul, GuideUrl = "https://glass-guide.example/",
            Base = new(0.090f, 0.224f, 0.216f), Secondary = new(0.190f, 0.431f, 0.325f), Accent = new(0.475f, 0.800f, 0.482f)
        },
        new()
        {
            Shortname = "rifle.glassak.sunset", DisplayName = "Sunset Glass AK-47", ItemId = -169743602,
            SkinId = 3987191404ul, MarkerSkin = 3987178028ul, GuideUrl = "https://glass-guide.example/",
            Base = new(0.816f, 0.282f, 0.196f), Secondary = new(0.659f, 0.278f, 0.506f), Accent = new(0.973f, 0.718f, 0.416f)
        }
    ];

    /// <summary>
    /// Filled only by Initialize, which uses indexer assignment, so a later variant that repeats a
    /// key replaces the earlier entry instead of throwing.
    /// </summary>
    private static readonly Dictionary<string, GlassVariant> ByShortname = [];
    private static readonly Dictionary<int, GlassVariant> ByItemId = [];
    private static readonly Dictionary<ulong, GlassVariant> ByMarkerSkin = [];
    private static readonly Dictionary<string, AudioClip> Sounds = [];
    private static readonly Dictionary<string, Material> ViewMaterials = [];
    private static readonly Dictionary<string, Material> WorldMaterials = [];
    private static readonly Dictionary<string, Material> ViewOpaqueMaterials = [];
    private static readonly Dictionary<string, Material> WorldOpaqueMaterials = [];
    private static readonly Dictionary<string, Material> NativeGlassMaterials = [];
    private static readonly Dictionary<string, Material> RuntimeOpaqueSources = [];
    private static readonly Dictionary<string, Mesh> ViewSubmeshMeshes = [];
    private static readonly Dictionary<int, Mesh> AmmoMeshes = [];
    private static readonly Dictionary<int, Material[]> StaticBaseMaterials = [];
    private static readonly Dictionary<int, AnimationClip> BulletFeedClips = [];
    private static readonly Dictionary<int, DroppedItemState> DroppedItems = [];
    /// <summary>
    /// Ten transform paths under one receiver root: the root itself, its strip, then bullets one to
    /// eight in order.
    /// </summary>
    private static readonly string[] BulletFeedBones =
    [
        "rig/VeilReceiver_A/VeilAmmoRoot_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilAmmoStrip_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet1_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet2_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet3_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet4_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet5_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet6_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet7_A",
        "rig/VeilReceiver_A/VeilAmmoRoot_A/VeilBullet8_A"
    ];
    /// <summary>
    /// Entries are dropped by RefreshRuntimeState once their View compares equal to null.
    /// </summary>
    private static readonly Dictionary<int, ViewSwapState> ViewSwaps = [];

    private static AssetBundle? _bundle;
    private static AssetBundle? _shaderBundle;
    private static GameObject? _viewPrefab;
    private static GameObject? _worldStaticPrefab;
    private static RuntimeAnimatorController? _viewController;
    /// <summary>
    /// _registered is separate from _initialized so the variant index is built only once, even when
    /// Initialize is called again after a load that threw before CompleteInitialization ran.
    /// </summary>
    private static bool _injected;
    private static bool _injectBusy;
    private static bool _initialized;
    private static bool _registered;
    private static Material? _rackPreviewMaterial;

    /// <summary>
    /// Can be called repeatedly; the early return relies on _initialized, which this code reads but
    /// never sets.
    /// </summary>
    internal static void Initialize(GameObject host)
    {
        // Runs on every call, before the _initialized check, so GlassColor is initialized even
        // when the rest of this method returns early.
        GlassColor.Initialize();
        if (_initialized) return;
        // Registration comes before the asset load, so the lookup tables stay filled even if the
        // load below throws.
        if (!_registered)
        {
            foreach (var variant in Variants)
            {
                ByShortname[variant.Shortname] = variant;
                ByItemId[variant.ItemId] = variant;
                ByMarkerSkin[variant.MarkerSkin] = variant;
            }
            _registered = true;
        }
        // The null-conditional call means a missing bundle gives null here, just as a missing
        // asset does, so both cases reach the throw below.
        var packedTextAsset = Assets.Load("SRbundle")?.LoadAsset<TextAsset>("assets/weaponports/glass/glass_ak.bytes");
        // Missing assets fail loudly here, unlike InitializeProtected, which returns silently on
        // null or empty bytes.
        if (packedTextAsset == null) throw new InvalidDataException("SR glass assets missing");
        CompleteInitialization(host, null, packedTextAsset.bytes);
    }

    /// <summary>
    /// Unlike Initialize, this path neither calls GlassColor.Initialize nor fills the variant
    /// lookup tables.
    /// </summary>
    internal static void InitializeProtected(GameObject host, byte[] packedBytes)
    {
        // Null or zero-length input leaves everything untouched, with no error, so a later call
        // can still initialize.
        if (_initialized || packedBytes == null || packedBytes.Length == 0) return;
        CompleteInitialization(host, null, packedBytes);
    }

    /// <summary>Drops the swaps whose view model is gone and the dropped items that are gone.</summary>
    internal static void RefreshRuntimeState()
    {
        // A swap whose view model has been destroyed or was never set is removed, so its cached
        // state is released.
        foreach (var (id, state) in ViewSwaps) if (state.View == null) ViewSwaps.Remove(id);
        // The same pruning for dropped items, keyed by the World reference instead of View.
        foreach (var (id, state) in DroppedItems) if (state.World == null) DroppedItems.Remove(id);
    }
}
