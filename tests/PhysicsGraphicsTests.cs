using System.Linq;
using LanleVan.Framework.Batching;
using LanleVan.Framework.Graph;
using LanleVan.Framework.Graph.Config;
using LanleVan.Framework.Graphics;
using LanleVan.Framework.Physics;
using LanleVan.Framework.Utility;
using UnityEngine;
using Xunit;

namespace LanleVan.Tests
{
    public class PhysicsGraphicsTests : EngineTest
    {
        /// <summary>
        /// Squeezer is the component type the crush detector is given as legal; SubSqueezer derives
        /// from it so a test can check whether subclasses also count.
        /// </summary>
        public class Squeezer : MonoBehaviour { }
        public class SubSqueezer : Squeezer { }

        /// <summary>
        /// Layer and Squeezer presence are set independently, so a test can make one side of a
        /// squeeze illegal in just one way.
        /// </summary>
        private static GameObject Wall(string name, int layer, bool squeezer)
        {
            GameObject go = new GameObject(name) { layer = layer };
            if (squeezer) go.AddComponent<Squeezer>();
            return go;
        }

        /// <summary>
        /// Both contact points share the same normal, so each collision pushes the body in a single
        /// direction.
        /// </summary>
        private static Collision Touch(GameObject other, Vector3 normal) { return new Collision(other, new ContactPoint(Vector3.zero, normal), new ContactPoint(Vector3.one, normal)); }

        /// <summary>Frames in which the engine hands the body these collisions each time; returns the callbacks seen.</summary>
        private static int Squeeze(float seconds, GameObject body, params Collision[] collisions)
        {
            // The callback is replaced on every call, so each Squeeze result counts only the
            // callbacks from its own run.
            int calls = 0;
            body.GetComponent<PhysicsDetector>().SetCallback(() => calls++);
            // Runs one frame per FrameTime until the given seconds have passed, so the number of
            // frames is about seconds divided by FrameTime, rounded up.
            for (float t = 0f; t < seconds; t += StandIn.FrameTime)
            {
                // Collisions are sent before each frame step, as stay contacts from a physics step
                // would be; with no collisions passed, frames pass with no contact at all.
                foreach (Collision c in collisions) body.SendMessage("OnCollisionStay", c);
                StandIn.Frame();
            }
            return calls;
        }

        [Fact]
        public void Detectors_CallBackOnLongSqueezeAndDeepContact()
        {
            GameObject body = new GameObject("Body");
            CrushDetector crush = body.AddComponent<CrushDetector>();
            // Layer 8 is the only legal layer and Squeezer the only legal component.
            crush.Init(null, new[] { 8 }, new[] { typeof(Squeezer) });
            GameObject floor = Wall("Floor", 8, false), press = Wall("Press", 8, true);
            StandIn.Frame();
            // A 0.08-second squeeze gives no callback while a 0.2-second one does, so the squeeze
            // must last a while before the detector fires.
            Assert.Equal(0, Squeeze(0.08f, body, Touch(floor, Vector3.up), Touch(press, Vector3.down)));
            Assert.True(Squeeze(0.2f, body, Touch(floor, Vector3.up), Touch(press, Vector3.down)) > 0);
            // With no contacts the count is zero, even directly after a squeezed run.
            Assert.Equal(0, Squeeze(0.2f, body));
            // Frames that run no physics step keep the last step's squeeze.
            Time.fixedDeltaTime = 0.05f;
            int squeezedAtLowPhysicsRate = Squeeze(0.3f, body, Touch(floor, Vector3.up), Touch(press, Vector3.down));
            // The step length is restored before the assert, so a failing assert does not leave
            // the slower physics rate in place for the rest of the test.
            Time.fixedDeltaTime = 0.02f;
            Assert.True(squeezedAtLowPhysicsRate > 0);

            GameObject cube = new GameObject("Cube");
            // A 2 by 2 by 2 box centred on the object, so its top face is at y = 1.
            cube.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            PenetrationDetector pen = cube.AddComponent<PenetrationDetector>();
            // Null filters; the next test shows that null layers and null components both accept
            // anything.
            pen.Init(null, null, null);
            StandIn.Frame();
            // A contact at y = 0.8 lies only 0.2 below the top face and gives no callback over 0.1
            // seconds.
            Assert.Equal(0, Squeeze(0.1f, cube, new Collision(press, new ContactPoint(new Vector3(0f, 0.8f, 0f), Vector3.down))));
            // A contact at y = 0.2 lies 0.8 below the top face, and a single frame of it gives
            // exactly one callback.
            Assert.Equal(1, Squeeze(StandIn.FrameTime, cube, new Collision(press, new ContactPoint(new Vector3(0f, 0.2f, 0f), Vector3.down))));
            Assert.Equal(0, Squeeze(0.1f, cube));
        }

