/*
 * Loads a JSON table from Resources into typed rows and indexes them by ID. Every static member
 * answers from the last Load for that row type, and nothing can be read before that Load.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SolroVio
{
    /// <summary>
    /// Static fields belong to each closed generic type, so Preset&lt;LevelPreset&gt; and
    /// Preset&lt;ItemPreset&gt; keep separate tables.
    /// </summary>
    public abstract class Preset<T> where T : Preset<T>
    {
        protected static Dictionary<int, T> dictID = new Dictionary<int, T>();

        public int ID;

        protected static T[] data;

        /// <summary>
        /// Throws a NullReferenceException before the first Load, because data is still null.
        /// </summary>
        public static int Length { get { return data.Length; } }

        /// <summary>
        /// Resources.Load returns null for a missing asset, and the next line then throws. Unknown
        /// JSON members and null values are ignored during deserialization. A repeated ID makes
        /// Dictionary.Add throw.
        /// </summary>
        public static void Load(string path)
        {
            var textAsset = Resources.Load<TextAsset>(path);
            string json = textAsset.text;
            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            data = JsonConvert.DeserializeObject<T[]>(json, settings);

            dictID.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                dictID.Add(data[i].ID, data[i]);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public static T Find(int ID)
        {
            T outItem = null;

            dictID.TryGetValue(ID, out outItem);

            return outItem;
        }

        /// <summary>
        /// Walks the dictionary, so it sees the same rows as Find.
        /// </summary>
        public static List<T> FindAll(Predicate<T> match)
        {
            var findAll = new List<T>();
            foreach (var item in dictID)
            {
                if (match(item.Value))
                    findAll.Add(item.Value);
            }

            return findAll;
        }

        public static List<T> GetAll()
        {
            var getAll = new List<T>();
            foreach (var item in dictID)
            {
                getAll.Add(item.Value);
            }

            return getAll;
        }

        /// <summary>
        /// Uses reflection to list each public field as name:value on its own line.
        /// </summary>
        public override string ToString()
        {
            var fields = GetType().GetFields();
            string output = string.Empty;
            for (int i = 0; i < fields.Length; i++)
            {
                output += fields[i].Name + ":" + fields[i].GetValue(this) + "\n";
            }
            return output;
        }

    }
}
