/*
 * Fills shared static tables from an already-open asset bundle: audio clips keyed by name,
 * bullet-feed animation clips keyed by consecutive index, and view and world glass materials for
 * each variant. Loaded assets are passed to PinAsset before they are stored. Nothing changes when
 * _bundle is null.
 */
using System.IO;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static void LoadBundleAssets()
        {
            if (_bundle == null)
            {
                return;
            }

            var audioClips = _bundle.LoadAllAssets<AudioClip>();

            if (audioClips != null)
            {
                for (var i = 0; i < audioClips.Length; i++)
                {
                    var audioClip = audioClips[i];

                    if (audioClip == null)
                    {
                        continue;
                    }

                    PinAsset(audioClip);

                    Sounds[audioClip.name] = audioClip;

                    // Also stores the clip under its name without extension, so "shot.wav" is
                    // found as both "shot.wav" and "shot". Clips whose names share a key overwrite
                    // each other, and the later one wins.
                    Sounds[Path.GetFileNameWithoutExtension(audioClip.name)] = audioClip;
                }
            }

            // Clearing is required because the stop check below compares index with Count, and any
            // leftover entries would push loading past the first missing file.
            BulletFeedClips.Clear();

            var index = 0;

            bool done;

            do
            {
                var bulletFeedClip = _bundle.LoadAsset<AnimationClip>($"assets/glassak/viewmodel/bulletfed_{index:00}.anim");

                if (bulletFeedClip != null)
                {
                    PinAsset(bulletFeedClip);

                    BulletFeedClips[index] = bulletFeedClip;
                }

                // Stops at the first missing index, since a miss leaves Count equal to index. With
                // files 00, 01 and 02 present, three clips load and the check at index = 3 (Count
                // 3) ends the loop. Keys therefore stay contiguous from 0.
                done = index > BulletFeedClips.Count - 1;

                index++;
            }
            while (!done);

            var materials = _bundle.LoadAllAssets<Material>();

            if (materials != null)
            {
                for (var m = 0; m < materials.Length; m++)
                {
                    PinAsset(materials[m]);
                }
            }

            // These unsuffixed materials are the fallbacks for variants that have no suffixed
            // material of their own. If the fallback is also missing, that variant gets no entry
            // in the table.
            var defaultViewMaterial = FindMaterial(materials, "v_ar_glass_transp");

            var defaultWorldMaterial = FindMaterial(materials, "w_ar_glass_transp");

            foreach (var glassVariant in Variants)
            {
                var viewModelGlassMaterial = FindMaterial(materials, "v_ar_glass_transp" + glassVariant.Suffix) ?? defaultViewMaterial;

                var worldModelGlassMaterial = FindMaterial(materials, "w_ar_glass_transp" + glassVariant.Suffix) ?? defaultWorldMaterial;

                if (viewModelGlassMaterial != null)
                {
                    // Keyed by Shortname, so two variants with the same Shortname overwrite each
                    // other, and the last one in Variants wins.
                    ViewMaterials[glassVariant.Shortname] = MakeGlassMaterial(viewModelGlassMaterial, "VM_" + glassVariant.Shortname, glassVariant);
                }

                if (worldModelGlassMaterial != null)
                {
                    WorldMaterials[glassVariant.Shortname] = MakeGlassMaterial(worldModelGlassMaterial, "WM_" + glassVariant.Shortname, glassVariant);
                }
            }
        }
    }
}
