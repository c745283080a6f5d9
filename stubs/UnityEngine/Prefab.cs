// Stand-in for Unity's prefab and asset serialization: reads the JSON form of DESIGN.md ("Prefabs: the plainest working form")
// into a template GameObject (never live), .asset files into ScriptableObjects, and makes the deep copies of Instantiate.
//   prefab: { "name", "tag"?, "layer"? (name or number), "active"? (default true),
//             "components": [ { "type", "enabled"?, "fields": { ... } } ], "children": [ ... ] }
//   asset:  { "type", "fields": { ... } }
// Field values: numbers, strings, booleans, enums (name or number), [x,y(,z,w)] / [r,g,b,a] for vectors, rects and colours
// (any struct constructor taking that many values), { ... } for a [Serializable] class or struct, lists for arrays and List<T>;
// a reference is a path inside the prefab ("" = the root, "A/B" = a descendant: its GameObject, Transform or component of the
// field's type), { "prefab": "Path" } for another prefab asset, { "asset": "Path" } for anything Resources loads.
// A field may be public or [SerializeField] private, also in base classes; a settable property is accepted too (Transform's
// localPosition/localScale, engine components). An unknown type or field throws, naming the prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Prefab
	{
		const BindingFlags AllInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly JsonDocumentOptions s_JsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		sealed class Ctx { public string Name; public GameObject Root; }

		internal static GameObject LoadPrefab(string path, string file)
		{
			var ctx = new Ctx { Name = "prefab '" + path + "'" };
			using var doc = Parse(file, ctx);
			var pending = new List<(object, JsonElement)>();
			ctx.Root = Build(doc.RootElement, null, Path.GetFileName(path), ctx, pending);
			Resources.Cache(file, ctx.Root);
			foreach (var (target, fields) in pending) SetFields(target, fields, ctx);
			return ctx.Root;
		}

		internal static ScriptableObject LoadAsset(string path, string file)
		{
			var ctx = new Ctx { Name = "asset '" + path + "'" };
			using var doc = Parse(file, ctx);
			var e = doc.RootElement;
			var typeName = e.TryGetProperty("type", out var t) ? t.GetString() : null;
			var type = FindType(typeName);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) throw Fail(ctx, "unknown ScriptableObject type '" + typeName + "'");
			var so = ScriptableObject.CreateInstance(type);
			so.name = Path.GetFileName(path);
			so.m_IsAsset = true;
			Resources.Cache(file, so);
			if (e.TryGetProperty("fields", out var f)) SetFields(so, f, ctx);
			return so;
		}

		static JsonDocument Parse(string file, Ctx ctx)
		{
			try { return JsonDocument.Parse(File.ReadAllText(file), s_JsonOptions); }
			catch (JsonException ex) { throw Fail(ctx, "bad JSON: " + ex.Message); }
		}
		static Exception Fail(Ctx ctx, string what) { return new InvalidDataException("Resources " + ctx.Name + ": " + what); }

		static GameObject Build(JsonElement e, Transform parent, string defaultName, Ctx ctx, List<(object, JsonElement)> pending)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : defaultName, false) { m_IsAsset = true };
			if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out var layer))
			{
				go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
				if (go.layer < 0) throw Fail(ctx, "unknown layer " + layer);
			}
			if (e.TryGetProperty("active", out var active)) go.m_Active = active.GetBoolean();
			if ((object)parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
			var used = new HashSet<Component>(ReferenceEqualityComparer.Instance);
			if (e.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					var typeName = ce.TryGetProperty("type", out var t) ? t.GetString() : null;
					var type = FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
						throw Fail(ctx, "unknown component type '" + typeName + "' on '" + go.name + "'");
					var c = AddOrReuse(go, type, used);
					if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b.m_Enabled = en.GetBoolean();
					if (ce.TryGetProperty("fields", out var fields)) pending.Add((c, fields));
				}
			if (e.TryGetProperty("children", out var children))
				foreach (var ch in children.EnumerateArray()) Build(ch, go.m_Transform, "GameObject", ctx, pending);
			return go;
		}

		static void SetFields(object target, JsonElement fields, Ctx ctx)
		{
			foreach (var p in fields.EnumerateObject())
			{
				var f = FindField(target.GetType(), p.Name);
				if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, ctx, p.Name)); continue; }
				var prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite) { prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx, p.Name)); continue; }
				throw Fail(ctx, target.GetType().Name + " has no serialized field '" + p.Name + "'");
			}
		}
		static FieldInfo FindField(Type type, string name)
		{
			for (var t = type; t != null && !IsCore(t); t = t.BaseType)
			{
				var f = t.GetField(name, AllInstance);
				if (f != null && IsSerialized(f)) return f;
			}
			return null;
		}

		static object Convert(JsonElement v, Type t, Ctx ctx, string field)
		{
			try
			{
				if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
				if (typeof(Object).IsAssignableFrom(t) || t.IsInterface) return Reference(v, t, ctx, field);
				if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
				if (t == typeof(bool)) return v.GetBoolean();
				if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
				if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
				if (t.IsArray)
				{
					var items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType(), ctx, field)).ToArray();
					var a = Array.CreateInstance(t.GetElementType(), items.Length);
					for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
					return a;
				}
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var list = (IList)Activator.CreateInstance(t);
					foreach (var x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], ctx, field));
					return list;
				}
				if (v.ValueKind == JsonValueKind.Array)
				{
					var vals = v.EnumerateArray().ToArray();
					foreach (var ctor in t.GetConstructors().Where(c => c.GetParameters().Length == vals.Length))
					{
						var ps = ctor.GetParameters();
						if (ps.Select((p, i) => p.ParameterType.IsPrimitive == (vals[i].ValueKind == JsonValueKind.Number)).All(ok => ok))
							return ctor.Invoke(ps.Select((p, i) => Convert(vals[i], p.ParameterType, ctx, field)).ToArray());
					}
				}
				if (v.ValueKind == JsonValueKind.Object)
				{
					var o = New(t);
					SetFields(o, v, ctx);
					return o;
				}
			}
			catch (InvalidDataException) { throw; }
			catch (Exception ex) { throw Fail(ctx, "field '" + field + "': can't read " + v.GetRawText() + " as " + t.Name + " (" + ex.Message + ")"); }
			throw Fail(ctx, "field '" + field + "': can't read " + v.GetRawText() + " as " + t.Name);
		}

		static object Reference(JsonElement v, Type t, Ctx ctx, string field)
		{
			GameObject go;
			if (v.ValueKind == JsonValueKind.String)
			{
				if ((object)ctx.Root == null) throw Fail(ctx, "field '" + field + "': a path needs a prefab");
				var path = v.GetString();
				var tr = path == "" ? ctx.Root.m_Transform : ctx.Root.m_Transform.Find(path);
				if ((object)tr == null) throw Fail(ctx, "field '" + field + "': no object at path '" + path + "'");
				go = tr.m_GameObject;
			}
			else if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("prefab", out var pp))
			{
				go = Resources.Load(pp.GetString(), typeof(GameObject)) as GameObject;
				if ((object)go == null) throw Fail(ctx, "field '" + field + "': no prefab '" + pp.GetString() + "'");
			}
			else if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out var ap))
			{
				var a = Resources.Load(ap.GetString(), t.IsInterface ? typeof(Object) : t);
				if ((object)a == null) throw Fail(ctx, "field '" + field + "': no " + t.Name + " asset '" + ap.GetString() + "'");
				return a;
			}
			else throw Fail(ctx, "field '" + field + "': not a reference: " + v.GetRawText());
			if (t.IsAssignableFrom(typeof(GameObject))) return go;
			var c = go.GetComponent(t);
			if (c == null) throw Fail(ctx, "field '" + field + "': '" + go.name + "' has no " + t.Name);
			return c;
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out var found)) return found;
				foreach (var asm in new[] { "Assembly-CSharp", "Plugins" }) try { Assembly.Load(asm); } catch { }
				// the game's assemblies first (their types may be internal), then any public type
				var own = new[] { "Assembly-CSharp", "Plugins", "UnityEngine" };
				var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).OrderBy(a => { int i = Array.IndexOf(own, a.GetName().Name); return i < 0 ? 9 : i; }).ToArray();
				found = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null && (x.IsVisible || own.Contains(x.Assembly.GetName().Name)));
				if (found == null)
				{
					var simple = name.Substring(name.LastIndexOfAny(new[] { '.', '+' }) + 1);
					found = asms.Where(a => own.Contains(a.GetName().Name))
						.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null).ToArray(); } })
						.FirstOrDefault(x => x.Name == simple && (x.FullName.EndsWith("." + name) || x.FullName.EndsWith("+" + name) || name == simple));
				}
				return s_Types[name] = found;
			}
		}

		// --- Instantiate ---
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
			if ((object)srcGo == null)
			{
				var copy = (Object)New(original.GetType());
				CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(srcGo, null, map);
			foreach (var kv in map.ToArray()) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
			root.m_Name = srcGo.m_Name + "(Clone)";
			if (position.HasValue) { root.m_Transform.m_LocalPosition = position.Value; root.m_Transform.m_LocalRotation = rotation.Value; }
			var all = new List<GameObject>();
			Walk(root, all);
			foreach (var g in all) Engine.MakeLive(g);
			Engine.SyncTree(root);
			return map[original];
		}
		static void Walk(GameObject g, List<GameObject> all) { all.Add(g); foreach (var c in g.m_Transform.m_Children) Walk(c.m_GameObject, all); }

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.m_Name, false) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
			map[src] = go;
			var st = src.m_Transform;
			var t = (Transform)go.AddComponent(st.GetType());
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
			if ((object)parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			var used = new HashSet<Component>(ReferenceEqualityComparer.Instance);
			foreach (var c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = AddOrReuse(go, c.GetType(), used);
				map[c] = copy;
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
			}
			foreach (var ch in st.m_Children.ToArray()) if (!ch.m_Destroyed) CloneTree(ch.m_GameObject, t, map);
			return go;
		}
		// a component that AddComponent already made for a [RequireComponent] stands for the listed one of that type
		static Component AddOrReuse(GameObject go, Type type, HashSet<Component> used)
		{
			var c = go.m_Components.FirstOrDefault(x => x.GetType() == type && !(x is Transform) && !used.Contains(x)) ?? go.AddComponent(type);
			used.Add(c);
			return c;
		}

		// --- which fields Unity serializes, and copying them ---
		static bool IsCore(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object); }

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.DeclaringType.Assembly == typeof(Object).Assembly
				|| f.CustomAttributes.Any(a => a.AttributeType.Name == "SerializeField");
		}
		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)) return true;
			// An array or List<T> whose elements are themselves arrays or lists counts as
			// serializable in this stub, while Unity's serializer skips such nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
			var ns = t.Namespace ?? "";
			return t.IsSerializable && !ns.StartsWith("System") && !ns.StartsWith("Microsoft");
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (var t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
				foreach (var f in t.GetFields(AllInstance))
					if (IsSerialized(f) && IsSerializableType(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a [Serializable] class type stays null in the copy. Unity's
			// serializer would give the clone a new default instance of that class instead.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (depth > 10) return null;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList l && t.IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var x in l) r.Add(CopyValue(x, map, depth + 1));
				return r;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			var copy = New(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
		static object New(Type t)
		{
			return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
