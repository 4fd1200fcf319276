// Stand-in for the game's own classes (global namespace, with the Il2CppInterop names that the plug-in
// uses): each patched method does the game's own small part. Game.Start loads the game's content from
// Content/*.json (the engine stand-in's bundle format) under Paths.GameRootPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;

public static class Game
{
    /// <summary>The host's part: copies a game folder to a new temporary folder and points BepInEx's paths there.</summary>
    public static void Install(string source)
    {
        var root = Path.Combine(Path.GetTempPath(), "jallelin-" + Guid.NewGuid().ToString("N"));
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(root, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        Paths.GameRootPath = root;
        Paths.BepInExRootPath = Directory.CreateDirectory(Path.Combine(root, "BepInEx")).FullName;
    }

    /// <summary>Loads every content bundle, registers its prefabs and items, and spawns the local player.</summary>
    public static void Start()
    {
        foreach (var file in Directory.GetFiles(Path.Combine(Paths.GameRootPath, "Content"), "*.json").Order())
        {
            var bundle = AssetBundle.LoadFromFile(file) ?? throw new InvalidDataException("Cannot load " + file);
            foreach (var path in bundle.GetAllAssetNames())
                if (bundle.LoadAsset<GameObject>(path) is { } prefab) GameManifest.Register(path, prefab);
        }
        foreach (var prefab in FileSystem.cache.Select(p => p.Value))
            if (prefab.GetComponent<ItemDefinition>() is { } item) ItemManager.itemList.Add(item);
        ItemManager.loaded = true;
        if (FileSystem.cache.ContainsKey(BasePlayer.PrefabPath)) LocalPlayer.Entity = Spawn(BasePlayer.PrefabPath).GetComponent<BasePlayer>();
    }

    /// <summary>Creates an entity from its prefab path, as the game's network layer does; load sets its saved state before init.</summary>
    public static GameObject Spawn(string path, Transform parent = null, Action<GameObject> load = null)
    {
        var go = UnityEngine.Object.Instantiate(FileSystem.cache[path], parent);
        go.name = path;
        load?.Invoke(go);
        foreach (var entity in go.GetComponentsInChildren<BaseEntity>(true)) entity.PreInitShared();
        foreach (var entity in go.GetComponentsInChildren<BaseEntity>(true)) entity.ClientOnEnable();
        foreach (var entity in go.GetComponentsInChildren<BaseEntity>(true)) entity.PostInitShared();
        foreach (var wearable in go.GetComponentsInChildren<Wearable>(true)) wearable.CacheComponents();
        return go;
    }
}

public static class GameManifest
{
    public static readonly Il2CppSystem.Collections.Generic.Dictionary<string, string> pathToGuid = new();
    public static readonly Il2CppSystem.Collections.Generic.Dictionary<string, string> guidToPath = new();
    public static readonly Il2CppSystem.Collections.Generic.Dictionary<string, UnityEngine.Object> guidToObject = new();

    internal static void Register(string path, GameObject prefab)
    {
        var guid = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(path))).ToLowerInvariant();
        pathToGuid[path] = guid;
        guidToPath[guid] = path;
        guidToObject[guid] = prefab;
        FileSystem.cache[path] = prefab;
        var number = (uint)StringPool.toNumber.Count + 1;
        StringPool.toNumber[path] = number;
        StringPool.toString[number] = path;
    }
}

public static class StringPool
{
    public static readonly Il2CppSystem.Collections.Generic.Dictionary<string, uint> toNumber = new();
    public static readonly Il2CppSystem.Collections.Generic.Dictionary<uint, string> toString = new();
}

/// <summary>The game's prefab cache, keyed by path.</summary>
public static class FileSystem
{
    public static readonly Il2CppSystem.Collections.Generic.Dictionary<string, GameObject> cache = new();
}

[Serializable]
public class GameObjectRef
{
    public string guid;

    public string resourcePath => GameManifest.guidToPath.TryGetValue(guid ?? "", out var path) ? path : null;

    /// <summary>The prefab: from the prefab cache by path, else the manifest's object.</summary>
    public GameObject Get()
    {
        var path = resourcePath;
        if (path != null && FileSystem.cache.TryGetValue(path, out var prefab)) return prefab;
        return GameManifest.guidToObject.TryGetValue(guid ?? "", out var found) ? found as GameObject : null;
    }
}

public enum ItemCategory { Weapon, Construction, Items, Resources, Attire, Tool, Medical, Food, Ammunition, Traps, Misc }

public class ItemDefinition : MonoBehaviour
{
    public int itemid;
    public string shortname;
    public string displayName;
    public Sprite iconSprite;
    public ulong skin;
    public ItemCategory category;
    public GameObjectRef worldModelPrefab;

    public ItemBlueprint Blueprint => GetComponent<ItemBlueprint>();
}

public class ItemBlueprint : MonoBehaviour
{
    public bool NeedsSteamItem;
    public bool defaultBlueprint;
    public bool isResearchable;
    public bool userCraftable;
}

