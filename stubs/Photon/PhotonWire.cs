// Stand-in for Photon PUN (classic) and its server: the wire between a client and the room service, length-prefixed messages of typed values.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// A message is an object[]: its first value names it. Players travel as their actor number (PlayerRef) and are looked up on arrival.
internal static class PhotonWire
{
    internal sealed class PlayerRef
    {
        public int id;
    }

    internal static void Write(Stream stream, object[] message)
    {
        var buffer = new MemoryStream();
        var writer = new BinaryWriter(buffer);
        WriteValue(writer, message);
        lock (stream)
        {
            stream.Write(BitConverter.GetBytes((int)buffer.Length), 0, 4);
            stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
            stream.Flush();
        }
    }

    // Null when the other side has closed the connection.
    internal static object[] Read(Stream stream)
    {
        byte[] size = ReadBytes(stream, 4);
        byte[] body = size == null ? null : ReadBytes(stream, BitConverter.ToInt32(size, 0));
        return body == null ? null : (object[])ReadValue(new BinaryReader(new MemoryStream(body)));
    }

    static byte[] ReadBytes(Stream stream, int count)
    {
        var bytes = new byte[count];
        for (int done = 0; done < count;)
        {
            int n = stream.Read(bytes, done, count - done);
            if (n <= 0) return null;
            done += n;
        }
        return bytes;
    }

    static void WriteValue(BinaryWriter w, object value)
    {
        switch (value)
        {
            case null: w.Write((byte)0); break;
            case bool b: w.Write((byte)1); w.Write(b); break;
            case byte b: w.Write((byte)2); w.Write(b); break;
            case short s: w.Write((byte)3); w.Write(s); break;
            case int i: w.Write((byte)4); w.Write(i); break;
            case long l: w.Write((byte)5); w.Write(l); break;
            case float f: w.Write((byte)6); w.Write(f); break;
            case double d: w.Write((byte)7); w.Write(d); break;
            case string s: w.Write((byte)8); w.Write(s); break;
            case Vector3 v: w.Write((byte)9); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
            case Hashtable h:
                w.Write((byte)10);
                w.Write(h.Count);
                foreach (KeyValuePair<object, object> kv in h)
                {
                    WriteValue(w, kv.Key);
                    WriteValue(w, kv.Value);
                }
                break;
            case string[] a: w.Write((byte)11); w.Write(a.Length); Array.ForEach(a, x => WriteValue(w, x)); break;
            case int[] a: w.Write((byte)12); w.Write(a.Length); Array.ForEach(a, x => WriteValue(w, x)); break;
            case object[] a: w.Write((byte)13); w.Write(a.Length); Array.ForEach(a, x => WriteValue(w, x)); break;
            case PhotonPlayer p: w.Write((byte)14); w.Write(p.ID); break;
            case PlayerRef p: w.Write((byte)14); w.Write(p.id); break;
            // Only the listed types can be sent in this stub, and any other value throws here; PUN
            // classic can also send byte[], Vector2 and Quaternion, among others.
            default: throw new NotSupportedException("Photon cannot send a value of type " + value.GetType());
        }
    }

    static object ReadValue(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 0: return null;
            case 1: return r.ReadBoolean();
            case 2: return r.ReadByte();
            case 3: return r.ReadInt16();
            case 4: return r.ReadInt32();
            case 5: return r.ReadInt64();
            case 6: return r.ReadSingle();
            case 7: return r.ReadDouble();
            case 8: return r.ReadString();
            case 9: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 10:
                var h = new Hashtable();
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    object key = ReadValue(r);
                    h[key] = ReadValue(r);
                }
                return h;
            case 11: return Array.ConvertAll(ReadArray(r), x => (string)x);
            case 12: return Array.ConvertAll(ReadArray(r), x => (int)x);
            case 13: return ReadArray(r);
            default: return new PlayerRef { id = r.ReadInt32() };
        }
    }

    static object[] ReadArray(BinaryReader r)
    {
        var a = new object[r.ReadInt32()];
        for (int i = 0; i < a.Length; i++)
        {
            a[i] = ReadValue(r);
        }
        return a;
    }
}
