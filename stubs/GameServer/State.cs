// Stand-in for the game server and the LTM server: the state they hold in memory, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Obj = System.Collections.Generic.Dictionary<string, object>;
using Arr = System.Collections.Generic.List<object>;

// JSON as MiniJSON gives it: Dictionary<string,object>, List<object>, string, long, double, bool, null.
public static class J
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static object Parse(string text)
	{
		using (var doc = JsonDocument.Parse(text)) return From(doc.RootElement);
	}

	static object From(JsonElement e)
	{
		switch (e.ValueKind) {
			case JsonValueKind.Object: var o = new Obj(); foreach (var p in e.EnumerateObject()) o[p.Name] = From(p.Value); return o;
			case JsonValueKind.Array: return e.EnumerateArray().Select(From).ToList();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string Write(object v) { return JsonSerializer.Serialize(v, options); }
	public static object Clone(object v) { return v == null ? null : Parse(Write(v)); }

	public static int Int(object v, string name = "value")
	{
		try { return Convert.ToInt32(v, CultureInfo.InvariantCulture); }
		catch (Exception) { throw new ApiError(400, "Bad " + name + ": " + v); }
	}

	public static List<int> Ints(object v) { return ((v as Arr) ?? new Arr()).Select(x => Int(x)).ToList(); }
	public static Obj O(object v) { return v as Obj; }
	public static Arr A(object v) { return v as Arr; }
	public static string S(object v) { return v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture); }
	public static bool Has(Arr list, int id) { return list != null && list.Any(x => Int(x) == id); }
	public static Arr List(IEnumerable<int> ids) { return ids.Select(i => (object)(long)i).ToList(); }
}

public class ApiError : Exception
{
	public readonly int Status;
	public ApiError(int status, string message) : base(message) { Status = status; }
}

public sealed class State
{
	public static readonly int[] ExerciseTypes = { 1, 6, 10, 12, 15, 21, 22 };

	// Everything the servers hold (the seed's keys; see seed.json). Tests read it and may change it.
	public readonly Obj Data;
	// access token → user id, for the game server (Authorization: Bearer) and the LTM server (access_token=)
	public readonly Dictionary<string, int> GameTokens = new Dictionary<string, int>(), LtmTokens = new Dictionary<string, int>();

	public State(string seedPath)
	{
		Data = (Obj)J.Parse(File.ReadAllText(seedPath));
		foreach (Obj house in Map("houses").Values) Fill(house);
	}

	// A seed house may give "fill": {"floor": tile, "wall_back": tile}: floor on every cell, back walls on the x=0 and y=0 rows.
	static void Fill(Obj house)
	{
		Obj fill = J.O(house.GetValueOrDefault("fill"));
		if (fill == null) return;
		house.Remove("fill");
		int w = J.Int(house["width"]), h = J.Int(house["height"]);
		var floor = new Arr(); var walls = new Arr();
		for (int x = 0; x < w; x++)
			for (int y = 0; y < h; y++) floor.Add(Row(J.Int(fill["floor"]), 0, x, y));
		for (int x = 0; x < w; x++) walls.Add(Row(J.Int(fill["wall_back"]), 0, x, 0));
		for (int y = 1; y < h; y++) walls.Add(Row(J.Int(fill["wall_back"]), 1, 0, y));
		house["floor"] = floor;
		house["wall_back"] = walls;
	}

	static Arr Row(int tile, int ori, int x, int y) { return new Arr { (long)tile, (long)ori, 0L, (long)x, (long)y }; }

	public Arr List(string key) { return (Arr)Data[key]; }
	public Obj Map(string key) { return (Obj)Data[key]; }

	static Obj Find(Arr list, string key, int id) { return list.Cast<Obj>().FirstOrDefault(o => J.Int(o[key]) == id); }

	public Obj Account(int id) { return Find(List("accounts"), "id", id); }
	public Obj Player(int id) { return Find(List("players"), "user_id", id); }
	public Obj Activity(int id) { return Find(List("activities"), "id", id); }
	public Obj Mission(int id) { return J.O(Map("missions").GetValueOrDefault(id.ToString())); }
	public Obj House(string name) { return J.O(Map("houses").GetValueOrDefault(name ?? "")); }
	public Obj Home(int userId) { return J.O(Map("homes").GetValueOrDefault(userId.ToString())); }

	// LTM login name: the e-mail or the first name, either case.
	public Obj AccountByLogin(string login)
	{
		return List("accounts").Cast<Obj>().FirstOrDefault(a => string.Equals(J.S(a["email"]), login, StringComparison.OrdinalIgnoreCase))
			?? List("accounts").Cast<Obj>().FirstOrDefault(a => string.Equals(J.S(a["name"]), login, StringComparison.OrdinalIgnoreCase));
	}

