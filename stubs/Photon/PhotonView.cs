// Stand-in for Photon PUN (classic) and its server: PhotonView, RPCs and the message pump (PhotonHandler); RPCs to others go through the room service.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
    {
        sender = player;
        photonView = view;
    }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public int ownerId;

    // A scene view (ownerId 0) belongs to the master client.
    public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }
    public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient : owner.isLocal; } }

    // Targets that include this client run here next frame; the room service takes the call to the others (and keeps a
    // buffered one for players who join later). Calls reaching other clients are recorded in PhotonNetwork.SentRPCs.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool toMaster = target == PhotonTargets.MasterClient;
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        }
        else if (!toMaster || !PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.SendToService("rpc", viewID, methodName, (int)target, PhotonNetwork.player.ID, parameters);
            if (!toMaster)
                PhotonNetwork.SentRPCs.Add(new PhotonNetwork.SentRPC { viewID = viewID, methodName = methodName, target = target, parameters = parameters });
        }
        if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (!toMaster || PhotonNetwork.isMasterClient))
        {
            PhotonPlayer sender = PhotonNetwork.player;
            PhotonNetwork.Post(() => Execute(sender, methodName, parameters));
        }
    }

    // The live view of that ID, or null.
    public static PhotonView Find(int viewID)
    {
        foreach (GameObject go in Host.AllObjects())
        {
            PhotonView view = Array.Find(go.GetComponents<PhotonView>(), v => v.viewID == viewID);
            if (view != null) return view;
        }
        return null;
    }

    // Runs every [PunRPC] method of that name on this object's components; a trailing PhotonMessageInfo parameter gets the sender.
    internal void Execute(PhotonPlayer sender, string methodName, object[] parameters)
    {
        if (this == null) return;
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), false)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = parameters;
                    if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                    {
                        args = new List<object>(parameters) { new PhotonMessageInfo(sender, this) }.ToArray();
                    }
                    if (ps.Length != args.Length) continue;
                    found = true;
                    try
                    {
                        m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, mb);
                    }
                }
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] property taking " + parameters.Length + " argument(s).");
        }
    }
}

// Kept across scene loads (the game's reset spares it); delivers what the "server" answered, a frame after it was asked.
public class PhotonHandler : UnityEngine.MonoBehaviour
{
    void Update()
    {
        PhotonNetwork.Dispatch();
    }
}
