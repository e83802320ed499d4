// Part of the player: a new start of the game in the same process. The static fields of the game
// and the stand-ins are put back to the values they had before the first start, and the static
// collections that were empty then are emptied, as a new process would have them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Example
{
    static class Statics
    {
        static List<KeyValuePair<FieldInfo, object>> saved;
        static List<object> emptyCollections;

        public static void Restore()
        {
            if (saved == null)
            {
                Assembly[] assemblies = { typeof(PlayerController).Assembly, typeof(UnityEngine.Object).Assembly };
                FieldInfo[] fields = assemblies.SelectMany(a => a.GetTypes())
                    .Where(t => !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral).ToArray();
                saved = fields.Where(f => !f.IsInitOnly).Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
                emptyCollections = fields.Where(f => f.IsInitOnly).Select(f => f.GetValue(null))
                    .Where(v => v != null && !(v is Array) && v.GetType().GetMethod("Clear", Type.EmptyTypes) != null
                                && v.GetType().GetProperty("Count")?.GetValue(v) is int n && n == 0)
                    .ToList();
                return;
            }
            foreach (KeyValuePair<FieldInfo, object> field in saved) field.Key.SetValue(null, field.Value);
            foreach (object collection in emptyCollections) collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
        }
    }
}
