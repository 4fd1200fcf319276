/*
 * Harmony hooks on the game's gesture collection, player, player model, view model and pie menu
 * pass each event to ModernGestures or GesturePages. Collections are prepared before gesture
 * lookups and after player setup. Gestures are applied to world and first-person models when
 * played, and those models are restored when a gesture stops or is disabled or cleared. Pie menus
 * owned by GesturePages take over previous and next paging and read keys on each update. All work
 * goes through Run, which swallows exceptions and reports each hook's first failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HarmonyLib;

namespace JalleLin;

[HarmonyPatch]
internal static partial class GestureHooks
{
	/// <summary>
	/// Holds the names of hooks that have already reported a failure. It is static and shared by
	/// every hook, and nothing here clears it, so a hook that keeps failing is reported once for
	/// the life of the class.
	/// </summary>
	private static readonly HashSet<string> errors = new HashSet<string>();

	internal const string Author = "Harbormoor";

	internal const string Stamp = "HarbormoorKrutoiAbaldyi";

	[HarmonyPatch(typeof(GestureCollection), "Method_Public_GestureConfig_UInt32_0")]
	[HarmonyPrefix]
	private static void Lookup(GestureCollection __instance, uint __0)
	{
		// This prefix returns nothing, so the original lookup always runs, and only after the
		// collection has been passed to Ensure.
		Run(() => ModernGestures.Ensure(__instance));

		if (!ModernGestures.Known(__0)) return;
	}

	[HarmonyPatch(typeof(BasePlayer), "PreInitShared")]
	[HarmonyPostfix]
	private static void Player(BasePlayer __instance)
	{
		// The gestureList read sits inside the lambda, so a failure while reading it is also
		// caught by Run.
		Run(() => ModernGestures.Ensure(__instance.gestureList));
	}

	[HarmonyPatch(typeof(BasePlayer), "ClientOnEnable")]
	[HarmonyPostfix]
	private static void Enabled(BasePlayer __instance)
	{
		// Run is called from inside Player, so failures here are reported under the name Player
		// and share its single report.
		Player(__instance);
	}

	[HarmonyPatch(typeof(PlayerModel), "Gesture")]
	[HarmonyPrefix]
	private static void World(PlayerModel __instance, GestureConfig __1)
	{
		Run(() => ModernGestures.World(__instance, __1));
	}

	[HarmonyPatch(typeof(ViewModel), "Play", new[] { typeof(string), typeof(int) })]
	[HarmonyPrefix]
	private static void View(ViewModel __instance)
	{
		BasePlayer player = LocalPlayer.Entity;

		// Only Play calls on the local player's gesture view model are handled; every other view
		// model goes straight to the original.
		if (player?.GestureViewModel == __instance)
			Run(() => ModernGestures.View(player));
	}

	[HarmonyPatch(typeof(PlayerModel), "StopGesture")]
	[HarmonyPostfix]
	private static void End(PlayerModel __instance)
	{
		Run(() => ModernGestures.RestoreModel(__instance));
	}

	[HarmonyPatch(typeof(PlayerModel), "OnDisable")]
	[HarmonyPrefix]
	private static void Disable(PlayerModel __instance)
	{
		// Calls End, so failures during disable are reported under End's name.
		End(__instance);
	}

	[HarmonyPatch(typeof(ViewModel), "Clear")]
	[HarmonyPrefix]
	private static void Clear(ViewModel __instance)
	{
		BasePlayer player = LocalPlayer.Entity;

		if (player?.GestureViewModel == __instance)
			Run(() => ModernGestures.RestoreView(player));
	}

	[HarmonyPatch(typeof(PieMenu), "FinishAndOpen")]
	[HarmonyPrefix]
	private static void Menu(PieMenu __instance)
	{
		Run(() => GesturePages.Open(__instance));
	}

	[HarmonyPatch(typeof(PieMenu), "DoPrev")]
	[HarmonyPrefix]
	private static bool Previous(PieMenu __instance)
	{
		// A Harmony prefix that returns false skips the original DoPrev. Menus owned by
		// GesturePages therefore page back by one instead, while all other menus keep their normal
		// behaviour.
		bool focused = GesturePages.Owns(__instance);

		if (focused) Run(() => GesturePages.Change(__instance, -1));

		return !focused;
	}

	[HarmonyPatch(typeof(PieMenu), "DoNext")]
	[HarmonyPrefix]
	private static bool Next(PieMenu __instance)
	{
		bool focused = GesturePages.Owns(__instance);

		// Works like Previous, except that the step passed to Change is computed from the
		// constants.
		if (focused) Run(() => GesturePages.Change(__instance, JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qd9eaff7dd1q1f071q6dc1eaab8qbc9e + JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q6ce717f2d4557b51q7ec8896a6f1f7d % JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qd3eb7a3a93d48c7455e0ebc30caqa0a ^ JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qfq586083023aa7003d7896dq6994acb));

		return !focused;
	}

	[HarmonyPatch(typeof(PieMenu), "Update")]
	[HarmonyPostfix]
	private static void Input(PieMenu __instance)
	{
		// This postfix runs after every Update of every pie menu, so menus not owned by
		// GesturePages return at once.
		if (!GesturePages.Owns(__instance))
			return;

		Run(() =>
		{
			// The key code is picked from constants by a comparison and shifted before the cast.
			// Each checked key calls Change with its own constant step, and only the first key
			// that matches runs in a frame.
			int key = JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q21062c6383ef2f8eq3d8ca890q9e19d > JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_ad7aad6d89d2386152e49340f42642dd
				? JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q5f869c47ba3339bb53ae1cqq7f8e49a
				: JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_fde38304b83623338b8f419072aab83a;

			if (UnityEngine.Input.GetKeyDown((UnityEngine.KeyCode)(key >> JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qfq586083023aa7003d7896dq6994acb)))
				GesturePages.Change(__instance, JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q5ef06dqe49q9ebd1b627e5q0c0a1aed - -JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qq52fac5bq009e1175fa53d36e5c23de + JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qfq586083023aa7003d7896dq6994acb);
			else if (UnityEngine.Input.GetKeyDown((UnityEngine.KeyCode)((JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q0eab4e9f9053f00c5355636e6369bcb ^ JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q1q6bdebca3e1bca0eeq77q872q581cq) << JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qfq586083023aa7003d7896dq6994acb)))
				GesturePages.Change(__instance, JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q5885718ef62747455a4303f17b3f786 - JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_q51q9ac5171qb5c206848ec2a15195q4 % JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_bec27ceb5eb0caf4f2bb17591b0e6559 ^ JALLELIN_ITEMS_ddb35fbdf3fa6c1fd248d57c2d6378c4.JALLELIN_ITEMS_qfq586083023aa7003d7896dq6994acb);

			// Refresh runs on every frame the menu is owned, whether or not a key was pressed.
			GesturePages.Refresh(__instance);
		});
	}

	[HarmonyPatch(typeof(PieMenu), "Close")]
	[HarmonyPrefix]
	private static void Close(PieMenu __instance)
	{
		// As a prefix, this lets GesturePages close its state before the original Close runs.
		// Reset sends Clear here too, so its failures are reported under Close.
		Run(() => GesturePages.Close(__instance));
	}

	[HarmonyPatch(typeof(PieMenu), "Clear")]
	[HarmonyPrefix]
	private static void Reset(PieMenu __instance)
	{
		Close(__instance);
	}

	/// <summary>
	/// Runs one hook's work so that no exception reaches the game; each hook's failure is reported
	/// once.
	/// </summary>
	private static void Run(Action action, [CallerMemberName] string hook = "")
	{
		try
		{
			action();
		}
		catch (Exception error)
		{
			// HashSet.Add returns false for a name already present, so only the first failure per
			// hook name is reported. The name is taken from the calling member, so Enabled reports
			// as Player.
			if (errors.Add(hook)) Plugin.Failure("Gesture " + hook, error);
		}
	}
}
