// The host's part: starts the stand-in game in a copy of stubs/game, loads the plug-in as BepInEx does,
// runs frames, then plays each job's game events and prints what the plug-in did.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using JalleLin;
using UnityEngine;

Game.Install(Path.Combine(AppContext.BaseDirectory, "game"));
Game.Start();
new Plugin().Load();
Frames(30);

// The game caches a plague wearable that has only LOD0 and LOD2.
var wearable = new GameObject("assets/sr/clothes/plague/wearable.prefab").AddComponent<Wearable>();
wearable.RenderersLod0 = new Renderer[] { new GameObject("LOD0").AddComponent<MeshRenderer>() };
wearable.RenderersLod2 = new Renderer[] { new GameObject("LOD2").AddComponent<MeshRenderer>() };
wearable.CacheComponents();
Console.WriteLine($"Plague LODs after CacheComponents: {wearable.RenderersLod1[0].name}, {wearable.RenderersLod3[0].name}, {wearable.RenderersLod4[0].name}");

// The frames above ran the staged start; the planner prefab now carries the warmed rig.
var planner = ItemManager.FindItemDefinition("building.planner").GetComponent<ItemModEntity>().entityPrefab.Get().GetComponent<Planner>();
Console.WriteLine($"Planner view prefab: {planner.field_Private_ViewModel_0.viewModelPrefab.resourcePath}");

// The game looks up the injected glass AKs.
var forest = ItemManager.FindItemDefinition("rifle.glassak.forest");
Console.WriteLine($"Glass AK items: {string.Join(", ", ItemManager.itemList.Where(i => i.shortname.StartsWith("rifle.glassak")).Select(i => i.shortname))}");
Console.WriteLine($"{forest.shortname}: id {forest.itemid}, \"{forest.displayName}\", icon {forest.iconSprite.name}, skin {forest.skin}, craftable {forest.Blueprint.userCraftable}");

// A glass AK deployed in hands and holstered, dropped, and shown on a weapon rack.
var desert = ItemManager.FindItemDefinition("rifle.glassak.desert");
var held = Game.Spawn(desert.GetComponent<ItemModEntity>().entityPrefab.resourcePath, LocalPlayer.Entity.transform,
    go => go.GetComponent<HeldEntity>().item = new() { info = desert }).GetComponent<HeldEntity>();
held.OnDeploy();
held.OnDeployed();
held.OnHolster();
held.OnHolstered();
var native = held.transform.GetChild(0).GetComponentInChildren<Renderer>();
Console.WriteLine($"In hands: {Glass(held.transform)}, native {native.bounds.center} hidden: {native.forceRenderingOff}");
held.DestroyShared();
Console.WriteLine($"Destroyed: native hidden: {native.forceRenderingOff}");
var drop = Game.Spawn("assets/prefabs/misc/item drop/item_drop.prefab", null, go => go.GetComponent<DroppedItem>().item = new() { info = desert });
Console.WriteLine($"Dropped: {Glass(drop.transform)} in native box {drop.transform.GetChild(0).GetComponentInChildren<Renderer>().bounds}");
var display = UnityEngine.Object.Instantiate(desert.worldModelPrefab.Get()).transform;
Game.Spawn("assets/prefabs/deployable/weapon racks/weaponrack_wide.prefab").GetComponent<WeaponRack>().SetupDisplayItem(display, desert, false, null, 0, 1);
Console.WriteLine($"On a rack: {Glass(display)}");

