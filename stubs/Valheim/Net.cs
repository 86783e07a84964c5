// Stand-in for the game's network layer: the prefab registry (ZNetScene), networked objects (ZNetView)
// and their saved data (ZDO, ZPackage). One process plays every part; a ZDO is owned by this client
// unless its owner is set to another session. Not the game's code.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>A hash that stays the same across runs and machines (FNV-1a over the UTF-16 characters).</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
    }
}

public class ZDO
{
    /// <summary>The session id of this client.</summary>
    public static long LocalSessionID = 1;
    private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
    private int m_prefab;
    private long m_owner = LocalSessionID;
    public Vector3 m_position;
    public Quaternion m_rotation = Quaternion.identity;

    public int GetPrefab() => m_prefab;
    public void SetPrefab(int prefab) => m_prefab = prefab;
    public bool IsOwner() => m_owner == LocalSessionID;
    public void SetOwner(long uid) => m_owner = uid;
    public void Set(string name, bool value) => m_values[name] = value;
    public void Set(string name, string value) => m_values[name] = value;
    public bool GetBool(string name, bool defaultValue = false) => m_values.TryGetValue(name, out object v) ? (bool)v : defaultValue;
    public string GetString(string name, string defaultValue = "") => m_values.TryGetValue(name, out object v) ? (string)v : defaultValue;
}

public class ZPackage
{
    private readonly MemoryStream m_stream;
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage() { m_stream = new MemoryStream(); m_writer = new BinaryWriter(m_stream); }
    public ZPackage(string base64) { m_stream = new MemoryStream(Convert.FromBase64String(base64)); m_reader = new BinaryReader(m_stream); }
    public void Write(int data) => m_writer.Write(data);
    public void Write(string data) => m_writer.Write(data);
    public int ReadInt() => m_reader.ReadInt32();
    public string ReadString() => m_reader.ReadString();
    public string GetBase64() => Convert.ToBase64String(m_stream.ToArray());
}

public class ZNetView : MonoBehaviour
{
    /// <summary>The saved object that the next waking view takes over, set while ZNetScene spawns it.</summary>
    internal static ZDO s_initZDO;
    private ZDO m_zdo;

    private void Awake()
    {
        m_zdo = s_initZDO ?? new ZDO { m_position = transform.position, m_rotation = transform.rotation };
        s_initZDO = null;
        if (m_zdo.GetPrefab() == 0) m_zdo.SetPrefab(gameObject.name.Replace("(Clone)", "").GetStableHashCode());
    }

    private void OnDestroy() => m_zdo = null;
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
    public ZDO GetZDO() => m_zdo;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public readonly Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    private void Awake() => instance = this;

    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out GameObject prefab) ? prefab : null;
    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    /// <summary>Spawns a saved object from its prefab; the new object's view takes over the ZDO.</summary>
    public GameObject CreateObject(ZDO zdo)
    {
        GameObject prefab = GetPrefab(zdo.GetPrefab());
        if (!prefab) return null;
        ZNetView.s_initZDO = zdo;
        return Instantiate(prefab, zdo.m_position, zdo.m_rotation);
    }
}
