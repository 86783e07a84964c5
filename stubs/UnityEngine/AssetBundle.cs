// Stand-in for the Unity engine's asset bundles. It reads a plain placeholder format: a first line
// "UnityStandInBundle 1", then "asset PATH" starting a prefab, and "part NAME | x y z | sx sy sz | MESH"
// adding a child with a blank material, where MESH lists vertices as "x,y,z" (none for an empty mesh).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, GameObject> m_assets = new Dictionary<string, GameObject>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            string[] lines = Encoding.UTF8.GetString(binary).Replace("\r", "").Split('\n');
            if (lines[0] != "UnityStandInBundle 1") return null;
            var bundle = new AssetBundle();
            GameObject current = null;
            foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
            {
                if (line.StartsWith("asset "))
                {
                    string path = line.Substring(6);
                    current = new GameObject(System.IO.Path.GetFileNameWithoutExtension(path));
                    Engine.MakeAsset(current);
                    bundle.m_assets[path] = current;
                    continue;
                }
                string[] fields = line.Substring(5).Split('|').Select(f => f.Trim()).ToArray();
                var part = new GameObject(fields[0]);
                part.transform.SetParent(current.transform, false);
                part.transform.localPosition = ParseVector(fields[1]);
                part.transform.localScale = ParseVector(fields[2]);
                var mesh = new Mesh { name = fields[0] + " mesh" };
                mesh.vertices = fields[3].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => ParseVector(v.Replace(',', ' '))).ToArray();
                mesh.RecalculateBounds();
                part.AddComponent<MeshFilter>().sharedMesh = mesh;
                part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "blank" };
            }
            return bundle;
        }

        private static Vector3 ParseVector(string text)
        {
            float[] v = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }

        public T LoadAsset<T>(string name) where T : Object => m_assets.TryGetValue(name, out GameObject asset) ? asset as T : null;
    }
}
