namespace JalleLin
{
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

static partial class Hands
{
internal const string Author = "Robin Example", Stamp = "RobinExampleMark";
static readonly Dictionary<int, State> models;
static readonly Dictionary<int, HeldEntity.HolsterInfo> poses;
static readonly Queue<(HeldEntity held, float time)> pending;
static readonly HashSet<int> queued;
static readonly List<int> expired;

sealed class State
{
internal HeldEntity Held;
internal GameObject Model;
internal Renderer[] Native = Array.Empty<Renderer>();
internal Transform Root;
internal bool[] Forced = Array.Empty<bool>();
internal bool Suppressed;
internal bool? Visible;
internal bool Posed;
internal Vector3 Position, Scale;
internal Quaternion Rotation;
}

static void Restore(State state)
{
// Clearing Suppressed first makes a second Restore a no-op, so Forget can call it on any state.
if (state.Suppressed)
{
state.Suppressed = false;
// Writes back the flag saved per renderer; Forced must be at least as long as Native, and
// destroyed renderers are skipped.
for (int i = 0; i < state.Native.Length; i++) if (state.Native[i]) state.Native[i].forceRenderingOff = state.Forced[i];
}
}

internal static void Changed(BaseEntity entity)
{
if (!models.TryGetValue(entity.GetInstanceID(), out var state)) return;
Sync(state);
}

internal static void Forget(HeldEntity held)
{
// The saved holster pose is put back even when no model record exists for this weapon.
if (poses.Remove(held.GetInstanceID(), out var pose)) held.holsterInfo = pose;
queued.Remove(held.GetInstanceID());
if (!models.Remove(held.GetInstanceID(), out var state)) return;
Restore(state);
if (!state.Model) return;
// Deactivated before Destroy so it is hidden at once, since Destroy only takes effect at the end
// of the frame.
state.Model.SetActive(false);
UnityEngine.Object.Destroy(state.Model);
}

static Hands()
{
models = new();
poses = new();
pending = new();
queued = new();
expired = new();
}
}
}
