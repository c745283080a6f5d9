// Stand-in for the game server: the routes Server.cs builds on gameServerURL, answering with the keys the game's readers use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obj = System.Collections.Generic.Dictionary<string, object>;
using Arr = System.Collections.Generic.List<object>;

public static class GameRoutes
{
	public static void Map(GameServerHost h)
	{
		// Account: game login (profile + bearer token) and registration, checked against the LTM accounts.
		h.On("POST", "login", r => {
			int id = J.Int(r.S.Login(J.S(r.B("email")), J.S(r.B("passwd")))["id"]);
			return new Obj(r.S.PlayerFor(id)) { ["access_token"] = r.S.IssueGameToken(id) };
		});
		h.On("POST", "register", r => {
			Obj a = r.S.NewAccount(J.S(r.B("email")), J.S(r.B("passwd")));
			return new Obj { ["id"] = a["id"], ["email"] = a["email"] };
		});

		// Homes and house maps
		h.On("PUT", "homes/furniture/{id:int}", r => {
			int me = r.Self(r.Id());
			Home(r, me)["furniture"] = Rows(r.B("furniture"));
			return HomeView(r, me);
		});
		h.On("PUT", "homes/move", r => {
			int me = r.Self(r.BInt("user_id"));
			string name = J.S(r.B("house_name"));
			if (r.S.House(name) == null) throw new ApiError(404, "No such house: " + name);
			Obj home = Home(r, me);
			home["house_name"] = name;
			home["furniture"] = new Arr();
			return HomeView(r, me);
		});
		// A map is the same for everyone, so scenes started before a login (MiniGame, MyHomeTest) get it too; academy, the House's map type, is the caller's own home, with their furniture.
		h.On("GET", "houses/{name}", r => {
			Obj home = r.Route("name") == "academy" ? r.S.Home(r.Caller()) : null;
			string name = home == null ? r.Route("name") : J.S(home["house_name"]);
			Obj house = r.S.House(name);
			if (house == null) throw new ApiError(404, "No such house: " + name);
			var view = new Obj(house);
			if (home != null) view["furniture"] = home["furniture"];
			return view;
		});
		h.On("POST", "houses", r => {
			r.Player();
			string name = J.S(r.B("name"));
			if (name == "") throw new ApiError(400, "The house needs a name");
			if (r.S.House(name) != null) throw new ApiError(409, "A house named " + name + " already exists");
			var house = new Obj { ["name"] = name, ["width"] = (long)r.BInt("width"), ["height"] = (long)r.BInt("height"), ["character"] = new Arr() };
			foreach (string k in Layers) house[k] = Rows(r.B(k));
			r.S.Map("houses")[name] = house;
			return house;
		});
		h.On("PUT", "houses", r => {
			r.Player();
			Obj house = r.S.House(J.S(r.B("name")));
			if (house == null) throw new ApiError(404, "No such house: " + J.S(r.B("name")));
			foreach (string k in Layers) house[k] = Rows(r.B(k));
			house["width"] = (long)r.BInt("width"); house["height"] = (long)r.BInt("height");
			return house;
		});

		// Users, friends, blocking, votes
		h.On("GET", "users/{ids}", r => {
			r.Player();
			List<object> list = Ids(r.Route("ids")).Select(i => (object)Summary(r, i)).ToList();
			return r.Route("ids").Contains(",") || list.Count == 0 ? (object)list : list[0];
		});
		h.On("GET", "users/userinfo/{id:int}", r => {
			r.Player();
			int id = r.Id();
			Obj p = PlayerOr404(r, id);
			int course = r.Q("course_id") == "" ? -1 : r.QInt("course_id");
			int stars = r.S.List("progress").Cast<Obj>().Where(o => J.Int(o["user_id"]) == id && (course < 0 || J.Int(o["course_id"]) == course))
				.Sum(o => J.Int(o["mission_stars"]) + J.Int(o["exercises_stars"]) + J.Int(o["dictionary_stars"]));
			return new Arr { new Obj { ["user_id"] = (long)id, ["location"] = p["location"], ["age"] = p["age"], ["center"] = p["center"], ["votes"] = p["votes"],
				["friends"] = (long)ListOf(p, "friends").Count, ["stars"] = (long)stars, ["experience"] = p["experience"] } };
		});
		h.On("POST", "friends/addfriend/{id:int}", r => Link(r, "friends", "friend_id", true));
		h.On("PUT", "friends/deletefriend/{id:int}", r => Link(r, "friends", "friend_id", false));
		h.On("PUT", "users/blockuser/{id:int}", r => Link(r, "blocked_users", "blocked_id", true));
		h.On("PUT", "users/unblockuser/{id:int}", r => Link(r, "blocked_users", "blocked_id", false));
		h.On("PUT", "users/addvote/{id:int}", r => {
			int me = r.Player(), id = r.Id();
			Obj target = PlayerOr404(r, id);
			if (id == me) throw new ApiError(400, "You cannot vote for yourself");
			Arr voted = ListOf(r.S.Player(me), "voted_users");
			if (!J.Has(voted, id)) {
				voted.Add((long)id);
				target["votes"] = (long)(J.Int(target["votes"]) + 1);
			}
			return new Obj { ["user_id"] = (long)id, ["votes"] = target["votes"] };
		});

		// Profile changes
		h.On("PUT", "users/tutorial_checkpoint/{id:int}", r => {
			Obj p = Me(r);
			p["tutorial_checkpoint"] = (long)r.QInt("tutorial_checkpoint");
			return new Obj { ["tutorial_checkpoint"] = p["tutorial_checkpoint"] };
		});
		h.On("PUT", "users", r => {
			Obj p = PlayerOr404(r, r.Self(r.BInt("user_id")));
			foreach (var kv in r.Body) {
				if (kv.Key == "user_id" || kv.Key == "coins" || kv.Key == "notes" || !p.ContainsKey(kv.Key)) continue;
				p[kv.Key] = kv.Key.EndsWith("_due_time") ? DueTime(kv.Value) : kv.Value;
			}
			Arr worn = ListOf(p, "appareance_sets");
			if (r.Body.ContainsKey("gender") && worn.Count == 0) {
				// a new character gets the default outfit of its gender, and owns it
				worn.AddRange(J.A(r.S.Map("default_appareance").GetValueOrDefault(J.S(p["gender"]))) ?? new Arr());
				foreach (int item in J.Ints(worn)) Give(p, "clothes", item);
			}
			return p;
		});
		foreach (string key in new[] { "inventory", "furniture_storage", "appareance_sets" }) {
			string k = key;
			h.On("PUT", "users/" + (k == "appareance_sets" ? "appaerance" : k) + "/{id:int}", r => {
				Obj p = Me(r);
				p[k] = J.List(J.Ints(r.B(k)));
				return new Obj { [k] = p[k] };
			});
		}
		h.On("PUT", "users/coins/{id:int}", r => Wallet(Me(r), r.BInt("coins"), 0));
		h.On("PUT", "users/notes/{id:int}", r => Wallet(Me(r), 0, r.BInt("notes")));
		h.On("PUT", "users/exchangenotes/{id:int}", r => {
			int notes = r.BInt("notes");
			if (notes <= 0) throw new ApiError(400, "Give a positive number of notes");
			return Wallet(Me(r), notes * J.Int(r.S.Data["coins_per_note"]), -notes);
		});

		// Catalogues
		h.On("GET", "rewards/{level:int}", r => { r.Player(); return r.S.Map("rewards").GetValueOrDefault(r.Route("level")) ?? r.S.Map("rewards")["default"]; });
		h.On("GET", "tutorial", r => { r.Player(); return r.S.Data["tutorial"]; });

		// Missions: data (with the player's stars and the scene's tile map), editor saves, progress
		h.On("GET", "missions/{id:int}", r => {
			int me = r.Player(), id = r.Id();
			Obj m = MissionOr404(r, id);
			var view = new Obj(m) { ["mission_id"] = (long)id };
			Obj p = r.S.List("progress").Cast<Obj>().FirstOrDefault(o => J.Int(o["user_id"]) == me && J.Int(o["mission_id"]) == id);
			view["mission"] = new Obj { ["title"] = m["title"], ["description"] = m["description"], ["stars"] = new Obj {
				["piechary"] = Stars(p, "mission_stars"), ["theory"] = Stars(p, "theory_stars"), ["exercises"] = Stars(p, "exercises_stars"),
				["reflexion"] = (long)(p != null && J.S(p["reflection"]) != "" ? 1 : 0), ["dictionary"] = Stars(p, "dictionary_stars") } };
			Obj house = r.S.House(J.S(m["scene"]));
			if (house != null)
				foreach (var kv in house) if (!view.ContainsKey(kv.Key)) view[kv.Key] = kv.Value;
			return view;
		});
		h.On("GET", "missions/theory/{id:int}", r => {
			r.Player();
			return new Obj { ["mission_id"] = (long)r.Id(), ["theory"] = MissionOr404(r, r.Id()).GetValueOrDefault("theory") ?? new Arr() };
		});
		h.On("POST", "missions", r => SaveMission(r, false));
		h.On("PUT", "missions", r => SaveMission(r, true));
		h.On("GET", "missionsprogress/{id:int}", r => {
			int me = r.Self(r.Id()), course = r.QInt("course_id");
			return r.S.ActivitiesOf(course, 1).Select(a => ProgressView(r.S, me, course, J.Int(a["mission_id"]), a["id"])).Where(v => v != null).ToList();
		});
		h.On("POST", "missionsprogress", r => PostProgress(r));

		// Messages and gifts
		h.On("GET", "messages/{id:int}", r => {
			int me = r.Self(r.Id());
			return r.S.List("messages").Cast<Obj>().Where(m => J.Has(J.A(m["user_to"]), me)).Select(m => MessageView(r, m)).ToList();
		});
		h.On("POST", "messages", r => {
			int me = r.Self(r.BInt("user_from"));
			List<int> to = J.Ints(r.B("user_to"));
			if (to.Count == 0) throw new ApiError(400, "No recipients");
			foreach (int id in to) PlayerOr404(r, id);
			int asset = r.Body.ContainsKey("asset_id") ? r.BInt("asset_id") : -1;
			string category = J.S(r.Body.GetValueOrDefault("asset_category"));
			if (asset != -1) Take(r.S.Player(me), category, asset);
			int next = r.S.List("messages").Cast<Obj>().Select(m => int.Parse(J.S(m["_id"]).Substring(1))).DefaultIfEmpty(0).Max() + 1;
			var message = new Obj { ["_id"] = "m" + next.ToString("0000"), ["user_from"] = (long)me, ["user_to"] = J.List(to), ["message"] = J.S(r.B("message")),
				["read"] = new Arr(), ["asset_id"] = (long)asset, ["asset_category"] = category, ["asset_thumb"] = J.S(r.Body.GetValueOrDefault("asset_thumb")) };
			r.S.List("messages").Add(message);
			return MessageView(r, message);
		});
		h.On("DELETE", "messages", r => {
			int me = r.Self(r.BInt("user_id"));
			Drop(r, Message(r, me), me);
			return new Obj { ["id"] = r.B("id") };
		});
		h.On("POST", "messages/read", r => {
			int me = r.Self(r.BInt("user_id"));
			Obj m = Message(r, me);
			if (!J.Has(J.A(m["read"]), me)) ((Arr)m["read"]).Add((long)me);
			return MessageView(r, m);
		});
		h.On("PUT", "messages/acceptgift", r => Gift(r, true));
		h.On("PUT", "messages/rejectgift", r => Gift(r, false));

		// Ranking
		h.On("GET", "scores", r => {
			r.Player();
			return r.S.Map("scores").OrderByDescending(kv => J.Int(kv.Value)).Select((kv, i) => (object)new Obj {
				["position"] = (long)(i + 1), ["score"] = kv.Value, ["user_id"] = (long)int.Parse(kv.Key), ["userData"] = Summary(r, int.Parse(kv.Key)) }).ToList();
		});
		h.On("POST", "scores", r => {
			int me = r.Self(r.BInt("user_id")), score = r.BInt("score");
			Obj scores = r.S.Map("scores");
			string key = me.ToString();
			if (!scores.ContainsKey(key) || J.Int(scores[key]) < score) scores[key] = (long)score;
			return new Obj { ["user_id"] = (long)me, ["score"] = scores[key] };
		});

		// Shop items (category furniture / food / clothes)
		h.On("GET", "shopitems/furniture", r => Category(r, "furniture"));
		h.On("GET", "shopitems/food", r => Category(r, "food"));
		h.On("GET", "shopitems/avatar", r => Category(r, "clothes"));
		h.On("GET", "shopitems/idandasset/{ids?}", r => {
			r.Player();
			List<int> ids = Ids(r.Route("ids")), assets = Ids(r.Q("asset_ids"));
			return Items(r).Where(i => J.S(i["category"]) == "furniture" ? assets.Contains(J.Int(i["asset_id"])) : ids.Contains(J.Int(i["item_id"]))).ToList();
		});

		// Billing: nothing completes here; see State.CompletePurchase.
		h.On("GET", "purchaseables", r => { r.Player(); return r.S.List("purchaseables"); });
		h.On("GET", "purchases/{id:int}", r => {
			int me = r.Self(r.Id());
			var fresh = r.S.List("purchases").Cast<Obj>().Where(p => J.Int(p["user_id"]) == me && !(bool)p["reported"]).ToList();
			foreach (Obj p in fresh) p["reported"] = true;
			Obj player = r.S.Player(me);
			return new Obj { ["purchases"] = fresh.Select(p => (object)new Obj { ["product_id"] = p["product_id"], ["status"] = p["status"], ["date"] = p["date"] }).ToList(),
				["user"] = new Obj { ["coins"] = player["coins"], ["notes"] = player["notes"] } };
		});

		// Glossary, with the player's unlocked and practised words
		h.On("GET", "glossarys/english/{id:int}", r => {
			Obj words = Words(r.S, r.Self(r.Id()));
			return new Obj { ["glossary"] = r.S.List("glossary").Cast<Obj>().Select(g => (object)new Obj(g) {
				["locked"] = !((Arr)words["unlocked"]).Contains(g["word"]), ["practiced"] = ((Arr)words["practiced"]).Contains(g["word"]) }).ToList() };
		});
		// Media named in the data (word audio): a blank placeholder, one second of silence as a 16-bit mono WAV.
		h.On("GET", "media/{**file}", r => Silence(8000));
		h.On("POST", "glossarys/unlock", r => MarkWord(r, false));
		h.On("POST", "glossarys/practice", r => MarkWord(r, true));

		// Recorded voice of a social activity (uploaded to S3 by the game)
		// Sent by AmazonS3Manager at the Login screen for recordings left from an earlier session, before any login: no token needed.
		h.On("PUT", "voiceactivities", r => {
			var v = new Obj { ["user_id"] = (long)r.Caller(), ["activity_id"] = (long)r.BInt("activity_id"), ["group_id"] = (long)r.BInt("group_id"),
				["audio_url"] = J.S(r.B("audio_url")), ["audio_length"] = (long)r.BInt("audio_length") };
			r.S.List("voice_audios").Add(v);
			return v;
		});
	}

