// Part of the player: a new start of the game in the same process. The static fields of the game
// and the stand-ins are put back to the values they had before the first start, as a new process
// would have them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Example
{
    static class Statics
    {
        static List<KeyValuePair<FieldInfo, object>> saved;

        public static void Restore()
        {
            Assembly[] assemblies = { typeof(PlayerController).Assembly, typeof(UnityEngine.Object).Assembly };
            if (saved == null)
            {
                saved = assemblies.SelectMany(a => a.GetTypes())
                    .Where(t => !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)))
                    .ToList();
                return;
            }
            foreach (KeyValuePair<FieldInfo, object> field in saved) field.Key.SetValue(null, field.Value);
        }
    }
}
