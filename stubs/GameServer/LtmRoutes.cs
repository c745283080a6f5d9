// Stand-in for the LTM (learning platform) server: the routes Server.cs builds on ltmServerURL, under ltm/api/v1/.
using System;
using System.Collections.Generic;
using System.Linq;
using Obj = System.Collections.Generic.Dictionary<string, object>;
using Arr = System.Collections.Generic.List<object>;

public static class LtmRoutes
{
	public static void Map(GameServerHost h)
	{
		// Login gives the account, its courses and the LTM access token.
		h.On("POST", "users/login", r => {
			Obj a = r.S.Login(J.S(r.B("email")), J.S(r.B("passwd")));
			Obj view = AccountView(r.S, a);
			view["access_token"] = r.S.IssueLtmToken(J.Int(a["id"]));
			return view;
		}, true);
		h.On("PATCH", "users/resetpwd", r => {
			Obj a = r.S.List("accounts").Cast<Obj>().FirstOrDefault(x => string.Equals(J.S(x["email"]), r.Q("email"), StringComparison.OrdinalIgnoreCase));
			if (a == null) throw new ApiError(404, "No account with this e-mail");
			r.S.List("password_resets").Add(new Obj { ["email"] = a["email"], ["date"] = Now() });
			return new Obj { ["message"] = "A new password has been sent to " + a["email"] };
		}, true);

		// Learning platform data: LMS score and links, activities of a course
		h.On("GET", "users/{id:int}/lms", r => {
			Obj lms = r.S.Map("lms");
			return lms.GetValueOrDefault(r.LtmSelf(r.Id()).ToString()) ?? lms["default"];
		}, true);
		h.On("GET", "users/{id:int}/activities", r => {
			int me = r.LtmSelf(r.Id()), course = r.QInt("course_id");
			return new Obj { ["types"] = new[] { 1, 2, 3 }.Select(t => (object)new Obj { ["type_id"] = (long)t,
				["activities"] = r.S.ActivitiesOf(course, t).Select(a => (object)ActivityView(r.S, me, a)).ToList() }).ToList() };
		}, true);

		// Social (voice) activity: group, spoken result, Tin Can statements
		h.On("GET", "activities/{id:int}/voice_group", r => {
			int me = r.LtmUser();
			Obj a = ActivityOr404(r, 2);
			Obj all = r.S.Map("voice_groups");
			string key = J.S(a["id"]);
			if (!all.ContainsKey(key)) all[key] = new Arr();
			Arr groups = (Arr)all[key];
			int i = groups.FindIndex(g => J.Has((Arr)g, me));
			if (i < 0) {
				i = groups.FindIndex(g => ((Arr)g).Count < J.Int(a["max_participants"]));
				if (i < 0) { groups.Add(new Arr()); i = groups.Count - 1; }
				((Arr)groups[i]).Add((long)me);
			}
			return new Obj { ["activity_id"] = a["id"], ["group_social"] = (long)(i + 1), ["members"] = groups[i] };
		}, true);
		h.On("POST", "activities/{id:int}/voice", r => {
			var post = new Obj { ["user_id"] = (long)r.LtmUser(), ["activity_id"] = ActivityOr404(r, 2)["id"], ["group_id"] = (long)r.QInt("group_id"), ["date"] = Now() };
			r.S.List("voice_posts").Add(post);
			return post;
		}, true);
		h.On("POST", "tincans", r => {
			int me = r.LtmUser();
			var statement = new Obj(r.Body) { ["id"] = (long)(r.S.List("tincans").Count + 1), ["user_id"] = (long)me, ["stored"] = Now() };
			r.S.List("tincans").Add(statement);
			ReadTheory(r.S, me, statement);
			return new Obj { ["id"] = statement["id"] };
		}, true);
	}

	static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"); }

	static int LastNumber(object url)
	{
		int n;
		return int.TryParse(J.S(url).Split('/').Last(), out n) ? n : -1;
	}

	// A "readtheory" statement gives the mission's theory star.
	static void ReadTheory(State s, int user, Obj statement)
	{
		Obj verb = J.O(statement.GetValueOrDefault("verb")), obj = J.O(statement.GetValueOrDefault("object"));
		if (verb == null || obj == null || !J.S(verb.GetValueOrDefault("id")).EndsWith("/readtheory")) return;
		Obj activity = s.Activity(LastNumber(obj.GetValueOrDefault("id")));
		Obj parent = J.O(J.O(J.O(statement.GetValueOrDefault("context"))?.GetValueOrDefault("contextActivities"))?.GetValueOrDefault("parent"));
		if (activity == null || parent == null || J.Int(activity["type_id"]) != 1) return;
		s.Progress(user, LastNumber(parent.GetValueOrDefault("id")), J.Int(activity["mission_id"]), true)["theory_stars"] = 1L;
	}

	static Obj ActivityOr404(Req r, int type)
	{
		Obj a = r.S.Activity(r.Id());
		if (a == null || J.Int(a["type_id"]) != type) throw new ApiError(404, "No such activity: " + r.Id());
		return a;
	}

	static Obj AccountView(State s, Obj a)
	{
		var view = new Obj();
		foreach (string k in new[] { "id", "email", "name", "surname", "country_code", "province", "institution_id" }) view[k] = a.GetValueOrDefault(k);
		view["courses"] = J.Ints(a["courses"]).Select(c => s.List("courses").Cast<Obj>().FirstOrDefault(x => J.Int(x["id"]) == c)).Where(c => c != null).Cast<object>().ToList();
		return view;
	}

	// state: 1 once the user completed it (mission ended, or voice posted for a social activity).
	static Obj ActivityView(State s, int user, Obj a)
	{
		var view = new Obj(a);
		view.Remove("courses");
		bool done = J.Int(a["type_id"]) == 1
			? s.List("progress").Cast<Obj>().Any(p => J.Int(p["user_id"]) == user && J.Int(p["mission_id"]) == J.Int(a["mission_id"]) && (bool)p["completed"])
			: s.SocialDone(user, J.Int(a["id"]));
		view["state"] = done ? 1L : 0L;
		return view;
	}
}