public class ItemMod : MonoBehaviour
{
}

public class ItemModEntity : ItemMod
{
    public GameObjectRef entityPrefab;
}

public class ItemModWearable : ItemMod
{
    public GameObjectRef entityPrefab;
}

public static class ItemManager
{
    public static readonly Il2CppSystem.Collections.Generic.List<ItemDefinition> itemList = new();
    internal static bool loaded;

    public static bool Ready() => loaded;

    public static ItemDefinition FindItemDefinition(string shortname) => itemList.FirstOrDefault(i => i != null && i.shortname == shortname);
}

/// <summary>An item (the game's Item class, under its Il2CppInterop name).</summary>
[Serializable]
public class ObjectPublicUI1SiBoIt1StBaItSiUnique : Il2CppSystem.Object
{
    public ItemDefinition info;
    public ulong skin;
}

/// <summary>A weapon rack's slot (under its Il2CppInterop name).</summary>
[Serializable]
public class ObjectPublicIt1PlGC1SiItInTrVeUnique : Il2CppSystem.Object
{
    public ItemDefinition field_Private_ItemDefinition_0;
}

public class BaseEntity : MonoBehaviour
{
    public enum Flags { Disabled = 1 }

    public ulong skinID;
    public Flags flags;

    public bool HasFlag(Flags flag) => (flags & flag) == flag;

    public void SetFlag(Flags flag, bool on)
    {
        flags = on ? flags | flag : flags & ~flag;
        OnFlagsChanged();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void PreInitShared() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ClientOnEnable() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void PostInitShared() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnFlagsChanged() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ResetState() { }

    /// <summary>The entity is going away: the game destroys its object.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void DestroyShared() => UnityEngine.Object.Destroy(gameObject);
}

public class HeldEntity : BaseEntity
{
    [Serializable]
    public class HolsterInfo
    {
        public Vector3 holsterOffset;
        public Vector3 holsterRotationOffset;
    }

    public HolsterInfo holsterInfo = new();
    public ViewModel field_Private_ViewModel_0;
    public BasePlayer.CameraMode HeldCameraMode;
    public ObjectPublicUI1SiBoIt1StBaItSiUnique item;

    public ObjectPublicUI1SiBoIt1StBaItSiUnique GetItem() => item;

    /// <summary>Deploys the entity's view model.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnDeploy() => field_Private_ViewModel_0?.Deploy(this);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnDeployed() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnHolster() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnHolstered() { }
}

public class Planner : HeldEntity
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDeploy() => base.OnDeploy();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnHolstered() => base.OnHolstered();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ResetState() => base.ResetState();
}

public class Construction : UnityEngine.Object
{
}

public class BasePlayer : BaseEntity
{
    public const string PrefabPath = "assets/prefabs/player/player.prefab";

    public enum CameraMode { FirstPerson, ThirdPerson, Eyes }

    public GestureCollection gestureList;
    public ViewModel GestureViewModel;
    public PlayerModel playerModel;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void PreInitShared() => base.PreInitShared();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ClientOnEnable() => base.ClientOnEnable();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RebuildWorldModel() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CL_ClothingChanged() { }
}

public static class LocalPlayer
{
    public static BasePlayer Entity { get; internal set; }
}

public class BaseViewModel : MonoBehaviour
{
    [NonSerialized] private List<(SkinnedMeshRenderer renderer, Mesh mesh, Transform[] bones, Material[] materials)> skin;

    /// <summary>The game's re-skin: the skinned renderers get the skin's meshes, bones and materials (those of the first call).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRenderersAndSkin(BasePlayer player)
    {
        skin ??= GetComponentsInChildren<SkinnedMeshRenderer>(true).Select(r => (r, r.sharedMesh, (Transform[])r.bones, (Material[])r.sharedMaterials)).ToList();
        foreach (var (renderer, mesh, bones, materials) in skin) (renderer.sharedMesh, renderer.bones, renderer.sharedMaterials) = (mesh, bones, materials);
    }
}

public class ViewModel : MonoBehaviour
{
    public BaseViewModel field_Public_BaseViewModel_0;
    public HeldEntity field_Public_HeldEntity_0;
    public GameObjectRef viewModelPrefab;
    /// <summary>How often OnFrame ran: the game calls it from both Update and LateUpdate.</summary>
    public int updates;

    /// <summary>Makes the view model from viewModelPrefab and binds it to the entity.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Deploy(BaseEntity entity)
    {
        Clear();
        field_Public_HeldEntity_0 = entity as HeldEntity;
        var prefab = viewModelPrefab?.Get();
        if (prefab == null) return;
        field_Public_BaseViewModel_0 = UnityEngine.Object.Instantiate(prefab).GetComponent<BaseViewModel>();
        field_Public_BaseViewModel_0.UpdateRenderersAndSkin(LocalPlayer.Entity);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clear()
    {
        if (field_Public_BaseViewModel_0 != null) UnityEngine.Object.Destroy(field_Public_BaseViewModel_0.gameObject);
        field_Public_BaseViewModel_0 = null;
    }

    private void Update() => OnFrame();

    private void LateUpdate() => OnFrame();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnFrame() => updates++;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Play(string name, int layer) => field_Public_BaseViewModel_0?.GetComponent<Animator>()?.Play(name);
}

public class ViewModelRenderer : MonoBehaviour
{
    public Renderer field_Private_Renderer_0;
    public List<Material> opaqueEvents = new();
    public List<Material> transparentEvents = new();
    private Material[] cached = Array.Empty<Material>();

