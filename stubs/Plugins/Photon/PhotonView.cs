// Stand-in for Photon PUN classic 1.x (PhotonView, Photon.MonoBehaviour, PhotonStream, RPC attributes): RPCs run on the local view's behaviours when the target includes this client. Host-side, not PUN's API: ReceiveRpc, ReceiveSerialize, LastSent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

// Unity 4's [RPC] (PUN used it until it brought its own [PunRPC]).
[AttributeUsage(AttributeTargets.Method)]
public class RPC : Attribute { }

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;
	public PhotonMessageInfo(PhotonPlayer sender, PhotonView view) { this.sender = sender; photonView = view; }
}

public class PhotonStream
{
	readonly List<object> data;
	int index;
	public bool isWriting { get; private set; }

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public void SendNext(object obj)
	{
		if (!isWriting) { Debug.LogError("Error: you cannot write/send to a stream that is in reading mode"); return; }
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (isWriting) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
		return data[index++];
	}

	public object[] ToArray() { return data.ToArray(); }
}

public class PhotonView : Photon.MonoBehaviour
{
	public int ownerId;
	public int viewID;
	/// <summary>Host side: what this (own) view wrote at the last OnPhotonSerializeView, sent while others are in the room.</summary>
	public object[] LastSent { get; private set; }

	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
	public bool isSceneView { get { return ownerId == 0; } }
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (isSceneView && PhotonNetwork.isMasterClient); } }

	internal void Setup(int id, int ownerId)
	{
		viewID = id; this.ownerId = ownerId;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogError("Cannot send RPCs in Lobby! RPC dropped."); return; }
		bool local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		// AllBuffered runs locally and is recorded just like All, because this stub keeps no
		// buffer. On PUN's server, buffered RPCs are replayed to players who join later.
		if (target != PhotonTargets.MasterClient || !PhotonNetwork.isMasterClient) PhotonNetwork.Sent(methodName, null, parameters);
		if (local) Execute(methodName, PhotonNetwork.player, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogError("Cannot send RPCs in Lobby! RPC dropped."); return; }
		if (targetPlayer == null) { Debug.LogError("RPC " + methodName + ": targetPlayer is null."); return; }
		if (targetPlayer.isLocal) Execute(methodName, PhotonNetwork.player, parameters);
		else PhotonNetwork.Sent(methodName, targetPlayer, parameters);
	}

	/// <summary>Host side: an RPC that another player sent to this view arrives.</summary>
	public void ReceiveRpc(string methodName, PhotonPlayer sender, params object[] args)
	{
		Execute(methodName, sender, args);
	}

	/// <summary>Host side: the owner's OnPhotonSerializeView data arrives on this (remote) view.</summary>
	public void ReceiveSerialize(PhotonPlayer sender, params object[] values)
	{
		PhotonStream stream = new PhotonStream(false, values);
		foreach (UnityEngine.MonoBehaviour mb in Observers()) Call(mb, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo(sender, this) });
	}

	internal void Serialize()
	{
		PhotonStream stream = new PhotonStream(true, null);
		foreach (UnityEngine.MonoBehaviour mb in Observers()) Call(mb, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo(PhotonNetwork.player, this) });
		LastSent = stream.ToArray();
	}

	IEnumerable<UnityEngine.MonoBehaviour> Observers()
	{
		// Every behaviour on the object that declares a fitting OnPhotonSerializeView is treated
		// as observed. PUN serializes only the component set as the view's observed one.
		return GetComponents<UnityEngine.MonoBehaviour>().Where(mb => mb != null && FindMethod(mb.GetType(), "OnPhotonSerializeView", new object[] { new PhotonStream(true, null), new PhotonMessageInfo(null, this) }) != null).ToArray();
	}

	void Execute(string methodName, PhotonPlayer sender, object[] args)
	{
		args = args ?? new object[0];
		bool found = false;
		// Any method whose name and arguments fit is called, whether or not it carries the RPC
		// attribute. PUN classic calls only methods marked with that attribute.
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
			if (mb != null && Call(mb, methodName, args, new PhotonMessageInfo(sender, this))) found = true;
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
	}

	// Calls the method that fits the arguments (plus a trailing PhotonMessageInfo if it takes one).
	static bool Call(UnityEngine.MonoBehaviour target, string name, object[] args, PhotonMessageInfo info = null)
	{
		MethodInfo m = FindMethod(target.GetType(), name, args);
		if (m == null) return false;
		object[] call = m.GetParameters().Length == args.Length ? args : args.Concat(new object[] { info }).ToArray();
		try { m.Invoke(target, call); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	static MethodInfo FindMethod(Type t, string name, object[] args)
	{
		for (; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == name && Fits(m.GetParameters(), args)) return m;
		return null;
	}

	static bool Fits(ParameterInfo[] ps, object[] args)
	{
		int n = ps.Length;
		if (n == args.Length + 1 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo)) n--;
		else if (n != args.Length) return false;
		for (int i = 0; i < n; i++) {
			Type pt = ps[i].ParameterType;
			if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}
}
