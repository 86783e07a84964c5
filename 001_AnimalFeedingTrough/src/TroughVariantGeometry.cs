/*
 * Reshapes an already-built straight trough model into the requested variant, and gives
 * per-variant box collider centres and sizes. Apply is the entry point: it sets the root scale,
 * then, by variant, hides centred supports, shortens and bends the existing children around a
 * circle, or discards the children and rebuilds a corner L or a round chicken bowl from
 * colliderless primitives. The rebuilds take their materials from the old children, matched by
 * name, so they must run on the unmodified model, and they return before destroying anything if a
 * material is missing. Curved timbers and feed surfaces get new meshes built here; other parts are
 * only moved, rotated or scaled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AnimalFeedingTrough {
/// <summary>
/// Holds no state; each call works only on the GameObject or Transform it is given.
/// </summary>
internal static class TroughVariantGeometry {
        /// <summary>
        /// Box centre in model space. ChickenBowl's y of 0.17 is half its 0.34 height in
        /// ColliderSize, so that box sits on y = 0, as does the default 0.5 centre with height 1.
        /// Corner is shifted toward −X, +Z, the side where BuildCornerModel lays out the L's arms.
        /// Variants other than ChickenBowl, Corner and Small take the 0.5 height.
        /// </summary>
        internal static Vector3 ColliderCenter(TroughVariant variant) {
            if (variant == TroughVariant.ChickenBowl) return new Vector3(0f, 0.17f, 0f);
            return variant == TroughVariant.Corner
                ? new Vector3(-0.55f, 0.42f, 0.55f)
                : new Vector3(0f, variant == TroughVariant.Small ? 0.34f : 0.5f, 0f);
        }

        /// <summary>
        /// Any variant without its own arm, including CornerCompact and CornerTiny, gets the 5.24 ×
        /// 1 × 1.34 default size.
        /// </summary>
        internal static Vector3 ColliderSize(TroughVariant variant) => variant switch {
            TroughVariant.Compact => new Vector3(3.41f, 1f, 1.12f),
            TroughVariant.Small => new Vector3(2.05f, 0.65f, 1.06f),
            TroughVariant.Curved => new Vector3(4.55f, 1f, 2.05f),
            TroughVariant.Corner => new Vector3(3.55f, 1f, 3.55f),
            TroughVariant.CurvedCompact => new Vector3(3.35f, 1f, 1.72f),
            TroughVariant.CurvedTiny => new Vector3(2.3f, 0.72f, 1.26f),
            TroughVariant.ChickenBowl => new Vector3(1.55f, 0.34f, 1.55f),
            _ => new Vector3(5.24f, 1f, 1.34f)
        };

        /// <summary>
        /// X scale factor Apply puts on the root. For CurvedCompact and CurvedTiny, Apply replaces
        /// this root scale; their factors 0.7 and 0.46 are applied by ShortenAlongX instead. Corner
        /// values are overwritten when the corner rebuild resets the root scale.
        /// </summary>
        internal static float LengthScale(TroughVariant variant) => variant switch {
            TroughVariant.Compact => 0.65f,
            TroughVariant.Small => 0.38f,
            TroughVariant.Corner => 0.48f,
            TroughVariant.CornerCompact => 0.34f,
            TroughVariant.CornerTiny => 0.23f,
            TroughVariant.Curved => 1f,
            TroughVariant.CurvedCompact => 0.7f,
            TroughVariant.CurvedTiny => 0.46f,
            _ => 1f,
        };

        /// <summary>
        /// Root scale is set first; the later steps work on child transforms in root-local space.
        /// The corner and chicken-bowl rebuilds reset the root scale to one, so for them this scale
        /// survives only if the rebuild returns early. Worked: Compact gets (0.65, 1, 0.82) and
        /// Small gets (0.38, 0.6, 0.78).
        /// </summary>
        internal static void Apply(GameObject model, TroughVariant variant) {
            float scale = LengthScale(variant);
            Vector3 localScale = new Vector3(scale, 1f, 1f);
            if (variant == TroughVariant.Compact) localScale = new Vector3(scale, 1f, .82f);
            if (variant == TroughVariant.Small) localScale = new Vector3(scale, .6f, .78f);
            // CurvedCompact and CurvedTiny keep root x at 1, so no root x scale distorts the
            // circle Bend lays the parts on; their length is cut by ShortenAlongX below.
            if (variant == TroughVariant.CurvedCompact) localScale = Vector3.one;
            if (variant == TroughVariant.CurvedTiny) localScale = new Vector3(1f, .72f, .8f);
            model.transform.localScale = localScale;
            // Only Small and CurvedTiny lose the support parts standing at x ≈ 0.
            if (variant == TroughVariant.Small || variant == TroughVariant.CurvedTiny) RemoveMiddleSupportPair(model.transform);
            if (variant == TroughVariant.Curved || variant == TroughVariant.CurvedCompact || variant == TroughVariant.CurvedTiny) {
                // Shortening must come before Bend: ConvertLongTimbersToContinuousCurves builds
                // the curved beams from the timbers' current position and x scale, so the
                // shortened lengths are what get bent.
                if (variant == TroughVariant.CurvedCompact) ShortenAlongX(model.transform, 0.7f);
                else if (variant == TroughVariant.CurvedTiny) ShortenAlongX(model.transform, 0.46f);
                // Smaller variants get tighter circles. With radius 6.5 a child at x = 1.3, z = 0
                // is turned 0.2 rad (about 11.5°) and moved to about (1.291, 0.130).
                float radius = variant == TroughVariant.CurvedTiny ? 3.25f : variant == TroughVariant.CurvedCompact ? 4.8f : 6.5f;
                Bend(model.transform, radius);
            } else if (variant == TroughVariant.Corner || variant == TroughVariant.CornerCompact || variant == TroughVariant.CornerTiny) {
                MakeCorner(model);
                // Set after MakeCorner because the rebuild resets the root scale to one; these
                // shrink the whole L equally in x and z.
                if (variant == TroughVariant.CornerCompact) model.transform.localScale = new Vector3(.72f, .85f, .72f);
                if (variant == TroughVariant.CornerTiny) model.transform.localScale = new Vector3(.52f, .68f, .52f);
            } else if (variant == TroughVariant.ChickenBowl) {
                MakeChickenBowl(model);
            }
        }

        /// <summary>
        /// Replaces every direct child with a round bowl: a flat cylinder bottom, 20 wooden slats
        /// in a ring, four iron bands and four X braces on that ring, four feet and a hidden feed
        /// disc. Materials come from the old parts, matched by name suffix or exact name; when
        /// several parts match, the last one scanned wins.
        /// </summary>
        private static void MakeChickenBowl(GameObject model) {
            Transform root = model.transform;
            Material wall = null, bottom = null, iron = null, feed = null;
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
                Renderer renderer = child.GetComponent<Renderer>();
                if (!renderer || !renderer.sharedMaterial) continue;
                if (child.name.EndsWith(" outward rim", System.StringComparison.Ordinal)) wall = renderer.sharedMaterial;
                else if (child.name == "Basin bottom") bottom = renderer.sharedMaterial;
                else if (child.name.EndsWith(" iron leg and band", System.StringComparison.Ordinal)) iron = renderer.sharedMaterial;
                else if (child.name == TroughModelV3.FeedName) feed = renderer.sharedMaterial;
            }
            // If any of the four materials was not found, the children stay as they were and the
            // root keeps the scale Apply set.
            if (!wall || !bottom || !iron || !feed) return;

            // Only direct children are collected; destroying each takes its descendants with it,
            // and the list is built before any part is destroyed.
            List<GameObject> oldParts = new List<GameObject>();
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
                if (child != root && child.parent == root) oldParts.Add(child.gameObject);
            foreach (GameObject part in oldParts) Object.DestroyImmediate(part);
            // The root transform is reset so the fixed coordinates below are in unscaled model
            // units.
            root.localPosition = Vector3.zero; root.localRotation = Quaternion.identity; root.localScale = Vector3.one;

            const int wallSlats = 20;
            GameObject basin = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            basin.name = "Round chicken bowl bottom"; basin.transform.SetParent(root, false);
            basin.transform.localPosition = new Vector3(0f, 0.105f, 0f);
            basin.transform.localScale = new Vector3(1.2f, 0.035f, 1.2f);
            // The primitive's own collider is removed, leaving only its mesh and renderer.
            Object.DestroyImmediate(basin.GetComponent<Collider>());
            basin.GetComponent<Renderer>().sharedMaterial = bottom;
            // Slat width is the chord of one 18° step on a 0.65 ring, 1.3 · sin(π/20) ≈ 0.203,
            // plus 0.025 overlap, giving ≈ 0.228, so neighbouring slats meet without gaps.
            float outerRadius = 1.3f * Mathf.Sin(Mathf.PI / wallSlats) + 0.025f;
            for (int i = 0; i < wallSlats; i++) {
                float angle = i * Mathf.PI * 2f / wallSlats;
                // Yawing each slat by its own angle turns its local x axis along the ring's
                // tangent, so the width runs along the wall and the 0.16 depth points outward.
                AddJointCube(root, "Round wooden wall",
                    new Vector3(Mathf.Sin(angle) * .65f, .19f, Mathf.Cos(angle) * .65f),
                    new Vector3(outerRadius, .20f, .16f), Quaternion.Euler(0f, angle * Mathf.Rad2Deg, 0f), wall);
            }

            // Four bands at 90° steps on a 0.735 ring, just outside the slats' outer face at 0.65
            // + 0.08 = 0.73.
            for (int i = 0; i < 4; i++) {
                float angle = i * Mathf.PI * .5f;
                AddJointCube(root, "Round bowl iron band",
                    new Vector3(Mathf.Sin(angle) * .735f, .19f, Mathf.Cos(angle) * .735f),
                    new Vector3(.1f, .22f, .035f), Quaternion.Euler(0f, angle * Mathf.Rad2Deg, 0f), iron);
            }
            // Braces sit halfway between the bands, at 45°, 135°, 225° and 315°, on a 0.737 ring
            // slightly beyond them.
            for (int i = 0; i < 4; i++) {
                float angle = (45f + i * 90f) * Mathf.Deg2Rad;
                Vector3 anchor = new Vector3(Mathf.Sin(angle) * .737f, .19f, Mathf.Cos(angle) * .737f);
                float yaw = angle * Mathf.Rad2Deg;
                // The two braces share an anchor and are rolled +38° and −38° before the yaw, so
                // they cross as an X on the outer face.
                AddJointCube(root, "Round bowl X brace A", anchor, new Vector3(.045f, .19f, .025f), Quaternion.Euler(0f, yaw, 38f), iron);
                AddJointCube(root, "Round bowl X brace B", anchor, new Vector3(.045f, .19f, .025f), Quaternion.Euler(0f, yaw, -38f), iron);
            }
            // Feet use the bottom material and stand on a 0.48 ring at the braces' diagonal
            // angles; each is 0.11 tall centred at 0.055, so it rests on y = 0.
            for (int i = 0; i < 4; i++) {
                float angle = (45f + i * 90f) * Mathf.Deg2Rad;
                AddJointCube(root, "Chicken bowl foot",
                    new Vector3(Mathf.Sin(angle) * .48f, .055f, Mathf.Cos(angle) * .48f),
                    new Vector3(.22f, .11f, .22f), Quaternion.identity, bottom);
            }

            // The new disc keeps TroughModelV3.FeedName, so the name checks in this class still
            // find it; at y 0.255 it sits inside the slat wall, whose top is at 0.19 + 0.10 =
            // 0.29.
            GameObject surface = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            surface.name = TroughModelV3.FeedName; surface.transform.SetParent(root, false);
            surface.transform.localPosition = new Vector3(0f, 0.255f, 0f);
            surface.transform.localScale = new Vector3(1.08f, .018f, 1.08f);
            Object.DestroyImmediate(surface.GetComponent<Collider>());
            surface.GetComponent<Renderer>().sharedMaterial = feed;
            // The feed surface is created hidden.
            surface.SetActive(false);
        }

        /// <summary>
        /// Deactivates, rather than destroys, direct children with one of the support names whose x
        /// is within 0.01 of the centre; parts with the same names at other x stay active.
        /// </summary>
        private static void RemoveMiddleSupportPair(Transform root) {
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
                if (child == root || child.parent != root || Mathf.Abs(child.localPosition.x) > .01f) continue;
                bool supportPart = child.name == "Front foot" || child.name == "Rear foot" ||
                                   child.name == "Front iron leg and band" || child.name == "Rear iron leg and band" ||
                                   child.name == "Cross support";
                if (supportPart) child.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Maps the straight trough onto a circle of the given radius centred at (0, radius) in xz.
        /// x is taken as arc length, so a point turns by x / radius radians, and z sets its
        /// distance from that centre to radius − z. Timbers become continuous meshes first; every
        /// other direct child is moved and yawed as a whole.
        /// </summary>
        private static void Bend(Transform root, float radius) {
            ConvertLongTimbersToContinuousCurves(root, radius);
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
                // Renamed curved timbers are skipped: their meshes are already bent and their
                // transforms reset to identity.
                if (child == root || child.parent != root || child.name.EndsWith(" continuous curved", System.StringComparison.Ordinal)) continue;
                float x = child.localPosition.x, z = child.localPosition.z, angle = x / radius;
                Vector3 position = child.localPosition;
                float curveOffset = radius - z;
                position.x = Mathf.Sin(angle) * curveOffset;
                position.z = radius - Mathf.Cos(angle) * curveOffset;
                child.localPosition = position;
                // The −angle yaw is put before the existing rotation, so each part turns with the
                // curve at its new spot while keeping its own orientation.
                child.localRotation = Quaternion.Euler(0f, -angle * Mathf.Rad2Deg, 0f) * child.localRotation;
                MeshFilter filter = child.GetComponent<MeshFilter>();
                // Only the feed mesh has its vertices bent as well; the other parts stay straight
                // pieces placed along the arc.
                if (child.name == TroughModelV3.FeedName && filter && filter.sharedMesh) filter.sharedMesh = BendMesh(filter.sharedMesh, radius);
            }
        }

        /// <summary>
        /// Multiplies direct children's x positions by factor; with 0.7 a part at x = 2 moves to
        /// 1.4. Rim timbers and the basin bottom also have their x scale cut so their length
        /// shrinks with the spacing; other parts keep their size.
        /// </summary>
        private static void ShortenAlongX(Transform root, float factor) {
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
                if (child == root || child.parent != root) continue;
                Vector3 p = child.localPosition; p.x *= factor; child.localPosition = p;
                if (child.name.EndsWith(" outward rim", System.StringComparison.Ordinal) || child.name == "Basin bottom") {
                    Vector3 s = child.localScale; s.x *= factor; child.localScale = s;
                }
                if (child.name == TroughModelV3.FeedName) {
                    MeshFilter filter = child.GetComponent<MeshFilter>();
                    // The feed mesh is copied with Object.Instantiate before its vertices are
                    // scaled, so the source mesh keeps its shape.
                    if (filter && filter.sharedMesh) { var mesh = Object.Instantiate(filter.sharedMesh); var vs = mesh.vertices; for (int i=0;i<vs.Length;i++) vs[i].x*=factor; mesh.vertices = vs; mesh.RecalculateBounds(); filter.sharedMesh = mesh; }
                }
            }
        }



        /// <summary>
        /// Turns each direct child that is a rim timber or the basin bottom into one smooth
        /// 32-section curved beam; a match without a MeshFilter is left as it is.
        /// </summary>
        private static void ConvertLongTimbersToContinuousCurves(Transform root, float radius) {
            List<Transform> timbers = new List<Transform>();
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
                if (child.parent == root && (child.name.EndsWith(" outward rim", System.StringComparison.Ordinal) || child.name == "Basin bottom"))
                    timbers.Add(child);
            }
            foreach (Transform timber in timbers) {
                MeshFilter filter = timber.GetComponent<MeshFilter>();
                if (!filter) continue;
                // The beam is computed from the timber's root-local position and scale alone; its
                // rotation is not read and is then reset to identity.
                filter.sharedMesh = CreateContinuousCurvedBeam(timber.localPosition, timber.localScale, radius, 32, timber.name);
                timber.name += " continuous curved";
                // The new vertices are already in root space, so the transform goes to identity;
                // keeping the old position or scale would offset or stretch the beam a second
                // time.
                timber.localPosition = Vector3.zero;
                timber.localRotation = Quaternion.identity;
                timber.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Builds a box of the given centre and size bent around the radius. Each of the sections +
        /// 1 rings holds the four cross-section corners at one x step, passed through BendPoint so
        /// straight edges become arcs. With 32 sections that is 33 · 8 + 8 = 272 vertices and 32 ·
        /// 24 + 12 = 780 indices, matching the list capacities.
        /// </summary>
        private static Mesh CreateContinuousCurvedBeam(Vector3 center, Vector3 size, float radius, int sections, string sourceName) {
            List<Vector3> vertices = new List<Vector3>((sections + 1) * 8 + 8);
            List<Vector2> uv = new List<Vector2>((sections + 1) * 8 + 8);
            List<int> triangles = new List<int>(sections * 24 + 12);
            float minX = center.x - size.x * .5f, y0 = center.y - size.y * .5f, y1 = center.y + size.y * .5f;
            float minZ = center.z - size.z * .5f, maxZ = center.z + size.z * .5f;
            // Corner order per ring is bottom-near, top-near, top-far, bottom-far in z, so strip
            // pairs (0,1), (1,2), (2,3), (3,0) give the near side, top, far side and bottom.
            Vector3[,] rings = new Vector3[sections + 1, 4];
            for (int i = 0; i <= sections; i++) {
                float v = i / (float)sections;
                float x = Mathf.Lerp(minX, minX + size.x, v);
                rings[i, 0] = BendPoint(x, y0, minZ, radius);
                rings[i, 1] = BendPoint(x, y1, minZ, radius);
                rings[i, 2] = BendPoint(x, y1, maxZ, radius);
                rings[i, 3] = BendPoint(x, y0, maxZ, radius);
            }
            // Four continuous side strips plus capped ends.  Every side has shared ring
            // positions in every segment, which is what makes it one bent timber rather
            // than several nearly-flat cuboids with tiny corner creases.
            AddCurvedBeamStrip(vertices, uv, triangles, rings, sections, 0, 1);
            AddCurvedBeamStrip(vertices, uv, triangles, rings, sections, 1, 2);
            AddCurvedBeamStrip(vertices, uv, triangles, rings, sections, 2, 3);
            AddCurvedBeamStrip(vertices, uv, triangles, rings, sections, 3, 0);
            // The start cap lists its corners in the opposite order from the end cap, so the two
            // caps face opposite ways.
            AddBeamCap(vertices, uv, triangles, rings[0, 0], rings[0, 3], rings[0, 2], rings[0, 1]);
            AddBeamCap(vertices, uv, triangles, rings[sections, 0], rings[sections, 1], rings[sections, 2], rings[sections, 3]);
            Mesh mesh = new Mesh { name = sourceName + " continuous curved mesh" };
            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uv);
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// The same mapping Bend applies to transforms. With radius 6.5, (1.3, y, 0) becomes about
        /// (1.291, y, 0.130), while (1.3, y, 0.5) lands on the 6.0 circle at about (1.192, y,
        /// 0.620); y passes through unchanged.
        /// </summary>
        private static Vector3 BendPoint(float x, float y, float z, float radius) {
            float angle = x / radius;
            float curveOffset = radius - z;
            return new Vector3(Mathf.Sin(angle) * curveOffset, y, radius - Mathf.Cos(angle) * curveOffset);
        }

        /// <summary>
        /// Appends two vertices per ring, corner first then corner second, with u running 0 to 1
        /// along the length and v 0 or 1 across, then one quad per section.
        /// </summary>
        private static void AddCurvedBeamStrip(List<Vector3> vertices, List<Vector2> uv, List<int> triangles,
                                               Vector3[,] rings, int sections, int first, int second) {
            int start = vertices.Count;
            for (int i = 0; i <= sections; i++) {
                float v = i / (float)sections;
                vertices.Add(rings[i, first]);
                vertices.Add(rings[i, second]);
                uv.Add(new Vector2(v, 0f));
                uv.Add(new Vector2(v, 1f));
            }
            for (int i = 0; i < sections; i++) {
                // Ring i's pair starts at start + 2i, so the next ring's pair is two indices
                // further on.
                int bottom = start + i * 2;
                int top = bottom + 2;
                AddQuad(triangles, bottom, bottom + 1, top + 1, top);
            }
        }

        /// <summary>
        /// One flat quad with its own four vertices; the order a, b, c, d sets which way it faces.
        /// </summary>
        private static void AddBeamCap(List<Vector3> vertices, List<Vector2> uv, List<int> triangles,
                                       Vector3 a, Vector3 b, Vector3 c, Vector3 d) {
            int start = vertices.Count;
            vertices.Add(a); vertices.Add(b); vertices.Add(c); vertices.Add(d);
            uv.Add(new Vector2(0f, 0f)); uv.Add(new Vector2(1f, 0f)); uv.Add(new Vector2(1f, 1f)); uv.Add(new Vector2(0f, 1f));
            AddQuad(triangles, start, start + 1, start + 2, start + 3);
        }

        /// <summary>
        /// Splits quad a-b-c-d into triangles a-b-c and a-c-d with the same winding, so both halves
        /// face the same way.
        /// </summary>
        private static void AddQuad(List<int> triangles, int a, int b, int c, int d) {
            triangles.Add(a); triangles.Add(b); triangles.Add(c);
            triangles.Add(a); triangles.Add(c); triangles.Add(d);
        }

        /// <summary>
        /// Copies the mesh with Object.Instantiate and bends each vertex with the BendPoint
        /// formula, leaving y as is; normals and bounds are recomputed for the new shape.
        /// </summary>
        private static Mesh BendMesh(Mesh source, float radius) {
            Mesh mesh = Object.Instantiate(source); mesh.name = source.name + " curved"; var vertices = mesh.vertices;
            for (int i=0;i<vertices.Length;i++) { float angle=vertices[i].x/radius; float z=vertices[i].z; vertices[i].x=Mathf.Sin(angle)*(radius-z); vertices[i].z=radius-Mathf.Cos(angle)*(radius-z); }
            mesh.vertices = vertices; mesh.RecalculateNormals(); mesh.RecalculateBounds(); return mesh;
        }


        /// <summary>
        /// All corner variants get the same rebuild; their size differences come from the scale
        /// Apply sets afterwards.
        /// </summary>
        private static void MakeCorner(GameObject model) {
            BuildCornerModel(model.transform);
        }

        /// <summary>
        /// Replaces every direct child with an L-shaped trough whose arms run along −X and +Z from
        /// an elbow at the origin. Like MakeChickenBowl it reads four materials from the old parts
        /// and returns early when one is missing; here the iron material comes from a part whose
        /// name ends in " foot".
        /// </summary>
        private static void BuildCornerModel(Transform root) {
            Material wall = null, bottom = null, iron = null, feed = null;
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true)) {
                Renderer renderer = child.GetComponent<Renderer>();
                if (!renderer || !renderer.sharedMaterial) continue;
                if (child.name.EndsWith(" outward rim", System.StringComparison.Ordinal)) wall = renderer.sharedMaterial;
                else if (child.name == "Basin bottom") bottom = renderer.sharedMaterial;
                else if (child.name.EndsWith(" foot", System.StringComparison.Ordinal)) iron = renderer.sharedMaterial;
                else if (child.name == TroughModelV3.FeedName) feed = renderer.sharedMaterial;
            }
            if (!wall || !bottom || !iron || !feed) return;

            List<GameObject> oldParts = new List<GameObject>();
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
                if (child != root && child.parent == root) oldParts.Add(child.gameObject);
            foreach (GameObject part in oldParts) Object.DestroyImmediate(part);
            root.localPosition = Vector3.zero; root.localRotation = Quaternion.identity; root.localScale = Vector3.one;

            // Wall timbers are 0.55 tall centred at 0.625, spanning 0.35 to 0.9, the same heights
            // as the mitered elbow wedge. The inner walls are 0.65 shorter so they stop before the
            // inner elbow.
            const float wallLength = 2.6f;
            const float wallOffset = .625f;
            const float innerWallLength = wallLength - .65f;
            const float supportDistance = 2.5f;

            // Each arm's floor slab runs 2.75 from the origin, and the small elbow slab fills the
            // square from 0 to 0.395 on the outer corner.
            AddJointCube(root, "Corner floor X", new Vector3(-1.375f, .385f, 0f), new Vector3(2.75f, .16f, .79f), Quaternion.identity, bottom);
            AddJointCube(root, "Corner floor Z", new Vector3(0f, .385f, 1.375f), new Vector3(.79f, .16f, 2.75f), Quaternion.identity, bottom);
            AddJointCube(root, "Corner floor elbow", new Vector3(.1975f, .385f, -.1975f), new Vector3(.395f, .16f, .395f), Quaternion.identity, bottom);

            // Outer walls run from the origin out to 2.6 along each arm, 0.505 off the centre line
            // on the outer side.
            AddJointCube(root, "Outer wall X", new Vector3(-wallLength * .5f, wallOffset, -.505f), new Vector3(wallLength, .55f, .23f), Quaternion.identity, wall);
            AddJointCube(root, "Outer wall Z", new Vector3(.505f, wallOffset, wallLength * .5f), new Vector3(.23f, .55f, wallLength), Quaternion.identity, wall);
            // Inner walls are centred at −(2.6 + 0.65) / 2 = −1.625 with length 1.95, spanning
            // −2.6 to −0.65, where the 0.26 elbow post at −0.52 begins.
            AddJointCube(root, "Inner wall X", new Vector3(-(wallLength + .65f) * .5f, wallOffset, .505f), new Vector3(innerWallLength, .55f, .23f), Quaternion.identity, wall);
            AddJointCube(root, "Inner wall Z", new Vector3(-.505f, wallOffset, (wallLength + .65f) * .5f), new Vector3(.23f, .55f, innerWallLength), Quaternion.identity, wall);

            // One square 26 cm timber forms the interior elbow post. The rear ends are two
            // independent square closures.
            AddJointCube(root, "Inner elbow structural post", new Vector3(-.52f, .405f, .52f), new Vector3(.26f, .99f, .26f), Quaternion.identity, wall);
            // Each closed end caps its arm at 2.75 from the origin, the far end of the floor
            // slabs.
            AddJointCube(root, "Closed end X", new Vector3(-2.75f, .62f, 0f), new Vector3(.3f, .58f, 1.3f), Quaternion.identity, wall);
            AddJointCube(root, "Closed end Z", new Vector3(0f, .62f, 2.75f), new Vector3(1.3f, .58f, .3f), Quaternion.identity, wall);
            // The outer walls start at the origin, so the wedge fills the outer corner past their
            // ends.
            AddMiteredOuterElbow(root, wall);

            // Only the first anchor's x and the second anchor's z are read; the helpers fix the
            // other coordinates.
            AddCornerSupportX(root, new Vector3(-supportDistance, 0f, -.39f), iron, bottom, "Left end");
            AddCornerSupportZ(root, new Vector3(.39f, 0f, supportDistance), iron, bottom, "Right end");
            AddCornerSupportElbow(root, iron, bottom);
            // These two supports belong to the closed ends of the L, not to the middle of either run.
            AddJointCube(root, "Left inner end foot", new Vector3(-supportDistance, .16f, .39f), new Vector3(.34f, .36f, .27f), Quaternion.identity, bottom);
            AddJointCube(root, "Left end cross support", new Vector3(-supportDistance, .25f, 0f), new Vector3(.25f, .16f, 1.05f), Quaternion.identity, bottom);
            AddJointCube(root, "Left inner end iron band", new Vector3(-supportDistance, .6f, .626f), new Vector3(.1f, .58f, .025f), Quaternion.identity, iron);
            AddJointCube(root, "Right inner end foot", new Vector3(-.39f, .16f, supportDistance), new Vector3(.27f, .36f, .34f), Quaternion.identity, bottom);
            AddJointCube(root, "Right end cross support", new Vector3(0f, .25f, supportDistance), new Vector3(1.05f, .16f, .25f), Quaternion.identity, bottom);
            AddJointCube(root, "Right inner end iron band", new Vector3(-.626f, .6f, supportDistance), new Vector3(.025f, .58f, .1f), Quaternion.identity, iron);

            // Outer face bracing: short diagonal braces on each wall.
            foreach (float x in new float[]{ -.65f, -2.05f }) AddExteriorCrossX(root, new Vector3(x, .66f, -.626f), iron, "Outer X wall brace");
            // Braces sit 0.626 from the centre line, just past each wall's outer face at 0.505 +
            // 0.115 = 0.62.
            foreach (float x in new float[]{ -1.1f, -1.92f }) AddExteriorCrossX(root, new Vector3(x, .66f, .626f), iron, "Inner wall outer-face brace");
            foreach (float z in new float[]{ .65f, 2.05f }) AddExteriorCrossZ(root, new Vector3(.626f, .66f, z), iron, "Outer Z wall brace");
            foreach (float z in new float[]{ 1.1f, 1.92f }) AddExteriorCrossZ(root, new Vector3(-.626f, .66f, z), iron, "Inner wall outer-face brace");

            // Hidden after creation, like the chicken-bowl feed disc.
            GameObject surface = CreateLFeedSurface(root, feed);
            surface.SetActive(false);
        }

        /// <summary>
        /// Two flat quads at y 0.75: one spans x −2.6 to 0.37 and z ±0.37, the other x ±0.37 and z
        /// 0.37 to 2.6, so they meet along z = 0.37 without overlap. UVs repeat 4 times along each
        /// arm and once across.
        /// </summary>
        private static GameObject CreateLFeedSurface(Transform root, Material material) {
            GameObject surface = new GameObject(TroughModelV3.FeedName); surface.transform.SetParent(root, false);
            const float y = .75f, d = .37f, U = 2.6f;
            Vector3[] vertices = {
                new Vector3(-U,y,-d), new Vector3(d,y,-d), new Vector3(d,y,d), new Vector3(-U,y,d),
                new Vector3(-d,y,d), new Vector3(d,y,d), new Vector3(d,y,U), new Vector3(-d,y,U)
            };
            Vector2[] uv = { new Vector2(0,0), new Vector2(4,0), new Vector2(4,1), new Vector2(0,1),
                             new Vector2(0,0), new Vector2(1,0), new Vector2(1,4), new Vector2(0,4) };
            // Both quads use the same index pattern from their first vertex, so they face the same
            // way.
            int[] triangles = { 0,2,1, 0,3,2, 4,6,5, 4,7,6 };
            Mesh mesh = new Mesh { name = "AFT continuous L-shaped feed surface" };
            mesh.vertices = vertices; mesh.uv = uv; mesh.triangles = triangles; mesh.RecalculateNormals(); mesh.RecalculateBounds();
            surface.AddComponent<MeshFilter>().sharedMesh = mesh;
            surface.AddComponent<MeshRenderer>().sharedMaterial = material;
            return surface;
        }
        /// <summary>
        /// Extrudes a five-point outline from y 0.35 to 0.9 into a solid wedge: a 0.62 square at
        /// the outer corner with its inner corner cut by a diagonal from (0.39, 0) to (0, −0.39).
        /// </summary>
        private static GameObject AddMiteredOuterElbow(Transform root, Material material) {
            Vector2[] outline = {
                new Vector2(0f,-.62f), new Vector2(.62f,-.62f), new Vector2(.62f,0f), new Vector2(.39f,0f), new Vector2(0f,-.39f)
            };
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> triangles = new List<int>();
            // Bottom and top rings share one planar UV map, x / 0.62 and (z + 0.62) / 0.62, each
            // running 0 to 1 across the square.
            for (int i=0;i<outline.Length;i++) { vertices.Add(new Vector3(outline[i].x,.35f,outline[i].y)); uv.Add(new Vector2(outline[i].x/.62f,(outline[i].y+.62f)/.62f)); }
            for (int i=0;i<outline.Length;i++) { vertices.Add(new Vector3(outline[i].x,.9f,outline[i].y)); uv.Add(new Vector2(outline[i].x/.62f,(outline[i].y+.62f)/.62f)); }
            // Caps are fans from vertex 0, which works because the outline is convex; the top
            // cap's indices run in reverse so it faces the other way from the bottom.
            for (int i=1;i<outline.Length-1;i++) { triangles.Add(0);triangles.Add(i);triangles.Add(i+1);triangles.Add(outline.Length);triangles.Add(outline.Length+i+1);triangles.Add(outline.Length+i); }
            // Each side face gets its own four vertices, so normals stay flat per face instead of
            // being averaged around the corners.
            for (int i=0;i<outline.Length;i++) {
                int next=(i+1)%outline.Length; int start=vertices.Count;
                vertices.Add(new Vector3(outline[i].x,.9f,outline[i].y)); vertices.Add(new Vector3(outline[next].x,.9f,outline[next].y));
                vertices.Add(new Vector3(outline[next].x,.35f,outline[next].y)); vertices.Add(new Vector3(outline[i].x,.35f,outline[i].y));
                uv.Add(new Vector2(0,1));uv.Add(new Vector2(1,1));uv.Add(new Vector2(1,0));uv.Add(new Vector2(0,0));
                AddQuad(triangles,start,start+1,start+2,start+3);
            }
            Mesh mesh = new Mesh { name = "AFT mitered outer elbow mesh" };
            mesh.SetVertices(vertices); mesh.SetUVs(0, uv); mesh.SetTriangles(triangles, 0); mesh.RecalculateNormals(); mesh.RecalculateBounds();
            GameObject wedge = new GameObject("Mitered outer elbow timber"); wedge.transform.SetParent(root,false);
            wedge.AddComponent<MeshFilter>().sharedMesh = mesh; wedge.AddComponent<MeshRenderer>().sharedMaterial = material; return wedge;
        }

        /// <summary>
        /// A foot and flush iron band for an X-arm support at anchor.x: the foot at z −0.39 and the
        /// band at −0.626, on the outer wall's face.
        /// </summary>
        private static void AddCornerSupportX(Transform root, Vector3 anchor, Material iron, Material support, string label) {
            AddJointCube(root, label + " foot", new Vector3(anchor.x, .16f, -.39f), new Vector3(.34f, .36f, .27f), Quaternion.identity, support);
            AddJointCube(root, label + " flush iron band", new Vector3(anchor.x, .6f, -.626f), new Vector3(.1f, .58f, .025f), Quaternion.identity, iron);
        }

        /// <summary>
        /// The Z-arm counterpart, reading only anchor.z, with x and z swapped from
        /// AddCornerSupportX.
        /// </summary>
        private static void AddCornerSupportZ(Transform root, Vector3 anchor, Material iron, Material support, string label) {
            AddJointCube(root, label + " foot", new Vector3(.39f, .16f, anchor.z), new Vector3(.27f, .36f, .34f), Quaternion.identity, support);
            AddJointCube(root, label + " flush iron band", new Vector3(.626f, .6f, anchor.z), new Vector3(.025f, .58f, .1f), Quaternion.identity, iron);
        }

        /// <summary>
        /// Support at the outer elbow corner: one square foot and a band on each of the two outer
        /// faces.
        /// </summary>
        private static void AddCornerSupportElbow(Transform root, Material iron, Material support) {
            AddJointCube(root, "Elbow foot", new Vector3(.46f, .14f, -.46f), new Vector3(.28f, .34f, .28f), Quaternion.identity, support);
            AddJointCube(root, "Elbow flush band X", new Vector3(.39f, .6f, -.626f), new Vector3(.1f, .58f, .025f), Quaternion.identity, iron);
            AddJointCube(root, "Elbow flush band Z", new Vector3(.626f, .6f, -.39f), new Vector3(.025f, .58f, .1f), Quaternion.identity, iron);
        }

        /// <summary>
        /// A crossing pair of thin iron cubes rolled ±38° about z, for walls that run along x.
        /// </summary>
        private static void AddExteriorCrossX(Transform root, Vector3 center, Material iron, string label) {
            AddJointCube(root, label + " A", center, new Vector3(.055f, .36f, .018f), Quaternion.Euler(0f, 0f, 38f), iron);
            AddJointCube(root, label + " B", center, new Vector3(.055f, .36f, .018f), Quaternion.Euler(0f, 0f, -38f), iron);
        }

        /// <summary>
        /// The same pair rolled ±38° about x for walls that run along z, with the thin side moved
        /// to x.
        /// </summary>
        private static void AddExteriorCrossZ(Transform root, Vector3 center, Material iron, string label) {
            AddJointCube(root, label + " A", center, new Vector3(.018f, .36f, .055f), Quaternion.Euler(38f, 0f, 0f), iron);
            AddJointCube(root, label + " B", center, new Vector3(.018f, .36f, .055f), Quaternion.Euler(-38f, 0f, 0f), iron);
        }

        /// <summary>
        /// Every rebuilt box part comes through here: a unit cube scaled to size and placed in the
        /// parent's local space, given the material as its shared material, so no material copy is
        /// made.
        /// </summary>
        private static GameObject AddJointCube(Transform parent, string name, Vector3 position,
                                               Vector3 scale, Quaternion rotation, Material material) {
            GameObject segment = GameObject.CreatePrimitive(PrimitiveType.Cube);
            segment.name = name; segment.transform.SetParent(parent, false);
            segment.transform.localPosition = position; segment.transform.localScale = scale; segment.transform.localRotation = rotation;
            // The cube's own collider is destroyed at once, so the rebuilt parts add no colliders
            // to the model.
            Object.DestroyImmediate(segment.GetComponent<Collider>());
            segment.GetComponent<Renderer>().sharedMaterial = material;
            return segment;
        }
    
    }
}