        [Fact]
        public void Detectors_FilterLayersComponentsAndDirections()
        {
            GameObject body = new GameObject("Body");
            CrushDetector crush = body.AddComponent<CrushDetector>();
            crush.Init(null, new[] { 8 }, new[] { typeof(Squeezer) });
            StandIn.Frame();
            // Far carries a Squeezer but sits on layer 9, outside the legal layers.
            GameObject floor = Wall("Floor", 8, false), press = Wall("Press", 8, true), far = Wall("Far", 9, true);
            // A squeeze needs a legal squeezer, both sides on legal layers, and opposing pushes.
            Assert.Equal(0, Squeeze(0.3f, body, Touch(floor, Vector3.up), Touch(Wall("Other", 8, false), Vector3.down)));
            // Fails only on the layer of the opposing side.
            Assert.Equal(0, Squeeze(0.3f, body, Touch(far, Vector3.up), Touch(press, Vector3.down)));
            // Both pushes point up, so nothing opposes.
            Assert.Equal(0, Squeeze(0.3f, body, Touch(floor, Vector3.up), Touch(press, Vector3.up)));
            // Pairwise angles catch a squeeze whose normals don't cancel; five or more use the sum alone.
            Vector3 tilted = Quaternion.Euler(0f, 0f, 20f) * Vector3.down;
            Assert.True(Squeeze(0.3f, body, Touch(floor, Vector3.up), Touch(press, tilted), Touch(floor, Vector3.right)) > 0);
            Collision up = Touch(floor, Vector3.up), side = Touch(floor, Vector3.right);
            // Five contacts sum to about (1.342, 0.060, 0): up + up + right + tilted + down. That
            // is far from zero, so no squeeze is seen even though opposing pushes are present.
            Assert.Equal(0, Squeeze(0.3f, body, up, up, side, Touch(press, tilted), Touch(press, Vector3.down)));

            Assert.True(crush.IsOnLegalLayer(floor) && !crush.IsOnLegalLayer(far));
            // Null clears the layer filter so any layer passes, while the empty array below lets
            // no layer pass.
            crush.SetLegalLayers(null);
            Assert.True(crush.IsOnLegalLayer(far));
            crush.SetLegalLayers(new int[0]);
            Assert.False(crush.IsOnLegalLayer(floor));
            GameObject sub = new GameObject("Sub");
            sub.AddComponent<SubSqueezer>();
            // SubSqueezer is rejected, so a component matches only by its exact type, not by
            // inheritance.
            Assert.False(crush.HasLegalComponent(sub));
            crush.SetLegalComponents(null);
            Assert.True(crush.HasLegalComponent(sub));
        }

