/*
 * Builds a feeding-trough model under a given parent transform entirely from generated meshes,
 * with textures decoded from embedded image resources. Build creates the root object and four
 * materials, then places many bevelled beams through CreateBeam, which gets each mesh from
 * BuildBevelledBeamMesh and AddCap. It finishes with a contoured feed surface that starts hidden.
 * The four static material fields are shared state: Build assigns them before any beam is made, so
 * AddCarvedRunes and CreateFeedSurface rely on running after those assignments. CreateIcon reuses
 * the same texture loader to make a sprite.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;

namespace AnimalFeedingTrough
{
    internal static class TroughModelV3
    {
        /// <summary>
        /// Names given to the root object and the feed-surface child; they are internal, so other
        /// code in the assembly can use the same names.
        /// </summary>
        internal const string RootName = "AnimalFeedingTroughModelV3";
        internal const string FeedName = "VisibleFeed";
        /// <summary>
        /// Manifest resource names handed to LoadTexture, which throws if any of them is absent
        /// from the assembly.
        /// </summary>
        const string WoodResource = "AnimalFeedingTroughV3.Wood";
        const string MetalResource = "AnimalFeedingTroughV3.Metal";
        const string FeedResource = "AnimalFeedingTroughV3.Feed";
        const string IconResource = "AnimalFeedingTroughV3.Icon";
        /// <summary>
        /// Null until Build runs; each Build call creates fresh materials and overwrites these
        /// fields.
        /// </summary>
        static Material _wood;
        static Material _darkWood;
        static Material _iron;
        static Material _feed;

        internal static void Build(Transform parent, Shader fallbackShader)
        {
            var root = new GameObject(RootName);
            Transform model = root.transform;
            // Passing false keeps the local transform relative to the parent; the next three lines
            // then put the model exactly at the parent's origin, unrotated and unscaled.
            model.SetParent(parent, false);
            model.localPosition = Vector3.zero;
            model.localRotation = Quaternion.identity;
            model.localScale = Vector3.one;

            var shader = Shader.Find("Standard") ?? fallbackShader;
            // The implicit bool test rejects a shader that is still null or destroyed after the
            // fallback, so material creation never gets a missing shader.
            if (!shader) throw new InvalidOperationException("No supported shader is available for the feeding trough.");

            // Both oak materials share one texture with scale (2.15, 0.135) and offset (0, 0.335),
            // so each beam face samples a thin horizontal band of it; the dark version differs
            // only in tint and smoothness.
            _wood = CreateMaterial("AFT V3 - aged oak", shader, WoodResource, Color.white, 0f, 0.22f, new Vector2(2.15f, 0.135f), new Vector2(0f, 0.335f));
            _darkWood = CreateMaterial("AFT V3 - carved oak", shader, WoodResource, new Color(0.47f, 0.39f, 0.31f, 1f), 0f, 0.16f, new Vector2(2.15f, 0.135f), new Vector2(0f, 0.335f));
            _iron = CreateMaterial("AFT V3 - forged iron", shader, MetalResource, new Color(0.58f, 0.6f, 0.61f, 1f), 0.72f, 0.28f, Vector2.one, Vector2.zero);
            _feed = CreateMaterial("AFT V3 - straw vegetables and berries", shader, FeedResource, Color.white, 0f, 0.12f, Vector2.one, Vector2.zero);

            // One solid carved base and four solid walls; no separate rails.
            CreateBeam(model, "Front solid oak wall", new Vector3(0f, 0.625f, -0.505f), 4.92f, 0.55f, 0.23f, 0.045f, Quaternion.identity, _wood, 3.6f);
            // Walls sit at z ±0.505 with depth 0.23, spanning z 0.39 to 0.62 on each side; the
            // floor's depth of 0.79 reaches ±0.395, just overlapping their inner faces.
            CreateBeam(model, "Rear solid oak wall", new Vector3(0f, 0.625f, 0.505f), 4.92f, 0.55f, 0.23f, 0.045f, Quaternion.identity, _wood, 3.6f);
            CreateBeam(model, "Solid basin floor", new Vector3(0f, 0.385f, 0f), 4.72f, 0.16f, 0.79f, 0.035f, Quaternion.identity, _darkWood, 3.5f);

            // A 90° turn about y lays a beam's length along z, so the end pieces span 1.18 across
            // the width. At x ±2.48 with depth 0.30 they cover 2.33 to 2.63, closing the walls,
            // which end at ±2.46.
            Quaternion endRotation = Quaternion.Euler(0f, 90f, 0f);
            CreateBeam(model, "Closed left end", new Vector3(-2.48f, 0.62f, 0f), 1.18f, 0.58f, 0.30f, 0.05f, endRotation, _wood, 0.9f);
            CreateBeam(model, "Closed right end", new Vector3(2.48f, 0.62f, 0f), 1.18f, 0.58f, 0.30f, 0.05f, endRotation, _wood, 0.9f);
            CreateBeam(model, "Left wooden locking peg", new Vector3(-2.665f, 0.61f, 0f), 0.13f, 0.17f, 0.17f, 0.025f, Quaternion.identity, _darkWood, 0.25f);
            CreateBeam(model, "Right wooden locking peg", new Vector3(2.665f, 0.61f, 0f), 0.13f, 0.17f, 0.17f, 0.025f, Quaternion.identity, _darkWood, 0.25f);

            // Support members underneath, at both ends and in the middle.
            foreach (float x in new[] { -2.02f, 0f, 2.02f }) {
                CreateBeam(model, "Cross support", new Vector3(x, 0.255f, 0f), 1.17f, 0.15f, 0.23f, 0.025f, endRotation, _darkWood, 0.9f);
                CreateBeam(model, "Front foot", new Vector3(x, 0.13f, -0.40f), 0.43f, 0.28f, 0.31f, 0.035f, Quaternion.Euler(-7f, 0f, 0f), _wood, 0.7f);
                CreateBeam(model, "Rear foot", new Vector3(x, 0.13f, 0.40f), 0.43f, 0.28f, 0.31f, 0.035f, Quaternion.Euler(7f, 0f, 0f), _wood, 0.7f);

                // Flush iron bands on the front, rear and top.
                CreateBeam(model, "Front flush iron band", new Vector3(x, 0.625f, -0.626f), 0.54f, 0.105f, 0.028f, 0.012f, Quaternion.Euler(0f, 0f, 90f), _iron, 0.55f);
                CreateBeam(model, "Rear flush iron band", new Vector3(x, 0.625f, 0.626f), 0.54f, 0.105f, 0.028f, 0.012f, Quaternion.Euler(0f, 0f, 90f), _iron, 0.55f);
                // At y 0.905 with height 0.055 this band spans 0.8775 to 0.9325, sitting over the
                // wall tops at 0.9.
                CreateBeam(model, "Top flush iron band", new Vector3(x, 0.905f, 0f), 1.15f, 0.055f, 0.105f, 0.012f, endRotation, _iron, 0.9f);
            }

            // Small, evenly spaced crossed rune carvings on both long walls.
            AddCarvedRunes(model, -0.626f, false);
            AddCarvedRunes(model, 0.626f, true);

            // The feed mesh is built now but left inactive; Build never shows it.
            var feed = CreateFeedSurface(model);
            feed.SetActive(false);
        }

        static void AddCarvedRunes(Transform root, float z, bool reverse)
        {
            // Each x position gets two thin beams tilted opposite ways about z by 38°, which cross
            // to form an X.
            foreach (float x in new[] { -1.54f, -1.12f, -0.7f, 0.7f, 1.12f, 1.54f }) {
                float direction = reverse ? -1f : 1f;
                CreateBeam(root, "Shallow carved rune", new Vector3(x, 0.61f, z), 0.26f, 0.042f, 0.016f, 0.006f, Quaternion.Euler(0f, 0f, 38f * direction), _darkWood, 0.25f);
                CreateBeam(root, "Shallow carved rune", new Vector3(x, 0.61f, z), 0.26f, 0.042f, 0.016f, 0.006f, Quaternion.Euler(0f, 0f, -38f * direction), _darkWood, 0.25f);
            }
        }

        // Continuous contoured food surface with smooth valleys and peaks.
        static GameObject CreateFeedSurface(Transform root)
        {
            // A 49 × 11 vertex grid, 539 vertices, which the second loop joins into 960 triangles.
            const int lengthSteps = 48;
            const int widthSteps = 10;
            var surface = new GameObject(FeedName);
            surface.transform.SetParent(root, false);

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            int row = lengthSteps + 1;

            for (int w = 0; w <= widthSteps; w++) {
                float vv = w / (float)widthSteps;
                for (int l = 0; l <= lengthSteps; l++) {
                    float t = l / (float)lengthSteps;
                    // The product of two half-sine waves is 0 on all four edges and 1 at the
                    // centre. The mound therefore rises from 0.76 at the rim to 0.86 in the
                    // middle.
                    float envelope = Mathf.Sin(t * Mathf.PI) * Mathf.Sin(vv * Mathf.PI);
                    // The ripple is scaled by the envelope, so it too vanishes at the edges; its
                    // height never exceeds 0.024 times the envelope.
                    float wave = 0.012f * envelope * (Mathf.Sin(l * 1.31f + w * 0.73f) + Mathf.Sin(l * 0.43f - w * 1.19f));
                    // x spans ±2.265 and z spans ±0.345, inside the end pieces (inner face 2.33)
                    // and the walls (inner face 0.39).
                    vertices.Add(new Vector3((t - 0.5f) * 4.53f, 0.76f + 0.10f * envelope + wave, (vv - 0.5f) * 0.69f));
                    normals.Add(Vector3.up);
                    uvs.Add(new Vector2(t * 6.55f, vv));
                }
            }

            for (int w = 0; w < widthSteps; w++) {
                for (int l = 0; l < lengthSteps; l++) {
                    // a is the vertex at (w, l) and b the one a full row further on. For w = 0 and
                    // l = 0 this gives triangles (0, 49, 1) and (1, 49, 50).
                    int a = w * row + l;
                    int b = a + row;
                    triangles.Add(a); triangles.Add(b); triangles.Add(a + 1);
                    triangles.Add(a + 1); triangles.Add(b); triangles.Add(b + 1);
                }
            }

            var mesh = new Mesh { name = "AFT V3 continuous feed surface" };
            mesh.SetVertices(vertices); mesh.SetNormals(normals); mesh.SetUVs(0, uvs); mesh.SetTriangles(triangles, 0);
            mesh.RecalculateNormals(); mesh.RecalculateBounds();
            surface.AddComponent<MeshFilter>().sharedMesh = mesh;
            surface.AddComponent<MeshRenderer>().sharedMaterial = _feed;
            return surface;
        }

        /// <summary>
        /// Every beam gets its own new mesh, even when several beams have identical sizes.
        /// </summary>
        static GameObject CreateBeam(Transform parent, string name, Vector3 position, float length, float height, float depth, float bevel, Quaternion rotation, Material material, float uvLength)
        {
            var beam = new GameObject(name);
            beam.transform.SetParent(parent, false);
            beam.transform.localPosition = position;
            beam.transform.localRotation = rotation;
            beam.AddComponent<MeshFilter>().sharedMesh = BuildBevelledBeamMesh(name + " mesh", length, height, depth, bevel, uvLength);
            beam.AddComponent<MeshRenderer>().sharedMaterial = material;
            return beam;
        }

        // A beam with a bevelled octagonal cross-section and capped ends.
        static Mesh BuildBevelledBeamMesh(string name, float length, float height, float depth, float bevel, float uvLength)
        {
            float x = length * 0.5f;
            float y = height * 0.5f;
            float z = depth * 0.5f;
            // The bevel is capped at 70% of the smaller half-extent. A rune, with half-extents
            // 0.021 and 0.008, gets 0.0056 instead of the 0.006 it asks for.
            bevel = Mathf.Min(bevel, Mathf.Min(y, z) * 0.7f);
            // Each point is a (y, z) pair going round the cross-section: a rectangle with its four
            // corners cut off, giving eight sides.
            Vector2[] profile = {
                new Vector2(-y + bevel, -z), new Vector2(y - bevel, -z),
                new Vector2(y, -z + bevel), new Vector2(y, z - bevel),
                new Vector2(y - bevel, z), new Vector2(-y + bevel, z),
                new Vector2(-y, z - bevel), new Vector2(-y, -z + bevel)
            };
            var vertices = new List<Vector3>();
            var uv = new List<Vector2>();
            var triangles = new List<int>();
            // Each side gets four vertices of its own rather than sharing them, so
            // RecalculateNormals shades every facet flat. A beam ends up with 32 side vertices
            // plus 18 cap vertices, and 32 triangles.
            for (int i = 0; i < profile.Length; i++) {
                int j = (i + 1) % profile.Length;
                int start = vertices.Count;
                vertices.Add(new Vector3(-x, profile[i].x, profile[i].y));
                vertices.Add(new Vector3(x, profile[i].x, profile[i].y));
                vertices.Add(new Vector3(x, profile[j].x, profile[j].y));
                vertices.Add(new Vector3(-x, profile[j].x, profile[j].y));
                // u runs from 0 to uvLength along the beam and v from 0 to 1 across each facet, so
                // a longer uvLength repeats the texture more often.
                uv.Add(new Vector2(0f, 0f)); uv.Add(new Vector2(uvLength, 0f));
                uv.Add(new Vector2(uvLength, 1f)); uv.Add(new Vector2(0f, 1f));
                triangles.AddRange(new[] { start, start + 2, start + 1, start, start + 3, start + 2 });
            }
            AddCap(vertices, uv, triangles, profile, -x, false);
            AddCap(vertices, uv, triangles, profile, x, true);
            var mesh = new Mesh { name = name };
            mesh.SetVertices(vertices); mesh.SetUVs(0, uv); mesh.SetTriangles(triangles, 0);
            mesh.RecalculateNormals(); mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// Each cap is a fan of eight triangles around a centre vertex. The positive flag reverses
        /// the winding, so the two end caps face opposite ways.
        /// </summary>
        static void AddCap(List<Vector3> vertices, List<Vector2> uv, List<int> triangles, Vector2[] profile, float x, bool positive)
        {
            int center = vertices.Count;
            vertices.Add(new Vector3(x, 0f, 0f));
            uv.Add(new Vector2(.5f, .5f));
            for (int i = 0; i < profile.Length; i++) {
                vertices.Add(new Vector3(x, profile[i].x, profile[i].y));
                // Cap UVs are the raw profile coordinates offset by 0.5, so a small cap samples
                // only a small patch near the texture's centre.
                uv.Add(new Vector2(.5f + profile[i].y, .5f + profile[i].x));
            }
            for (int i = 0; i < profile.Length; i++) {
                int a = center + 1 + i;
                int b = center + 1 + ((i + 1) % profile.Length);
                if (positive) triangles.AddRange(new[] { center, a, b });
                else triangles.AddRange(new[] { center, b, a });
            }
        }

        /// <summary>
        /// Each value is set under both the built-in Standard property names and the _BaseMap,
        /// _BaseColor and _Smoothness names. HasProperty skips whichever ones the chosen shader
        /// lacks.
        /// </summary>
        static Material CreateMaterial(string name, Shader shader, string resource, Color tint, float metallic, float smoothness, Vector2 scale, Vector2 offset)
        {
            var texture = LoadTexture(resource, name + " albedo");
            texture.wrapMode = TextureWrapMode.Repeat;
            texture.filterMode = FilterMode.Trilinear;
            texture.anisoLevel = 4;
            var material = new Material(shader) { name = name, color = tint, enableInstancing = true };
            string[] unusedMaps = {
                "_BumpMap", "_MetallicGlossMap", "_SpecGlossMap", "_EmissionMap",
                "_OcclusionMap", "_DetailAlbedoMap", "_DetailNormalMap", "_ParallaxMap"
            };
            // Clearing these maps and disabling their keywords leaves only the albedo texture,
            // tint, metallic and smoothness values to shape the look.
            foreach (var map in unusedMaps) if (material.HasProperty(map)) material.SetTexture(map, null);
            material.DisableKeyword("_NORMALMAP");
            material.DisableKeyword("_METALLICGLOSSMAP");
            material.DisableKeyword("_SPECGLOSSMAP");
            material.DisableKeyword("_EMISSION");
            material.DisableKeyword("_DETAIL_MULX2");
            material.DisableKeyword("_PARALLAXMAP");
            material.mainTexture = texture;
            material.mainTextureScale = scale;
            material.mainTextureOffset = offset;
            if (material.HasProperty("_MainTex")) material.SetTexture("_MainTex", texture);
            if (material.HasProperty("_BaseMap")) material.SetTexture("_BaseMap", texture);
            if (material.HasProperty("_Color")) material.SetColor("_Color", tint);
            if (material.HasProperty("_BaseColor")) material.SetColor("_BaseColor", tint);
            if (material.HasProperty("_Metallic")) material.SetFloat("_Metallic", metallic);
            if (material.HasProperty("_Glossiness")) material.SetFloat("_Glossiness", smoothness);
            if (material.HasProperty("_Smoothness")) material.SetFloat("_Smoothness", smoothness);
            return material;
        }

        // Decode an embedded image resource to a mipmapped texture.
        static Texture2D LoadTexture(string resourceName, string textureName)
        {
            // The 2×2 size is only a starting point; a successful LoadImage replaces it with the
            // decoded image's size. The texture keeps mipmaps.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, true) { name = textureName };
            using (var stream = typeof(TroughModelV3).Assembly.GetManifestResourceStream(resourceName)) {
                if (stream == null) throw new InvalidOperationException("New embedded texture is missing: " + resourceName);
                using (var buffer = new MemoryStream()) {
                    stream.CopyTo(buffer);
                    // The conversion type is found by reflection, and throwOnError is true, so a
                    // missing module raises an exception here instead of returning null.
                    var imageConversion = Type.GetType("UnityEngine.ImageConversion, UnityEngine.ImageConversionModule", true);
                    var loadImage = imageConversion.GetMethod("LoadImage", new[] { typeof(Texture2D), typeof(byte[]), typeof(bool) });
                    // Passing false keeps the texture readable. A missing method or a false return
                    // both end in the same exception.
                    if (loadImage == null || !(bool)loadImage.Invoke(null, new object[] { texture, buffer.ToArray(), false }))
                        throw new InvalidOperationException("New embedded texture could not be decoded: " + resourceName);
                }
            }
            return texture;
        }

        // Build icon from an embedded image.
        internal static Sprite CreateIcon()
        {
            return CreateIcon(IconResource, "AFT V3 build icon");
        }

        internal static Sprite CreateIcon(string resourceName, string iconName)
        {
            var texture = LoadTexture(resourceName, iconName);
            texture.wrapMode = TextureWrapMode.Clamp;
            // Using the texture width as pixels-per-unit makes the sprite exactly one unit wide,
            // pivoted at its centre. Clamp wrapping stops edge pixels bleeding across.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), texture.width);
        }
    }
}
