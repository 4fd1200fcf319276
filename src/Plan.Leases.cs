/*
 * Swaps a planner's view model to a custom prefab and later undoes the swap, keeping one lease per
 * planner keyed by its instance ID. Prepare records the original view model, prefab, camera mode
 * and each child renderer's forceRenderingOff flag before changing them. Apply records the spawned
 * view in the leases and Show then hides the world renderers. Clear restores only the renderer
 * flags, while Forget restores everything and drops the lease.
 */
using UnityEngine;

namespace JalleLin;

internal static partial class Plan {
	internal static void Clear(ViewModel vm) {
		if (!Owns(vm)) return;

		// Prefab and camera stay swapped here; only the instance and the renderer flags are reset.
		foreach (var lease in leases.Values) {
			if (lease.View != vm) continue;
			Retire(lease.Instance);
			lease.Instance = null!;
			for (var i = 0; i < lease.World.Length; i++) {
				if (lease.World[i] != null) lease.World[i].forceRenderingOff = lease.Forced[i];
			}
		}
		Retire(vm.field_Public_BaseViewModel_0);
	}

	/// <summary>
	/// Each lease ends up holding view if it belongs to vm and null otherwise; only instances other
	/// than view go to Retire, so the shared view is kept.
	/// </summary>
	private static void Track(ViewModel vm, BaseViewModel view) {
		foreach (var lease in leases.Values) {
			if (lease.Instance != view) Retire(lease.Instance);
			lease.Instance = lease.View == vm ? view : null!;
		}
	}

	internal static void Prepare(Planner planner) {
		var vm = planner.field_Private_ViewModel_0 ?? planner.GetComponent<ViewModel>();
		if (viewPrefab == null || vm == null) return;
		var id = planner.GetInstanceID();
		// Originals are captured only on the first call, since a second call would record the
		// already swapped prefab and FirstPerson camera.
		if (!leases.ContainsKey(id)) {
			var renderers = planner.GetComponentsInChildren<Renderer>(true);
			leases[id] = new Lease {
				Held = planner, View = vm, Original = planner.field_Private_ViewModel_0, Prefab = vm.viewModelPrefab,
				Camera = planner.HeldCameraMode, World = renderers, Forced = System.Array.ConvertAll(renderers, r => r.forceRenderingOff)
			};
		}
		// Also a planner spawned before Install changed its prefab gets the custom view.
		planner.field_Private_ViewModel_0 = vm;
		vm.viewModelPrefab = viewPrefab;
		planner.HeldCameraMode = BasePlayer.CameraMode.FirstPerson;
	}

	internal static void Show(Planner planner) {
		// Renderers are hidden only after Apply has given the lease an instance.
		if (!leases.TryGetValue(planner.GetInstanceID(), out var lease) || lease.Instance == null) return;
		foreach (var renderer in lease.World) {
			if (renderer != null) renderer.forceRenderingOff = true;
		}
	}

	internal static void BeforeDeploy(ViewModel vm, BaseEntity entity) {
		foreach (var lease in leases.Values) {
			// The lease of the entity being deployed keeps its instance.
			if (lease.View != vm || lease.Held == entity) continue;
			Retire(lease.Instance);
			lease.Instance = null!;
		}
	}

	internal static void Apply(ViewModel vm, BaseEntity entity) {
		var planner = entity?.TryCast<Planner>();
		var view = vm.field_Public_BaseViewModel_0;
		if (planner == null || view == null || !leases.TryGetValue(planner.GetInstanceID(), out var lease)) return;
		Track(vm, view);
		Draw(view);
		Cache(view);
		var animator = view.GetComponentInChildren<Animator>(true);
		if (animator != null) animator.runtimeAnimatorController = controller;
		// Logged once per lease because Traced stays true.
		if (!lease.Traced) Plugin.Note("Planner view drawn from " + view.name);
		lease.Traced = true;
	}

	internal static void Forget(Planner planner) {
		if (!leases.Remove(planner.GetInstanceID(), out var lease)) return;
		Retire(lease.Instance);
		if (lease.View != null) lease.View.viewModelPrefab = lease.Prefab;
		// A destroyed planner keeps nothing to put back.
		if (planner != null) {
			planner.field_Private_ViewModel_0 = lease.Original;
			planner.HeldCameraMode = lease.Camera;
		}
		// Forced was built in the same order as World, so index i restores each renderer's own
		// flag.
		for (var i = 0; i < lease.World.Length; i++) {
			if (lease.World[i] != null) lease.World[i].forceRenderingOff = lease.Forced[i];
		}
	}
}
