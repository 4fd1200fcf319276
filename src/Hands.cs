namespace JalleLin
{
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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

/// <summary>
/// A second Register for the same weapon restores the first record before reading the flags, so
/// the saved flags are never the ones Sync set.
/// </summary>
internal static void Register(HeldEntity held, GameObject model)
{
if (models.TryGetValue(held.GetInstanceID(), out var old)) Restore(old);
var native = held.GetComponentsInChildren<Renderer>(true).Where(r => !r.transform.IsChildOf(model.transform)).ToArray();
var state = models[held.GetInstanceID()] = new State { Held = held, Model = model, Root = held.transform, Native = native, Forced = native.Select(r => r.forceRenderingOff).ToArray() };
Sync(state);
}

/// <summary>The entity shows unless the game has disabled it.</summary>
static void Sync(State state)
{
var visible = state.Held && !state.Held.HasFlag(BaseEntity.Flags.Disabled);
state.Visible = visible;
if (state.Model) state.Model.SetActive(visible);
if (!visible) Restore(state);
else if (!state.Suppressed)
{
state.Suppressed = true;
foreach (var renderer in state.Native) if (renderer) renderer.forceRenderingOff = true;
}
}

internal static void Queue(HeldEntity held)
{
if (held && queued.Add(held.GetInstanceID())) pending.Enqueue((held, Time.time));
}

internal static void Tick()
{
while (pending.Count > 0 && pending.Peek().time < Time.time)
{
var held = pending.Dequeue().held;
// Forget takes an entity out of queued, so a forgotten one is not mounted here.
if (queued.Remove(held.GetInstanceID()) && held) Glass.Held(held);
}
expired.Clear();
foreach (var (id, state) in models) if (!state.Held) expired.Add(id);
foreach (var id in expired) Forget(models[id].Held);
}

/// <summary>
/// Keeps a copy of the first pose seen until Forget, since the game may change the same object.
/// </summary>
internal static void Prepare(HeldEntity held)
{
var pose = held.holsterInfo;
if (pose != null) poses.TryAdd(held.GetInstanceID(), new HeldEntity.HolsterInfo { holsterOffset = pose.holsterOffset, holsterRotationOffset = pose.holsterRotationOffset });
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
