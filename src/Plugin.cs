/*
 * Starts a BepInEx IL2CPP plugin that applies every Harmony patch in its assembly and adds a Run
 * component, publishing its instance and config through static fields. Note appends UTC-stamped
 * lines to a log file, and Failure sends errors to both logs.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;

namespace JalleLin;

[BepInPlugin("net.shock.items.melbetix", "JalleLin Items by Melbetix", "1.0.12")]
public sealed class Plugin : BasePlugin
{
  internal static ConfigFile Settings;
  internal static Plugin Instance;

  private Harmony hooks;

  internal static void Note(string message)
  {
    // Any write failure is swallowed, so logging never throws.
    try
    {
      var path = Path.Combine(Paths.BepInExRootPath, "SRItems.log");
      File.AppendAllText(path, DateTime.UtcNow.ToString("o") + " " + message + Environment.NewLine);
    }
    catch
    {
    }
  }

  internal static void Failure(string stage, Exception ex)
  {
    // Needs Instance, which only Load sets.
    Instance.Log.LogError(stage + ": " + ex?.ToString());
    Note(stage + ": " + ex?.ToString());
  }

  public override void Load()
  {
    Instance = this;
    Settings = Config;
    Note("JalleLin Items 1.0.12 starting");
    hooks = new Harmony("net.shock.items.melbetix");

    try
    {
      hooks.PatchAll(typeof(Plugin).Assembly);
      AddComponent<Run>();
    }
    catch
    {
      // Removes any patches already applied before rethrowing.
      hooks.UnpatchSelf();
      throw;
    }
  }

  public override bool Unload()
  {
    return base.Unload();
  }

}
