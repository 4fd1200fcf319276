/*
 * Adds twelve extra gestures to the game's gesture collections and swaps animator controllers so
 * they play. Load reads clips, icons and an override template from the "gestures" bundle once and
 * builds a GestureConfig for each entry, which Ensure then appends to each collection. World
 * points a player model's animator at a cached override for the gesture and remembers the
 * controller it had before. View mirrors that gesture on the first-person view model, so it only
 * acts after World has run for the same model. RestoreModel and RestoreView put the remembered
 * controllers back.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;

namespace JalleLin;

internal static class ModernGestures
{
	internal sealed class Entry
	{
		internal readonly uint Id;
		internal readonly string Command;
		internal readonly string Label;
		internal readonly float Duration;
		internal readonly bool Hidden;
		internal GestureConfig Config;
		internal AnimationClip World;
		internal AnimationClip View;
		internal Entry(uint id, string command, string label, float duration, bool hidden = false) { Id = id; Command = command; Label = label; Duration = duration; Hidden = hidden; }
	}
	/// <summary>
	/// Ids must be unique, because ToDictionary throws on a duplicate key.
	/// </summary>
	internal static readonly Entry[] Entries =
	[
		new(900u ^ 568u,  "crankfinger",     "ЗАВОДНОЙ ПАЛЕЦ",      4.1f),
		new(902u ^ 562u,  "doublemiddlefinger", "ДВА СРЕДНИХ ПАЛЬЦА", 2.4f),
		new(903u ^ 561u,  "fingergun",       "ПИСТОЛЕТ ПАЛЬЦАМИ",   2.5f),
		new(904u ^ 559u,  "knucklescrack",   "ХРУСТ ПАЛЬЦАМИ",      2.8f),
		new(905u ^ 560u,  "loser",           "НЕУДАЧНИК",           2.7f),
		new(906u ^ 559u,  "middlefinger",    "СРЕДНИЙ ПАЛЕЦ",       2.4f),
		new(907u ^ 557u,  "nono",            "НЕТ-НЕТ",             2.5f),
		new(908u ^ 556u,  "shush",           "ТИШЕ",                2.1f),
		new(909u ^ 556u,  "shush_vocal",     "ТИШЕ (ГОЛОС)",        2.1f),
		new(910u ^ 554u,  "throatcut",       "ПЕРЕРЕЗАТЬ ГОРЛО",    2.4f),
		new(911u ^ 556u,  "watchingyou",     "СЛЕЖУ ЗА ТОБОЙ",      2.5f),
		new(912u ^ 552u,  "beatchest",       "БИТЬ СЕБЯ В ГРУДЬ",   3.0f)
	];
	private static readonly Dictionary<uint, Entry> ById = Entries.ToDictionary(e => e.Id);
	/// <summary>
	/// Holds the native pointers of collections that already received the entries, so repeated
	/// Ensure calls append them only once.
	/// </summary>
	private static readonly HashSet<long> Collections = new();
	internal static bool Known(uint id) => ById.ContainsKey(id);
	/// <summary>
	/// Icons are loaded under the bare command name and world clips under command plus "_actions1",
	/// so an icon named after a command finds its entry. Returns null before a successful Load,
	/// because World is still unset then.
	/// </summary>
	internal static Entry ForIcon(Sprite icon)
	{
		if (icon == null) return null;
		return Entries.FirstOrDefault(e => e.World != null && e.World.name == $"{icon.name}_actions1");
	}
	/// <summary>
	/// Keyed by instance id; holds the animator and the controller it had before any gesture, plus
	/// the active override for models.
	/// </summary>
	private static readonly Dictionary<int, (Animator Animator, RuntimeAnimatorController Background)> Views = new();
	private static readonly Dictionary<int, (Animator Animator, RuntimeAnimatorController Background, AnimatorOverrideController Controller)> Models = new();
	private static readonly Dictionary<(int Id, uint Icon, bool Masked), AnimatorOverrideController> Overrides = new();
	private static readonly ManualLogSource Log = BepInEx.Logging.Logger.CreateLogSource("Gestures");
	internal const string Author = "Melbetix";
	internal const string Stamp = "MelbetixKrutoiAbaldyi";
	private static bool ready, failed;
	private static AnimatorOverrideController template;
	/// <summary>
	/// Leaves the animator alone when it already uses that controller.
	/// </summary>
	private static void Switch(Animator animator, RuntimeAnimatorController controller) { if (animator.runtimeAnimatorController != controller) animator.runtimeAnimatorController = controller; }
	internal static void Ensure(GestureCollection collection)
	{
		// Does nothing when the assets failed to load. Collections.Add returns false for a pointer
		// already seen, so no config is appended twice.
		if (collection == null || !Load() || !Collections.Add(collection.Pointer.ToInt64())) return;
		collection.AllGestures = collection.AllGestures.Concat(Entries.Select(e => e.Config)).ToArray();
	}
	/// <summary>
	/// Loads the clips, icons and template once; missing assets switch the gestures off for good.
	/// </summary>
	private static bool Load()
	{
		// The outcome is cached, so after one failure every later call returns false without
		// retrying.
		if (ready || failed) return ready;
		var bundle = Assets.Load("gestures");
		template = bundle.LoadAsset<AnimatorOverrideController>("moderngestures");
		foreach (var e in Entries)
		{
			e.World = bundle.LoadAsset<AnimationClip>(e.Command + "_actions1");
			e.View = bundle.LoadAsset<AnimationClip>(e.Command + "_view");
			var config = e.Config = ScriptableObject.CreateInstance<GestureConfig>();
			config.gestureId = e.Id; config.gestureCommand = e.Command; config.gestureName = e.Label; config.duration = e.Duration; config.hideInWheel = e.Hidden; config.icon = bundle.LoadAsset<Sprite>(e.Command);
		}
		// Only the template and both clips of each entry are checked; a missing icon does not
		// count as a failure.
		failed = template == null || Entries.Any(e => e.World == null || e.View == null);
		if (failed) Log.LogError("Modern gesture assets are missing from the bundle");
		return ready = !failed;
	}
	/// <summary>
	/// The animator plays the gesture's state (named by its command) from the template, with the
	/// entry's view clip when masked, else its world clip.
	/// </summary>
	private static AnimatorOverrideController Override(Entry entry, bool masked)
	{
		// The template's instance id is part of the key, so a reloaded template does not reuse
		// controllers built from the old one.
		var key = (template.GetInstanceID(), entry.Id, masked);
		if (!Overrides.TryGetValue(key, out var controller)) Overrides[key] = controller = new AnimatorOverrideController(template) { [entry.Command] = masked ? entry.View : entry.World };
		return controller;
	}
	internal static void World(PlayerModel model, GestureConfig config)
	{
		// Gestures not in Entries are ignored and leave the animator untouched.
		if (!ById.TryGetValue(config.gestureId, out var entry)) return;
		var animator = model.animator;
		// A gesture started over another keeps the controller from before the first.
		if (!Models.TryGetValue(model.GetInstanceID(), out var kept)) kept = (animator, animator.runtimeAnimatorController, null);
		var controller = Override(entry, false);
		// Background is carried over from the first gesture. If A plays and then B, Background
		// still holds the controller from before A, so RestoreModel returns to it.
		Models[model.GetInstanceID()] = (animator, kept.Background, controller);
		Switch(animator, controller);
	}
	/// <summary>
	/// First person follows the gesture that the player's world model is running.
	/// </summary>
	internal static void View(BasePlayer player)
	{
		if (!Models.TryGetValue(player.playerModel.GetInstanceID(), out var world)) return;
		var animator = player.GestureViewModel.field_Public_BaseViewModel_0.GetComponent<Animator>();
		// Only the first call stores the view's controller, so later gesture switches do not
		// overwrite the one to restore.
		if (!Views.ContainsKey(player.GetInstanceID())) Views[player.GetInstanceID()] = (animator, animator.runtimeAnimatorController);
		// Looks up the cache key of the model's current override and uses its Icon field, which
		// holds the entry id, to build the masked override with the view clip.
		Switch(animator, Override(ById[Overrides.First(o => o.Value == world.Controller).Key.Icon], true));
	}
	internal static void RestoreModel(PlayerModel model)
	{
		// Removing the record means a later World call stores the model's current controller
		// afresh.
		if (Models.Remove(model.GetInstanceID(), out var kept)) Switch(kept.Animator, kept.Background);
	}
	internal static void RestoreView(BasePlayer player)
	{
		if (Views.Remove(player.GetInstanceID(), out var kept)) Switch(kept.Animator, kept.Background);
	}
}
