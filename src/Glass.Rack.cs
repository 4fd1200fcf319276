/*
 * Replaces a rack display item's look with a copy of a shared static model for glass items, then
 * turns it to the item's rotation and applies the item variant's material; any missing input or
 * lookup ends the call early.
 */
using UnityEngine;

namespace JalleLin {
    internal static partial class Glass {
        internal static void ApplyRackModel(Transform displayItem, ItemDefinition itemDef, bool setSkin, ObjectPublicIt1PlGC1SiItInTrVeUnique slot, int gridIndex, int rotation) {
			if (displayItem == null) {
				return;
			}
			if (itemDef == null) {
				return;
			}
			GameObject prefab = _worldStaticPrefab;
			if (prefab == null) {
				return;
			}
			if (!ByItemId.TryGetValue(itemDef.itemid, out GlassVariant variant)) {
				return;
			}
			// A preview material is fetched only when no skin is set or no slot is given.
			bool usePreview = !setSkin || slot == null;
			Material previewMaterial = usePreview ? GetRackPreviewMaterial(displayItem) : null;
			Transform marker = FindDeep(displayItem, MarkerName);
			Transform anchor = FindNativeModelAnchor(displayItem, marker);
			Material sourceMaterial;
			// The opaque source material comes from the anchor's renderers when an anchor is
			// found, otherwise from the whole display item.
			if (anchor != null) {
				sourceMaterial = FindOpaqueMaterial(anchor.GetComponentsInChildren<Renderer>(includeInactive: true));
			} else {
				sourceMaterial = FindOpaqueMaterial(displayItem.GetComponentsInChildren<Renderer>(includeInactive: true));
			}
			Transform model = MountStaticModel(displayItem, prefab, anchor, true);
			if (model == null) {
				return;
			}
			ApplyRackOrientation(displayItem, model);
			// When no world material exists for the shortname, the view material is used.
			if (!WorldMaterials.TryGetValue(variant.Shortname, out Material worldMaterial)) {
				ViewMaterials.TryGetValue(variant.Shortname, out worldMaterial);
			}
			ApplyStaticMaterials(model, worldMaterial, previewMaterial, sourceMaterial);
		}

		/// <summary>Turns the model about its bounds' centre, so the centring of the mount stays.</summary>
		private static void ApplyRackOrientation(Transform displayItem, Transform model) {
			bool centred = TryGetCustomRendererBounds(model, out Bounds before);
			model.rotation = displayItem.rotation;
			if (centred && TryGetCustomRendererBounds(model, out Bounds after)) {
				// A centre drifting from (0,1,0) to (0.2,1,0) moves the model by (-0.2,0,0).
				model.position += before.center - after.center;
			}
		}
    }
}