        /// <summary>
        /// A unit square in the xy plane with one normal for all four vertices, tangents with w =
        /// -1, and the same UVs in both UV channels.
        /// </summary>
        private static Mesh Quad(Vector3 normal)
        {
            Mesh m = new Mesh();
            m.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1f, 1f, 0f) };
            m.normals = Enumerable.Repeat(normal, 4).ToArray();
            m.tangents = Enumerable.Repeat(new Vector4(1f, 0f, 0f, -1f), 4).ToArray();
            m.uv = m.uv2 = new[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one };
            // Two triangles, 0-2-1 and 2-3-1, share the diagonal from vertex 1 to vertex 2.
            m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            return m;
        }

        private static MeshCombineUtility.MeshInstance Instance(Mesh mesh, Vector3 position, int subMesh = 0)
        {
            // The transform is a pure translation to position; position and subMeshIndex are also
            // stored on their own.
            return new MeshCombineUtility.MeshInstance { mesh = mesh, position = position, subMeshIndex = subMesh, transform = Matrix4x4.TRS(position, Quaternion.identity, Vector3.one), gameObjectName = mesh.name };
        }

        /// <summary>
        /// Vectors count as equal within a distance of 0.001.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-3f; }

        [Fact]
        public void MeshCombine_OffsetsIndicesAndMovesVertexData()
        {
            Mesh first = Quad(Vector3.back), second = Quad(new Vector3(1f, 1f, 0f).normalized);
            second.tangents = Enumerable.Repeat(new Vector4(1f, 1f, 0f, -1f), 4).ToArray();
            MeshCombineUtility.MeshInstance b = Instance(second, Vector3.zero);
            // The position field stays zero while the transform moves b by 10 in x and doubles x,
            // so the results show that Combine places vertices by transform.
            b.transform = Matrix4x4.TRS(new Vector3(10f, 0f, 0f), Quaternion.identity, new Vector3(2f, 1f, 1f));
            Mesh combined = MeshCombineUtility.Combine(new[] { Instance(first, Vector3.zero), b }, false, false);
            Assert.Equal(8, combined.vertexCount);
            // Vertex 5 is the second quad's vertex 1, (1, 0, 0): doubled in x to 2, then moved by
            // 10, giving 12.
            Assert.Equal(new Vector3(12f, 0f, 0f), combined.vertices[5]);
            // The second quad's indices are offset by 4, the first quad's vertex count.
            Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 4, 6, 5, 6, 7, 5 }, combined.triangles);
            // Normal (1, 1, 0) under the inverse transpose of a (2, 1, 1) scale becomes (0.5, 1,
            // 0) before normalizing.
            Assert.True(Near(new Vector3(0.5f, 1f, 0f).normalized, combined.normals[4]));
            // Tangent (1, 1, 0) is scaled directly to (2, 1, 0), unlike the normal, and its w sign
            // is kept.
            Assert.True(Near(new Vector3(2f, 1f, 0f).normalized, combined.tangents[4]));
            Assert.Equal(-1f, combined.tangents[7].w);
            Assert.Equal(Vector2.one, combined.uv2[7]);
            // With the last flag false, the source mesh keeps its vertices.
            Assert.Equal(4, first.vertexCount);

            // Two copies of one mesh are both copied whole before removeOldMesh empties it.
            Mesh shared = MeshCombineUtility.Combine(new[] { Instance(first, Vector3.zero), Instance(first, Vector3.one) }, false, true);
            Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 4, 6, 5, 6, 7, 5 }, shared.triangles);
            Assert.Equal(0, first.vertexCount);

            // Lighting groups: farthest first, nearest neighbours while under 12000 vertices.
            Mesh big = new Mesh { name = "Big" }, bigger = new Mesh { name = "Bigger" };
            // 7000 and 11998 vertices are each under 12000, but together they make 18998, so the
            // two cannot share a group.
            big.vertices = new Vector3[7000];
            bigger.vertices = new Vector3[11998];
            big.triangles = bigger.triangles = new[] { 0, 1, 2 };
            Mesh parts = Quad(Vector3.back);
            // Two extra vertices, 4 at (5, 0, 0) and 5 at (6, 0, 0), are used only by submesh 1,
            // whose triangle is 5-3-4.
            parts.vertices = parts.vertices.Concat(new[] { new Vector3(5f, 0f, 0f), new Vector3(6f, 0f, 0f) }).ToArray();
            parts.normals = parts.normals.Concat(parts.normals.Take(2)).ToArray();
            parts.tangents = parts.tangents.Concat(parts.tangents.Take(2)).ToArray();
            parts.uv = parts.uv2 = parts.uv.Concat(new[] { new Vector2(0.5f, 0.5f), Vector2.zero }).ToArray();
            parts.subMeshCount = 2;
            parts.SetTriangles(new[] { 5, 3, 4 }, 1);
            MeshCombineUtility.MeshInstance small = Instance(Quad(Vector3.back), new Vector3(99f, 0f, 0f));
            // The lightmap offsets scale the UV2 coordinates by (0.25, 0.25) and then add (0.5,
            // 0); the quad's (1, 1) becomes (0.75, 0.25).
            small.lightmapOffsets = new Vector4(0.25f, 0.25f, 0.5f, 0f);
            var meshes = MeshCombineUtility.CombineWithLighting(new[]
            {
                Instance(bigger, Vector3.zero), Instance(big, new Vector3(100f, 0f, 0f)), small,
                Instance(Quad(Vector3.back), new Vector3(50f, 0f, 0f), 3), Instance(parts, new Vector3(-20f, 0f, 0f), 1),
            }, false);
            // The first group is Big's 7000 vertices plus the small quad's 4. Parts' submesh gives
            // 3 vertices and Bigger stands alone. The instance asking for submesh 3 of a
            // one-submesh quad adds nothing.
            Assert.Equal(new[] { 7004, 3, 11998 }, meshes.Select(x => x.vertexCount));
            // Big's triangle comes first, then the small quad's indices offset by 7000.
            Assert.Equal(new[] { 0, 1, 2, 7000, 7002, 7001, 7002, 7003, 7001 }, meshes[0].triangles);
            Assert.Equal(new Vector2(0.75f, 0.25f), meshes[0].uv2[7003]);
            // Small's vertex 3, (1, 1, 0), is moved by 99 in x.
            Assert.Equal(new Vector3(100f, 1f, 0f), meshes[0].vertices[7003]);
            // Only the vertices that submesh 1 uses are copied, in triangle order 5, 3, 4: (6, 0,
            // 0), (1, 1, 0) and (5, 0, 0), each moved by -20 in x. They are then re-indexed 0, 1,
            // 2.
            Assert.Equal(new[] { new Vector3(-14f, 0f, 0f), new Vector3(-19f, 1f, 0f), new Vector3(-15f, 0f, 0f) }, meshes[1].vertices);
            Assert.Equal(new[] { 0, 1, 2 }, meshes[1].triangles);
            // Lighting groups turn normals by the inverse transpose as well.
            Assert.True(Near(new Vector3(0.5f, 1f, 0f).normalized, MeshCombineUtility.CombineWithLighting(new[] { b }, false)[0].normals[0]));
        }

        [Fact]
        public void Graphics_BuildConesDrawFrustumsGizmosAndRefreshShaders()
        {
            GameObject cone = CreatePrimative.CreateCone();
            Mesh mesh = cone.GetComponent<MeshFilter>().sharedMesh;
            // 48 vertices and 72 indices, which is 24 triangles.
            Assert.Equal(48, mesh.vertexCount);
            Assert.Equal(72, mesh.triangles.Length);
            Assert.True(Near(new Vector3(0.5f, 0f, 1f), mesh.vertices[12]));
            // The last 12 triangles use only vertices from 24 up, the second half of the vertex
            // array.
            Assert.True(mesh.triangles.Skip(36).All(i => i >= 24));
            // The second half's first normal is the negation of the first half's first normal.
            Assert.Equal(-mesh.normals[0], mesh.normals[24]);
            Assert.Same(mesh, cone.GetComponent<MeshCollider>().sharedMesh);
            Assert.Equal("Default-Diffuse", cone.renderer.sharedMaterial.name);

            // The matrix moves all debug drawing by 5 along z.
            DebugGraphics.Matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 5f), Quaternion.identity, Vector3.one);
            DebugGraphics.Color = Color.red;
            // Traced from the asserts: with a 90-degree field of view the half height equals the
            // distance. Near at 1 gives corners (±2, ±1), far at 10 gives (±20, ±10), so the 2
            // here acts as width over height.
            DebugGraphics.DrawFrustrum(90f, 10f, 1f, 2f);
            // Twelve red lines: four near edges, four far edges and four joining corners.
            Assert.Equal(12, StandIn.Drawn.Count(d => d.Kind == "GL.Line" && d.Color == Color.red));
            // Joins the near corner (-2, 1, 1) to the far corner (-20, 10, 10), both moved by 5 in
            // z.
            Assert.Contains(StandIn.Drawn, d => Near(d.Points[0], new Vector3(-2f, 1f, 6f)) && Near(d.Points[1], new Vector3(-20f, 10f, 15f)));
            Assert.Contains(StandIn.Drawn, d => Near(d.Points[0], new Vector3(2f, -1f, 6f)) && Near(d.Points[1], new Vector3(-2f, -1f, 6f)));

            // Clearing the list leaves only the gizmo draws for the asserts below.
            StandIn.Drawn.Clear();
            GameObject group = new GameObject("Group");
            // Scale 4 puts the children at local x ±1 at world x ±4.
            group.transform.localScale = new Vector3(4f, 4f, 4f);
            BatchingBounds bounds = group.AddComponent<BatchingBounds>();
            ChildBatchingBounds[] children = new[] { 1f, -1f }.Select(x =>
            {
                GameObject child = new GameObject("Part");
                child.transform.SetParent(group.transform, false);
                child.transform.localPosition = new Vector3(x, 0f, 0f);
                return child.AddComponent<ChildBatchingBounds>();
            }).ToArray();
            // The selected child is drawn first at alpha 0.5, then the group centre and the
            // sibling at alpha 0.25.
            children[0].OnDrawGizmosSelected();
            Color faint = new Color(0.8f, 0.2f, 0.2f, 0.25f);
            Assert.Equal(new[] { new Color(0.8f, 0.2f, 0.2f, 0.5f), faint, faint }, StandIn.Drawn.Select(d => d.Color));
            Assert.Equal(new[] { new Vector3(4f, 0f, 0f), Vector3.zero, new Vector3(-4f, 0f, 0f) }, StandIn.Drawn.Select(d => d.Points[0]));
            // A ChildBatchingBounds with no group above it ends its gizmo with a draw carrying
            // that text.
            new GameObject("Loose").AddComponent<ChildBatchingBounds>().OnDrawGizmosSelected();
            Assert.Equal("Unhooked.png", StandIn.Drawn.Last().Text);

            // Two materials name the same shader but give different sources, so at first they hold
            // different shader objects.
            Material first = new Material("Shader \"Test/Glow\" { SubShader { Pass { } } }"), second = new Material("Shader \"Test/Glow\" { }");
            Assert.NotSame(first.shader, second.shader);
            // Refreshing the second material returns true and makes it share the first's shader
            // object; null returns false.
            Assert.True(Shaders.ForceRefresh(second));
            Assert.Same(first.shader, second.shader);
            Assert.False(Shaders.ForceRefresh(null));

            // The curve draw is only required to run without throwing.
            new DrawAdapter().DrawCurve(Vector3.zero, Vector3.one, Vector3.up, Vector3.up, Color.white, 1f);
            Assert.Equal(0.01f, GraphInputConfig.Instance.ZoomSensitivity);
        }
    }
}
