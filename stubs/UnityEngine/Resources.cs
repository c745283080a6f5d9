// Stand-in for UnityEngine.Resources: reads the folder "Resources" beside the assemblies (the build copies src/Assets/Resources).
// .prefab → GameObject template (JSON, see Prefab.cs; a template is never live: Instantiate makes the live copy),
// .asset → ScriptableObject, .txt/.json/.bytes/.xml/.csv → TextAsset. Art is not shipped: a Sprite, Texture, AudioClip
// or Font asked for and not found is a blank placeholder named after the last path segment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly Type[] s_Placeholders = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(AudioClip), typeof(Font), typeof(Material) };

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			var type = systemTypeInstance ?? typeof(Object);
			var file = FindFile(path, type);
			if (file != null)
			{
				var o = LoadFile(path, file);
				if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				return type.IsInstanceOfType(o) ? o : null;
			}
			var ph = s_Placeholders.FirstOrDefault(t => type.IsAssignableFrom(t) && type != typeof(Object));
			if (ph == null) return null;
			var key = type.Name + ":" + path;
			if (!s_Cache.TryGetValue(key, out var p))
			{
				p = (Object)Activator.CreateInstance(ph);
				p.name = path.Substring(path.LastIndexOf('/') + 1);
				p.m_IsAsset = true;
				s_Cache[key] = p;
			}
			return p;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			var dir = Path.Combine(Root, path);
			IEnumerable<string> files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : new string[0];
			var paths = files.Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
				.Concat(FindFile(path, systemTypeInstance) != null ? new[] { path } : new string[0])
				.Distinct().OrderBy(p => p, StringComparer.Ordinal);
			var r = new List<Object>();
			foreach (var p in paths) { var file = FindFile(p, systemTypeInstance); if (file != null) { var o = Load(p, systemTypeInstance); if (o != null) r.Add(o); } }
			return r.ToArray();
		}

		public static Object GetBuiltinResource(Type type, string path) { return Load("Builtin/" + Path.GetFileNameWithoutExtension(path), type); }

		internal static void ClearCache() { s_Cache.Clear(); }
		internal static void Cache(string file, Object o) { s_Cache["file:" + file] = o; }

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		// The file for path that can give an object of type: a prefab for GameObjects and components, an .asset for
		// ScriptableObjects, a text file for TextAssets; for Object, the first of these.
		static string FindFile(string path, Type type)
		{
			var full = Path.Combine(Root, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var name = Path.GetFileName(full);
			var files = Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)).ToArray();
			Func<Func<string, bool>, string> pick = ok => files.FirstOrDefault(f => ok(Path.GetExtension(f).ToLowerInvariant()));
			bool any = type == typeof(Object);
			if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) { var f = pick(e => e == ".prefab"); if (f != null) return f; }
			if (any || typeof(ScriptableObject).IsAssignableFrom(type)) { var f = pick(e => e == ".asset"); if (f != null) return f; }
			if (any || type == typeof(TextAsset)) { var f = pick(e => s_TextExt.Contains(e)); if (f != null) return f; }
			return null;
		}

		static Object LoadFile(string path, string file)
		{
			if (s_Cache.TryGetValue("file:" + file, out var o)) return o;
			var ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".prefab") o = Prefab.LoadPrefab(path, file);        // caches itself before its fields are set (prefabs may refer to each other)
			else if (ext == ".asset") o = Prefab.LoadAsset(path, file);
			else o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file), m_IsAsset = true };
			s_Cache["file:" + file] = o;
			return o;
		}
	}
}