	public Obj Login(string login, string passwd)
	{
		Obj a = AccountByLogin(login ?? "");
		if (a == null) throw new ApiError(404, "Unknown user: " + login);
		if (J.S(a["passwd"]) != passwd) throw new ApiError(401, "Wrong password");
		return a;
	}

	// The activities of a course (all courses when courseId < 0) of one type: 1 mission, 2 social, 3 mini-game.
	public IEnumerable<Obj> ActivitiesOf(int courseId, int typeId)
	{
		return List("activities").Cast<Obj>().Where(a => J.Int(a["type_id"]) == typeId && (courseId < 0 || J.Has(J.A(a["courses"]), courseId)));
	}

	public string IssueGameToken(int userId) { lock (this) { string t = "g" + Guid.NewGuid().ToString("N"); GameTokens[t] = userId; return t; } }
	public string IssueLtmToken(int userId) { lock (this) { string t = "l" + Guid.NewGuid().ToString("N"); LtmTokens[t] = userId; return t; } }

	public Obj NewAccount(string email, string passwd)
	{
		if (email == "" || passwd == "") throw new ApiError(400, "E-mail and password are required");
		if (AccountByLogin(email) != null) throw new ApiError(409, "This e-mail is already registered");
		int id = List("accounts").Cast<Obj>().Max(a => J.Int(a["id"])) + 1;
		var account = new Obj { ["id"] = (long)id, ["email"] = email, ["passwd"] = passwd, ["name"] = email.Split('@')[0],
			["surname"] = "", ["country_code"] = "", ["province"] = "", ["institution_id"] = -1L,
			["courses"] = J.Clone(Data["default_courses"]) };
		List("accounts").Add(account);
		return account;
	}

	// The game profile, made from the "new_player" template the first time the account plays.
	public Obj PlayerFor(int userId)
	{
		Obj p = Player(userId);
		if (p != null) return p;
		p = (Obj)J.Clone(Data["new_player"]);
		p["user_id"] = (long)userId;
		List("players").Add(p);
		Obj academy = House("academy");
		if (Home(userId) == null)
			Map("homes")[userId.ToString()] = new Obj { ["house_name"] = "academy", ["furniture"] = J.Clone(academy == null ? new Arr() : academy["furniture"]) };
		return p;
	}

	public Obj Progress(int userId, int courseId, int missionId, bool create)
	{
		Obj p = List("progress").Cast<Obj>().FirstOrDefault(o => J.Int(o["user_id"]) == userId && J.Int(o["course_id"]) == courseId && J.Int(o["mission_id"]) == missionId);
		if (p != null || !create) return p;
		p = new Obj { ["user_id"] = (long)userId, ["course_id"] = (long)courseId, ["mission_id"] = (long)missionId, ["checkpoint"] = 0L, ["max_checkpoint"] = 0L,
			["mission_stars"] = 0L, ["exercises_stars"] = 0L, ["dictionary_stars"] = 0L, ["theory_stars"] = 0L, ["reflection"] = "",
			["correct"] = 0L, ["wrong"] = 0L, ["completed"] = false, ["done"] = new Arr() };
		List("progress").Add(p);
		return p;
	}

	public bool SocialDone(int userId, int activityId)
	{
		return List("voice_posts").Cast<Obj>().Any(v => J.Int(v["user_id"]) == userId && J.Int(v["activity_id"]) == activityId);
	}

	// Billing: nothing is ever paid unless a test calls this. Adds a processed purchase of a purchaseable
	// (GET purchases/{id} reports it once); a "Completed" one credits its notes or adds its course.
	public Obj CompletePurchase(int userId, int productId, string status = "Completed")
	{
		lock (this) {
			Obj product = Find(List("purchaseables"), "id", productId);
			if (product == null || Player(userId) == null) throw new ArgumentException("No such product or player");
			var purchase = new Obj { ["user_id"] = (long)userId, ["product_id"] = (long)productId, ["status"] = status,
				["date"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"), ["reported"] = false };
			List("purchases").Add(purchase);
			if (status != "Completed") return purchase;
			if (product.ContainsKey("notes")) Player(userId)["notes"] = (long)(J.Int(Player(userId)["notes"]) + J.Int(product["notes"]));
			if (product.ContainsKey("course_level")) {
				Obj course = List("courses").Cast<Obj>().FirstOrDefault(c => J.S(c["level"]) == J.S(product["course_level"]) && !J.Has(J.A(Data["default_courses"]), J.Int(c["id"])));
				Arr owned = (Arr)Account(userId)["courses"];
				if (course != null && !J.Has(owned, J.Int(course["id"]))) owned.Add(course["id"]);
			}
			return purchase;
		}
	}
}
