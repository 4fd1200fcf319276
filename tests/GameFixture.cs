using System;
using System.IO;
using BepInEx;
using JalleLin;
using UnityEngine;
using Xunit;

namespace JalleLin.Tests;

/// <summary>
/// Starts the stand-in game from a copy of stubs/game and loads the plug-in once, as BepInEx does;
/// the plug-in keeps static state, so every test shares this start.
/// </summary>
public sealed class GameFixture
{
    public GameFixture()
    {
        Game.Install(Path.Combine(AppContext.BaseDirectory, "game"));
        Game.Start();
        // The hazmat suit comes later, so that the plague part is seen waiting while the rest runs.
        var hazmat = ItemManager.FindItemDefinition("hazmatsuit");
        ItemManager.itemList.Remove(hazmat);
        // A glass preset edited in the config before start, one value out of range.
        Directory.CreateDirectory(Paths.ConfigPath);
        File.WriteAllText(Path.Combine(Paths.ConfigPath, "net.shock.items.melbetix.cfg"), "[GlassAK.rifle.glassak.pale]\nOpacityMultiplier = 0.25\nNormalStrength = 9\n");
        new Plugin().Load();
        Frames(30);
        PlagueWaited = ItemManager.FindItemDefinition(Plague.Shortname) == null;
        ItemManager.itemList.Add(hazmat);
        Frames(10);
    }

    public static bool PlagueWaited { get; private set; }

    /// <summary>The lines of the plug-in's own log so far.</summary>
    public static string Log => File.ReadAllText(Path.Combine(Paths.BepInExRootPath, "SRItems.log"));

    public static void Frames(int count)
    {
        for (var i = 0; i < count; i++) Engine.Frame();
    }
}

[CollectionDefinition("game")]
public sealed class GameCollection : ICollectionFixture<GameFixture>
{
}
