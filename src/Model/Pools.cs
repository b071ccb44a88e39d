/*
 * Hands out empty Dictionary and List instances from per-type stacks so temporary collections get
 * reused. Callers take one with GetDict or GetList and hand it back with Release, which empties it
 * first. Arrays are not stacked: GetArray always allocates, and Release only zeroes the elements.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 临时集合的对象池：用完 Release 后清空并复用
    /// </summary>
    public static class Pools
    {
        /// <summary>
        /// A generic static class gives each closed type T its own Stack, so List&lt;int&gt; and
        /// List&lt;string&gt; never share instances.
        /// </summary>
        private static class Holder<T> where T : class
        {
            public static readonly Stack<T> Items = new Stack<T>();
        }

        private static T Get<T>() where T : class, new()
        {
            // The stack itself is the lock object, so concurrent Get and Put for the same T run
            // one at a time.
            lock (Holder<T>.Items)
            {
                return Holder<T>.Items.Count > 0 ? Holder<T>.Items.Pop() : new T();
            }
        }

        private static void Put<T>(T item) where T : class
        {
            lock (Holder<T>.Items)
            {
                Holder<T>.Items.Push(item);
            }
        }

        public static Dictionary<K, V> GetDict<K, V>() => Get<Dictionary<K, V>>();

        public static List<T> GetList<T>() => Get<List<T>>();

        public static T[] GetArray<T>(int length)
        {
            return new T[length];
        }

        public static void Release<K, V>(Dictionary<K, V> dict)
        {
            if (dict == null)
            {
                return;
            }
            // Clearing before pushing keeps the rule that a pooled collection is empty when Get
            // returns it.
            dict.Clear();
            Put(dict);
        }

        public static void Release<T>(List<T> list)
        {
            if (list == null)
            {
                return;
            }
            list.Clear();
            Put(list);
        }

        public static void Release<T>(T[] array)
        {
            if (array == null)
            {
                return;
            }
            Array.Clear(array, 0, array.Length);
        }
    }
}