// The glass colour presets in the plug-in's config.
var presets = File.ReadAllLines(Path.Combine(Paths.ConfigPath, "net.shock.items.melbetix.cfg"));
Console.WriteLine($"Config presets: {string.Join(" ", presets.Where(l => l.StartsWith("[GlassAK.")))}");

// The plague suit is in the game's items; the game spawns its wearable.
var plague = ItemManager.FindItemDefinition("hazmatsuit.plague");
var plagueWearable = Game.Spawn(plague.GetComponent<ItemModWearable>().entityPrefab.resourcePath).GetComponent<Wearable>();
Console.WriteLine($"Plague suit: id {plague.itemid}, wearable LOD4 = {plagueWearable.RenderersLod4[0].name}");

// The game looks up a modern gesture and plays it on the local player's model, then stops it.
var player = LocalPlayer.Entity;
var gesture = player.gestureList.Method_Public_GestureConfig_UInt32_0(900u ^ 568u);
player.playerModel.Gesture(player, gesture);
Console.WriteLine($"Gestures: {player.gestureList.AllGestures.Length}; {gesture.gestureName} plays {player.playerModel.animator.playing.name}");
player.playerModel.StopGesture();

// The game opens the gesture menu with every gesture, then steps to the next page.
var menu = player.GetComponentInChildren<PieMenu>(true);
menu.options = player.gestureList.AllGestures.Select(g => new PieMenu.MenuOption { name = g.gestureName, sprite = g.icon }).ToArray();
menu.FinishAndOpen();
menu.DoNext();
Console.WriteLine($"Gesture menu page {menu.transform.Find("Page").GetComponent<TMPro.TextMeshProUGUI>().text}: {string.Join(", ", menu.options.Select(o => o.name))}");

// The game deploys a jet glass AK with 7 rounds, fires a shot, then holsters it.
var jet = ItemManager.FindItemDefinition("rifle.glassak.jet");
var ak = Game.Spawn(jet.GetComponent<ItemModEntity>().entityPrefab.resourcePath).GetComponent<BaseProjectile>();
ak.item = new() { info = jet };
ak.primaryMagazine.contents = 7;
ak.OnDeploy();
ak.OnDeployed();
var view = ak.field_Private_ViewModel_0.field_Public_BaseViewModel_0;
var body = view.transform.Find("ak").GetComponent<SkinnedMeshRenderer>();
string Drawn() => $"{body.sharedMesh.name} [{string.Join(", ", body.sharedMaterials.Select(m => m.name))}], controller {view.GetComponent<Animator>().runtimeAnimatorController.name}";
string Feed() => view.transform.Find("rig/VeilReceiver_A/VeilAmmoRoot_A").localPosition.ToString();
Console.WriteLine($"Glass AK view: {Drawn()}, bullet feed {Feed()}");
ak.Fire();
Frames(1);
Console.WriteLine($"After a shot: bullet feed {Feed()}");
ak.OnHolster();
Console.WriteLine($"Holstered: {Drawn()}");

// The local player deploys a planner for two frames and holsters it; a planner is dropped.
var deployed = Game.Spawn("assets/prefabs/tools/planner/planner.entity.prefab", LocalPlayer.Entity.transform).GetComponent<Planner>();
deployed.OnDeploy();
var planView = deployed.field_Private_ViewModel_0;
var drawn = planView.field_Public_BaseViewModel_0.GetComponentInChildren<ViewModelRenderer>();
Frames(2);
Console.WriteLine($"Planner view {drawn.transform.root.name}: {drawn.opaqueEvents.Count} opaque and {drawn.transparentEvents.Count} transparent draw events, world model off {deployed.GetComponentInChildren<MeshRenderer>().forceRenderingOff}, OnFrame ran {planView.updates} times in 2 frames");
deployed.OnHolster();
var dropped = Game.Spawn("assets/prefabs/tools/planner/planner.dropped.prefab").transform;
Console.WriteLine($"Planner holstered: view active {drawn.gameObject.activeInHierarchy}, world model off {deployed.GetComponentInChildren<MeshRenderer>().forceRenderingOff}; dropped planner shows {dropped.Find("SRDropFit").GetChild(0).name}, native model off {dropped.Find("planner_model").GetComponent<MeshRenderer>().forceRenderingOff}");

Console.WriteLine("SRItems.log:");
Console.WriteLine(File.ReadAllText(Path.Combine(Paths.BepInExRootPath, "SRItems.log")));

static string Glass(Transform root)
{
    var glass = root.GetComponentsInChildren<Transform>(true).SingleOrDefault(t => t.name == "VeilGlassAkAttach")?.GetComponentInChildren<Renderer>();
    return glass == null ? "no glass model" : $"glass [{string.Join(", ", glass.sharedMaterials.Select(m => m.name))}] box {glass.bounds}";
}

static void Frames(int count)
{
    for (var i = 0; i < count; i++) Engine.Frame();
}
