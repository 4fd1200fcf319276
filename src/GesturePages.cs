/*
 * Tracks a single pie menu at a time in static fields, matching instances by native pointer rather
 * than by reference. Open captures a menu only if one of its options carries a custom gesture
 * icon, then splits its options into pages. Change steps through those pages and Show swaps the
 * page's options into the menu. Close releases the menu, and Refresh keeps the three labels'
 * visibility in step. Change does nothing until Open has captured a menu with more than one page.
 */
using System;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using TMPro;
using UnityEngine;

namespace JalleLin;

/// <summary>
/// Paginates the gesture pie menu: each page holds its own set of options, a label shows the
/// current page out of the total, and page changes wrap around in both directions.
/// </summary>
internal static partial class GesturePages
{
    internal static bool Owns(PieMenu instance)
    {
        // A menu whose options fit on one page is not treated as paged, so Change ignores it.
        return menu != null && instance.Pointer == menu.Pointer && pages.Length > 1;
    }

    // At most one page change per frame.
    internal static void Change(PieMenu instance, int direction)
    {
        if (!Owns(instance))
        {
            return;
        }
        // A second Change call in the same frame is dropped.
        if (lastFrame == Time.frameCount)
        {
            return;
        }
        lastFrame = Time.frameCount;
        // Adding Length keeps a step of -1 non-negative: with 3 pages on page 0, (0 - 1 + 3) % 3 =
        // 2 wraps to the last page.
        page = (page + direction + pages.Length) % pages.Length;
        Show();
    }

    private static void Show()
    {
        if (menu == null)
        {
            return;
        }
        if (pages.Length == 0)
        {
            return;
        }
        menu.options = new Il2CppReferenceArray<PieMenu.MenuOption>(pages[page]);
        // Stored option references are cleared so nothing set for the previous page's array
        // remains when Rebuild and SetDefaultOption run.
        menu.field_Private_MenuOption_0 = null!;
        menu.field_Internal_MenuOption_0 = null!;
        menu.defaultOption = null!;
        menu.Rebuild();
        menu.SetDefaultOption();
        if (pageLabel != null)
        {
            // Shown one-based, so index 1 of 3 pages reads "2/3".
            pageLabel.text = $"{page + 1}/{pages.Length}";
        }
        Refresh(menu);
    }

    internal static void Open(PieMenu instance)
    {
        // Only the gesture menu holds options with these gestures' icons.
        if (!instance.options.Any(IsCustom))
        {
            return;
        }
        menu = instance;
        pages = GesturePageLayout.Create(instance.options, IsCustom);
        page = 0;
        // The labels are made once, and menu must already be assigned because Label parents them
        // to it.
        if (pageLabel == null)
        {
            previousLabel = Label("Previous", "<");
            nextLabel = Label("Next", ">");
            pageLabel = Label("Page", "");
        }
        Show();
    }

    internal static void Close(PieMenu instance)
    {
        if (menu == null || instance.Pointer != menu.Pointer)
        {
            return;
        }
        menu = null;
        // Empty pages make Owns false, and the Refresh call then hides all three labels.
        pages = Array.Empty<PieMenu.MenuOption[]>();
        Refresh(instance);
    }

    internal static void Refresh(PieMenu instance)
    {
        if (pageLabel == null)
        {
            return;
        }
        // The arrows need more than one page, but the page label shows for any tracked menu, even
        // at "1/1".
        bool paged = Owns(instance);
        previousLabel.gameObject.SetActive(paged);
        nextLabel.gameObject.SetActive(paged);
        pageLabel.gameObject.SetActive(menu != null && instance.Pointer == menu.Pointer);
    }

    private static bool IsCustom(PieMenu.MenuOption option) => ModernGestures.ForIcon(option.sprite) != null;

    private static TextMeshProUGUI Label(string name, string text)
    {
        var label = new GameObject(name).AddComponent<TextMeshProUGUI>();
        label.transform.SetParent(menu.transform, false);
        label.text = text;
        return label;
    }

    private static PieMenu menu;
    private static PieMenu.MenuOption[][] pages = Array.Empty<PieMenu.MenuOption[]>();
    private static int page;
    /// <summary>
    /// Starts at -1 so the very first Change is never blocked.
    /// </summary>
    private static int lastFrame = -1;
    private static TextMeshProUGUI previousLabel;
    private static TextMeshProUGUI nextLabel;
    private static TextMeshProUGUI pageLabel;
}
