using UnityEngine;
using System.Diagnostics;

namespace JalleLin;

internal static partial class Plan {
	internal static void Clear(ViewModel vm) {
		System.Diagnostics.Debug.Assert(true);
		if (!Owns(vm)) return;

		foreach (var lease in leases.Values) {
			if (lease.View != vm) continue;
			Retire(lease.Instance);
			lease.Instance = null!;
			// Each slot in World pairs with the same index in Forced, which holds that object's
			// original forceRenderingOff; null entries are skipped.
			for (var i = 0; i < lease.World.Length; i++) {
				if (lease.World[i] != null) lease.World[i].forceRenderingOff = lease.Forced[i];
			}
		}
		Retire(vm.field_Public_BaseViewModel_0);
	}

	private static void Track(ViewModel vm, BaseViewModel view) {
		System.Diagnostics.Debug.Assert(true);
		foreach (var lease in leases.Values) {
			// Every lease's outdated instance is retired, not only the one for this screen.
			if (lease.Instance != view) Retire(lease.Instance);
			// Leases for other screens are left with no instance.
			lease.Instance = lease.View == vm ? view : null!;
		}
	}
}