	static readonly string[] Layers = { "floor", "wall_back", "wall_front", "furniture" };
	static readonly string[] MissionKeys = { "title", "scene", "description", "actions", "lexical_content", "grammar_content", "functional_content", "objectives", "context" };

	static List<int> Ids(string csv) { return csv.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => J.Int(s.Trim(), "id")).ToList(); }

	static Arr ListOf(Obj o, string key)
	{
		Arr list = J.A(o.GetValueOrDefault(key));
		if (list == null) o[key] = list = new Arr();
		return list;
	}

	static Arr Rows(object v)
	{
		Arr rows = J.A(v);
		if (rows == null || rows.Any(x => !(x is Arr))) throw new ApiError(400, "Tile rows must be lists");
		return rows;
	}

	static object DueTime(object v)
	{
		string s = J.S(v);
		DateTime d;
		var style = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
		if (s != "" && (DateTime.TryParse(s, CultureInfo.CurrentCulture, style, out d) || DateTime.TryParse(s, CultureInfo.InvariantCulture, style, out d)))
			return d.ToString("yyyy-MM-ddTHH:mm:ssZ");
		return s;
	}

	static Obj PlayerOr404(Req r, int id) { return r.S.Player(id) ?? throw new ApiError(404, "No such user: " + id); }
	static Obj Me(Req r) { return PlayerOr404(r, r.Self(r.Id())); }
	static Obj MissionOr404(Req r, int id) { return r.S.Mission(id) ?? throw new ApiError(404, "No such mission: " + id); }
	static Obj Home(Req r, int id) { return r.S.Home(id) ?? throw new ApiError(404, "No home for user " + id); }
	static long Stars(Obj p, string key) { return p == null ? 0 : J.Int(p[key]); }

	static Obj HomeView(Req r, int id)
	{
		Obj home = Home(r, id);
		return new Obj { ["user_id"] = (long)id, ["house_name"] = home["house_name"], ["furniture"] = home["furniture"] };
	}

	static Obj Summary(Req r, int id)
	{
		Obj p = PlayerOr404(r, id);
		return new Obj { ["user_id"] = (long)id, ["nickname"] = p["nickname"], ["appareance_sets"] = p["appareance_sets"], ["gender"] = p["gender"] };
	}

	// Friendship is mutual; blocking is one way.
	static Obj Link(Req r, string key, string query, bool add)
	{
		Obj me = Me(r);
		int other = r.QInt(query), myId = r.Id();
		Obj them = PlayerOr404(r, other);
		if (other == myId) throw new ApiError(400, "That is you");
		foreach (var pair in key == "friends" ? new[] { (me, other), (them, myId) } : new[] { (me, other) }) {
			Arr list = ListOf(pair.Item1, key);
			list.RemoveAll(x => J.Int(x) == pair.Item2);
			if (add) list.Add((long)pair.Item2);
		}
		return new Obj { [key] = me[key] };
	}

	static Obj Wallet(Obj p, int coins, int notes)
	{
		int c = J.Int(p["coins"]) + coins, n = J.Int(p["notes"]) + notes;
		if (c < 0) throw new ApiError(400, "Not enough coins");
		if (n < 0) throw new ApiError(400, "Not enough notes");
		p["coins"] = (long)c;
		p["notes"] = (long)n;
		return new Obj { ["coins"] = p["coins"], ["notes"] = p["notes"] };
	}

	// Clothes and food are owned item ids (inventory); furniture is stored asset ids (furniture_storage).
	static void Give(Obj p, string category, int id)
	{
		Arr list = ListOf(p, category == "furniture" ? "furniture_storage" : "inventory");
		if (category == "furniture" || !J.Has(list, id)) list.Add((long)id);
	}

	static void Take(Obj p, string category, int id)
	{
		Arr list = ListOf(p, category == "furniture" ? "furniture_storage" : "inventory");
		int i = list.FindIndex(x => J.Int(x) == id);
		if (i < 0) throw new ApiError(400, "You do not own item " + id);
		list.RemoveAt(i);
	}

	static IEnumerable<Obj> Items(Req r) { return r.S.List("shopitems").Cast<Obj>(); }
	static List<Obj> Category(Req r, string category) { r.Player(); return Items(r).Where(i => J.S(i["category"]) == category).ToList(); }

	static Obj SaveMission(Req r, bool update)
	{
		r.Player();
		int id = r.BInt("mission_id");
		Obj m = r.S.Mission(id);
		if (!update && m != null) throw new ApiError(409, "Mission " + id + " already exists");
		if (update && m == null) throw new ApiError(404, "No such mission: " + id);
		if (!(r.B("actions") is Arr)) throw new ApiError(400, "actions must be a list");
		m = m ?? new Obj { ["theory"] = new Arr() };
		foreach (string k in MissionKeys) m[k] = r.Body.GetValueOrDefault(k) ?? "";
		r.S.Map("missions")[id.ToString()] = m;
		return new Obj(m) { ["mission_id"] = (long)id };
	}

	// One entry of the missions list: the mission's texts, its exercises (exercise actions, by action index) and the player's progress.
	static Obj ProgressView(State s, int user, int course, int missionId, object activityId)
	{
		Obj m = s.Mission(missionId);
		if (m == null) return null;
		Obj p = s.Progress(user, course, missionId, false);
		Arr done = p == null ? new Arr() : (Arr)p["done"], actions = (Arr)m["actions"];
		var exercises = new Arr();
		bool opened = false;
		for (int i = 0; i < actions.Count; i++) {
			Obj a = (Obj)actions[i];
			if (!State.ExerciseTypes.Contains(J.Int(a["type"]))) continue;
			var e = new Obj { ["id"] = (long)i, ["type"] = a["type"], ["data"] = a["data"], ["isDone"] = J.Has(done, i) };
			// the legacy diary's keys: status (2 done, 1 the next to do, 0 locked), the first question's title and audio
			Obj q = ((Arr)a["data"]).FirstOrDefault() as Obj ?? new Obj();
			e["status"] = J.Has(done, i) ? 2L : opened ? 0L : 1L;
			opened |= !J.Has(done, i);
			e["title"] = q.GetValueOrDefault("title");
			e["audio"] = q.GetValueOrDefault("audio");
			if (a.ContainsKey("icons")) e["icons"] = a["icons"];
			exercises.Add(e);
		}
		var view = new Obj { ["mission_id"] = (long)missionId, ["activity_id"] = activityId, ["course_id"] = (long)course, ["exercises"] = exercises,
			["theory"] = m.GetValueOrDefault("theory") ?? new Arr() };
		foreach (string k in new[] { "title", "context", "description", "lexical_content", "grammar_content", "functional_content", "objectives", "scene" })
			view[k] = J.S(m.GetValueOrDefault(k));
		foreach (string k in new[] { "mission_stars", "exercises_stars", "dictionary_stars", "checkpoint", "max_checkpoint" })
			view[k] = (long)Stars(p, k);
		view["reflection"] = p == null ? "" : p["reflection"];
		// the legacy diary (MissionDiary) reads the same entry under its own keys: a zero-based id, status, stars, reflexion prompts, theory statuses
		view["id"] = (long)missionId - 1;
		view["status"] = p != null && (bool)p["completed"] ? 2L : 1L;
		view["stars"] = new Obj { ["mission"] = view["mission_stars"], ["theory"] = Stars(p, "theory_stars"), ["exercises"] = view["exercises_stars"],
			["reflection"] = (long)(J.S(view["reflection"]) != "" ? 1 : 0), ["dictionary"] = view["dictionary_stars"] };
		view["reflexion"] = new Arr { new Obj { ["status"] = J.S(view["reflection"]) != "" ? 2L : 1L, ["description"] = view["objectives"], ["redaction"] = view["reflection"] } };
		view["theory"] = ((Arr)view["theory"]).Select((t, i) => (object)new Obj((Obj)t) { ["status"] = Stars(p, "theory_stars") > 0 ? 2L : i == 0 ? 1L : 0L }).ToList();
		return view;
	}

	static object PostProgress(Req r)
	{
		int me = r.Self(r.BInt("user_id")), missionId = r.BInt("mission_id");
		int course = r.Body.ContainsKey("course_id") ? r.BInt("course_id") : J.Ints(r.S.Account(me)["courses"]).DefaultIfEmpty(-1).First();
		Obj p = r.S.Progress(me, course, missionId, true);
		Func<string, int> num = k => r.Body.ContainsKey(k) ? r.BInt(k) : 0;
		if (r.Body.ContainsKey("activity_id")) p["activity_id"] = (long)r.BInt("activity_id");
		p["correct"] = (long)(J.Int(p["correct"]) + num("mission_correctanswers"));
		p["wrong"] = (long)(J.Int(p["wrong"]) + num("mission_wronganswers"));
		foreach (string k in new[] { "exercises_stars", "dictionary_stars" })
			if (r.Body.ContainsKey(k)) p[k] = (long)Math.Clamp(r.BInt(k), 0, 3);
		if (r.Body.ContainsKey("reflection")) p["reflection"] = J.S(r.B("reflection"));
		if (r.Body.ContainsKey("checkpoint")) SetCheckpoint(p, r.BInt("checkpoint"));
		Arr done = (Arr)p["done"];
		// homework_add n: the exercises before the n-th reward were not perfect, to be done again in the diary; homework_remove n: they were.
		foreach (string k in new[] { "homework_add", "homework_remove" })
			if (r.Body.ContainsKey(k))
				foreach (int i in Segment(r.S.Mission(missionId), r.BInt(k))) {
					done.RemoveAll(x => J.Int(x) == i);
					if (k == "homework_remove") done.Add((long)i);
				}
		if (r.Body.ContainsKey("homework_done") && !J.Has(done, r.BInt("homework_done"))) done.Add((long)r.BInt("homework_done"));
		if (r.Body.ContainsKey("is_mission_end") && (bool)r.B("is_mission_end")) {
			int correct = J.Int(p["correct"]), total = correct + J.Int(p["wrong"]);
			double ratio = total == 0 ? 1 : (double)correct / total;
			p["mission_stars"] = (long)(ratio >= 0.9 ? 3 : ratio >= 0.6 ? 2 : 1);
			p["completed"] = true;
			p["correct"] = p["wrong"] = 0L;
			SetCheckpoint(p, 100);
		}
		return ProgressView(r.S, me, course, missionId, p.GetValueOrDefault("activity_id")) ?? (object)p;
	}

	static void SetCheckpoint(Obj p, int checkpoint)
	{
		p["checkpoint"] = (long)checkpoint;
		p["max_checkpoint"] = (long)Math.Max(checkpoint, J.Int(p["max_checkpoint"]));
	}

	static IEnumerable<int> Segment(Obj mission, int reward)
	{
		if (mission == null) yield break;
		Arr actions = (Arr)mission["actions"];
		int seen = 0;
		for (int i = 0; i < actions.Count; i++) {
			int type = J.Int(((Obj)actions[i])["type"]);
			if (type == 7) seen++;
			else if (seen == reward - 1 && State.ExerciseTypes.Contains(type)) yield return i;
		}
	}

	static Obj Message(Req r, int me)
	{
		string id = J.S(r.B("id"));
		return r.S.List("messages").Cast<Obj>().FirstOrDefault(m => J.S(m["_id"]) == id && J.Has(J.A(m["user_to"]), me))
			?? throw new ApiError(404, "No such message: " + id);
	}

	static void Drop(Req r, Obj message, int me)
	{
		Arr to = (Arr)message["user_to"];
		to.RemoveAll(x => J.Int(x) == me);
		if (to.Count == 0) r.S.List("messages").Remove(message);
	}

	static Obj MessageView(Req r, Obj m)
	{
		var toInfo = new Obj();
		foreach (int id in J.Ints(m["user_to"])) toInfo[id.ToString()] = r.S.Player(id)?.GetValueOrDefault("nickname");
		Obj from = r.S.Player(J.Int(m["user_from"])) ?? new Obj();
		return new Obj(m) { ["user_to_info"] = toInfo, ["user_from_info"] = new Obj { ["nickname"] = from.GetValueOrDefault("nickname"),
			["appareance_sets"] = from.GetValueOrDefault("appareance_sets") ?? new Arr(), ["gender"] = from.GetValueOrDefault("gender") ?? 0L } };
	}

	// Accepting gives the item to the recipient; rejecting returns it to the sender. Either way the message is gone.
	static Obj Gift(Req r, bool accept)
	{
		int me = r.Player();
		Obj m = Message(r, me);
		int asset = J.Int(m["asset_id"]);
		if (asset == -1) throw new ApiError(400, "This message carries no gift");
		Obj owner = r.S.Player(accept ? me : J.Int(m["user_from"]));
		if (owner != null) Give(owner, J.S(m["asset_category"]), asset);
		Drop(r, m, me);
		return new Obj { ["id"] = m["_id"], ["asset_id"] = m["asset_id"], ["accepted"] = accept };
	}

	static Obj Words(State s, int user)
	{
		Obj all = s.Map("words");
		string key = user.ToString();
		if (!all.ContainsKey(key)) all[key] = new Obj { ["unlocked"] = new Arr(), ["practiced"] = new Arr() };
		return (Obj)all[key];
	}

	static byte[] Silence(int samples)
	{
		var w = new System.IO.BinaryWriter(new System.IO.MemoryStream());
		w.Write("RIFF"u8); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
		w.Write(samples); w.Write(samples * 2); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples * 2); w.Write(new byte[samples * 2]);
		return ((System.IO.MemoryStream)w.BaseStream).ToArray();
	}

	static Obj MarkWord(Req r, bool practice)
	{
		Obj words = Words(r.S, r.Self(r.BInt("user_id")));
		string word = J.S(r.B("word"));
		if (!r.S.List("glossary").Cast<Obj>().Any(g => J.S(g["word"]) == word)) throw new ApiError(404, "No such word: " + word);
		foreach (string k in practice ? new[] { "unlocked", "practiced" } : new[] { "unlocked" })
			if (!((Arr)words[k]).Contains(word)) ((Arr)words[k]).Add(word);
		return new Obj { ["word"] = word, ["locked"] = false, ["practiced"] = ((Arr)words["practiced"]).Contains(word) };
	}
}