    private void OnEnable() => AddDrawEvents();

    public void CacheReferences() => cached = field_Private_Renderer_0 == null ? Array.Empty<Material>() : field_Private_Renderer_0.sharedMaterials;

    /// <summary>One draw event per material of the cached renderer: transparent or opaque.</summary>
    public void AddDrawEvents()
    {
        foreach (var material in cached.Where(m => m != null))
            (material.name.Contains("transp", StringComparison.OrdinalIgnoreCase) ? transparentEvents : opaqueEvents).Add(material);
    }

    public void RemoveDrawEvents()
    {
        opaqueEvents.Clear();
        transparentEvents.Clear();
    }
}

public class Poolable : MonoBehaviour
{
    public uint prefabID;

    public void Initialize(uint id) => prefabID = id;
}

public class Wearable : MonoBehaviour
{
    public Il2CppReferenceArray<Renderer> RenderersLod0;
    public Il2CppReferenceArray<Renderer> RenderersLod1;
    public Il2CppReferenceArray<Renderer> RenderersLod2;
    public Il2CppReferenceArray<Renderer> RenderersLod3;
    public Il2CppReferenceArray<Renderer> RenderersLod4;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CacheComponents() { }
}

public class WorldItem : BaseEntity
{
    public ObjectPublicUI1SiBoIt1StBaItSiUnique item;
}

public class DroppedItem : WorldItem
{
    /// <summary>Shows the item by its world model.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void PostInitShared()
    {
        if (item?.info?.worldModelPrefab?.Get() is { } model) UnityEngine.Object.Instantiate(model, transform);
    }
}

public class WeaponRack : BaseEntity
{
    /// <summary>Puts a display item in its grid cell, turned a quarter per rotation step.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupDisplayItem(Transform displayItem, ItemDefinition itemDef, bool setSkin, ObjectPublicIt1PlGC1SiItInTrVeUnique slot, int gridIndex, int rotation)
    {
        displayItem.SetParent(transform, false);
        displayItem.localPosition = new Vector3(0.3f * gridIndex, 0f, 0f);
        displayItem.localRotation = Quaternion.Euler(0f, 90f * rotation, 0f);
    }
}

public class AnimationEvents : MonoBehaviour
{
    public Transform rootObject;
    public HeldEntity targetEntity;
    public string localFolder;
    public string customLocalFolder;
    public string effectFolder;
    public bool enforceClipWeights;
}

public class PlayerModel : MonoBehaviour
{
    public Animator animator;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Gesture(BasePlayer player, GestureConfig config) => animator.Play(config.gestureCommand);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopGesture() => animator.Play("idle");

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable() { }
}

public class GestureConfig : ScriptableObject
{
    public uint gestureId;
    public string gestureCommand;
    public string gestureName;
    public float duration;
    public bool hideInWheel;
    public Sprite icon;
}

public class GestureCollection : ScriptableObject
{
    public Il2CppReferenceArray<GestureConfig> AllGestures = Array.Empty<GestureConfig>();

    /// <summary>The gesture with that id, or null.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GestureConfig Method_Public_GestureConfig_UInt32_0(uint id) => AllGestures.FirstOrDefault(g => g.gestureId == id);
}

public class PieMenu : MonoBehaviour
{
    [Serializable]
    public class MenuOption : Il2CppSystem.Object
    {
        public string name;
        public Sprite sprite;
    }

    public Il2CppReferenceArray<MenuOption> options = Array.Empty<MenuOption>();
    public MenuOption field_Private_MenuOption_0;
    public MenuOption field_Internal_MenuOption_0;
    public MenuOption defaultOption;

    public void Rebuild() { }

    public void SetDefaultOption() => defaultOption = options.FirstOrDefault();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinishAndOpen()
    {
        SetDefaultOption();
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoPrev() => Step(-1);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoNext() => Step(1);

    /// <summary>Selects the option before or after the selected one, wrapping.</summary>
    private void Step(int direction) =>
        field_Private_MenuOption_0 = options[(Array.IndexOf((MenuOption[])options, field_Private_MenuOption_0) + direction + options.Length) % options.Length];

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close() => gameObject.SetActive(false);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clear() => options = Array.Empty<MenuOption>();
}

public class BaseProjectile : HeldEntity
{
    [Serializable]
    public class Magazine
    {
        public int contents;
    }

    public Magazine primaryMagazine = new();

    /// <summary>One shot: the magazine loses a round.</summary>
    public void Fire() => primaryMagazine.contents--;
}
