using System.IO;
using UnityEngine;

namespace JalleLin
{
    internal static partial class Glass
    {
        private static void LoadBundleAssets()
        {
            var audioClips = default(AudioClip[]);

            var materials = default(Material[]);

            var defaultViewMaterial = default(Material);

            var defaultWorldMaterial = default(Material);

            // Without a bundle, nothing is loaded and the existing sounds, clips and materials are
            // left as they were.
            var flag = Glass._bundle == null;

            if (flag)
            {
                return;
            }

            audioClips = Glass._bundle.LoadAllAssets<AudioClip>();

            var flag2 = audioClips != null;

            if (flag2)
            {
                var array = audioClips;

                for (var num = 0; num < array.Length; num++)
                {
                    var audioClip = array[num];

                    var flag3 = audioClip == null;

                    if (flag3)
                    {
                        continue;
                    }

                    Glass.PinAsset(audioClip);

                    Glass.Sounds[audioClip.name] = audioClip;

                    // Each clip is stored under both its raw name and its extension-stripped name.
                    // A later clip with the same key overwrites the earlier one.
                    Glass.Sounds[Path.GetFileNameWithoutExtension(audioClip.name)] = audioClip;
                }
            }

            // Cleared first so Count reflects only this pass, which the loop's stop test relies
            // on.
            Glass.BulletFeedClips.Clear();

            var num2 = 0;

            var bulletFeedClip = default(AnimationClip);

            bool flag5;

            do
            {
                // The :00 format pads to two digits, so index 7 becomes "bulletfed_07".
                var text = $"assets/glassak/viewmodel/bulletfed_{num2:00}.anim";

                bulletFeedClip = Glass._bundle.LoadAsset<AnimationClip>(text);

                var flag6 = bulletFeedClip == null;

                if (!flag6)
                {
                    Glass.PinAsset(bulletFeedClip);

                    Glass.BulletFeedClips[num2] = bulletFeedClip;
                }

                // Stops at the first missing index, since a miss leaves Count equal to num2. With
                // files 00, 01 and 02 present, three clips load and the check at num2 = 3 (Count
                // 3) ends the loop. Keys therefore stay contiguous from 0.
                flag5 = num2 > Glass.BulletFeedClips.Count - 1 ? true : false;

                num2++;
            }
            while (!flag5);

            materials = Glass._bundle.LoadAllAssets<Material>();

            var array2 = materials;

            if (array2 != null)
            {
                for (var m = 0; m < array2.Length; m++)
                {
                    var material = array2[m];

                    Glass.PinAsset(material);
                }
            }

            defaultViewMaterial = Glass.FindMaterial(materials, "v_ar_glass_transp");

            defaultWorldMaterial = Glass.FindMaterial(materials, "w_ar_glass_transp");

            foreach (var glassVariant in Glass.Variants)
            {
                // If neither the variant material nor the base material exists, that variant gets
                // no entry. A repeated Shortname overwrites the earlier entry.
                var viewModelGlassMaterial = (Glass.FindMaterial(materials, "v_ar_glass_transp" + glassVariant.Suffix) ?? defaultViewMaterial);

                var worldModelGlassMaterial = (Glass.FindMaterial(materials, "w_ar_glass_transp" + glassVariant.Suffix) ?? defaultWorldMaterial);

                var flag7 = viewModelGlassMaterial != null;

                if (flag7)
                {
                    Glass.ViewMaterials[glassVariant.Shortname] = Glass.MakeGlassMaterial(viewModelGlassMaterial, "VM_" + glassVariant.Shortname, glassVariant);
                }

                var flag8 = worldModelGlassMaterial != null;

                if (flag8)
                {
                    Glass.WorldMaterials[glassVariant.Shortname] = Glass.MakeGlassMaterial(worldModelGlassMaterial, "WM_" + glassVariant.Shortname, glassVariant);
                }
            }
        }
    }
}
