// Stand-in for Il2CppInterop's runtime types and Il2CppSystem: plain managed objects and collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        private static long lastPointer = 0x1000;

        public IntPtr Pointer { get; internal set; }

        public Il2CppObjectBase() : this(IntPtr.Zero) { }

        public Il2CppObjectBase(IntPtr pointer) =>
            Pointer = pointer != IntPtr.Zero ? pointer : (IntPtr)Interlocked.Add(ref lastPointer, 16);

        /// <summary>
        /// Succeeds only when the managed wrapper already is T; Il2CppInterop checks the native
        /// object's class, so a base wrapper can cast to a derived type.
        /// </summary>
        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppArrayBase<T> : IEnumerable<T>
    {
        internal readonly T[] items;

        protected Il2CppArrayBase(T[] items) => this.items = items;

        public int Length => items.Length;

        public T this[int index] { get => items[index]; set => items[index] = value; }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// This and the conversions from T[] below share one backing array, so writes show on both
        /// sides; Il2CppInterop copies the elements.
        /// </summary>
        public static implicit operator T[](Il2CppArrayBase<T> array) => array?.items;
    }

    public sealed class Il2CppReferenceArray<T> : Il2CppArrayBase<T> where T : Il2CppObjectBase
    {
        public Il2CppReferenceArray(long size) : base(new T[size]) { }

        public Il2CppReferenceArray(T[] items) : base(items) { }

        public static implicit operator Il2CppReferenceArray<T>(T[] items) => items == null ? null : new(items);
    }

    public sealed class Il2CppStructArray<T> : Il2CppArrayBase<T> where T : unmanaged
    {
        public Il2CppStructArray(T[] items) : base(items) { }

        public static implicit operator Il2CppStructArray<T>(T[] items) => items == null ? null : new(items);
    }
}

namespace Il2CppSystem
{
    public class Object : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase
    {
        public Object() { }

        public Object(IntPtr pointer) : base(pointer) { }
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public sealed class Dictionary<TKey, TValue> : Object, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly System.Collections.Generic.Dictionary<TKey, TValue> map = new();

        public int Count => map.Count;

        public TValue this[TKey key] { get => map[key]; set => map[key] = value; }

        public bool ContainsKey(TKey key) => map.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => map.TryGetValue(key, out value);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => map.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => map.GetEnumerator();
    }

    public sealed class List<T> : Object, IEnumerable<T>
    {
        private readonly System.Collections.Generic.List<T> items = new();

        public void Add(T item) => items.Add(item);

        public bool Remove(T item) => items.Remove(item);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
