using System.Linq;
using UnityEngine;
using Xunit;

public class DecalTests
{
    /// <summary>A DecalTarget with a mesh of the given triangles and a box collider around them.</summary>
    private static GameObject target(Vector3 position, Vector3[] vertices, params int[] triangles)
    {
        GameObject go = new GameObject("target");
        go.transform.position = position;
        Mesh mesh = new Mesh { vertices = vertices, triangles = triangles };
        mesh.RecalculateNormals();
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = mesh.bounds.center;
        box.size = mesh.bounds.size + Vector3.one * 0.01f;
        go.AddComponent<DecalTarget>();
        return go;
    }

    /// <summary>Area of the triangles seen from above; with onlyY, of those at that local height.</summary>
    private static float area(Mesh mesh, float? onlyY = null)
    {
        Vector3[] v = mesh.vertices;
        float sum = 0f;
        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            Vector3 a = v[mesh.triangles[i]], b = v[mesh.triangles[i + 1]], c = v[mesh.triangles[i + 2]];
            if (onlyY == null || Mathf.Abs(a.y - onlyY.Value) < 1e-4f)
            {
                sum += Mathf.Abs((b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x)) * 0.5f;
            }
        }
        return sum;
    }

    private static Mesh spawn(Vector3 position, Vector3 scale)
    {
        return GeometryDecal.spawnDecal(position, Quaternion.Euler(90, 0, 0), scale, new Material(Shader.Find("Decal")), null).GetComponent<MeshFilter>().sharedMesh;
    }

    [Fact]
    public void SpawnDecalCopiesTrianglesInsideItsBoxWholeAndCutsTheOthersWithUvsFromLocalXz()
    {
        EngineHost.Reset();
        // A 6x5 floor whose diagonal crosses the decal's box, so both its triangles are cut; a second
        // collider must not collect it twice.
        Vector3[] floor = { new Vector3(-3, 0, -2), new Vector3(-3, 0, 3), new Vector3(3, 0, 3), new Vector3(3, 0, -2) };
        target(new Vector3(10, 0, 10), floor, 0, 1, 2, 0, 2, 3).AddComponent<BoxCollider>();
        // A small step 0.25 above it lies wholly inside the box.
        Vector3[] step = { new Vector3(-0.2f, 0, -0.2f), new Vector3(-0.2f, 0, 0.2f), new Vector3(0.2f, 0, -0.2f) };
        target(new Vector3(10, 0.25f, 10), step, 0, 1, 2);
        // A mesh with a collider but no DecalTarget is left out.
        GameObject other = new GameObject("other");
        other.transform.position = new Vector3(10, 0.1f, 10);
        other.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = step, triangles = new[] { 0, 1, 2 }, normals = new Vector3[3] };
        other.AddComponent<BoxCollider>();
        GameObject parent = new GameObject("decals");
        Material material = new Material(Shader.Find("Decal"));

        GameObject decal = GeometryDecal.spawnDecal(new Vector3(10, 0, 10), Quaternion.Euler(90, 0, 0), new Vector3(2, 1, 2), material, parent.transform);

        Assert.Same(parent.transform, decal.transform.parent);
        Assert.Same(material, decal.GetComponent<MeshRenderer>().sharedMaterial);
        Mesh mesh = decal.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] vertices = mesh.vertices;
        Assert.Equal(vertices.Length, mesh.triangles.Length);
        for (int i = 0; i < vertices.Length; i++)
        {
            Assert.True(new Bounds(Vector3.zero, Vector3.one * 1.001f).Contains(vertices[i]), vertices[i].ToString());
            Assert.Equal(vertices[i].x + 0.5f, mesh.uv[i].x, 4);
            Assert.Equal(vertices[i].z + 0.5f, mesh.uv[i].y, 4);
        }
        Assert.Equal(1f, area(mesh, 0f), 3);
        // The step in the decal's local space (half the size in x and z), its three corners in order.
        Vector3[] stepLocal = vertices.Where(v => Mathf.Abs(v.y - 0.25f) < 1e-4f).ToArray();
        Assert.Equal(new[] { new Vector3(-0.1f, 0.25f, -0.1f), new Vector3(-0.1f, 0.25f, 0.1f), new Vector3(0.1f, 0.25f, -0.1f) }, stepLocal);
        Assert.Equal(3, vertices.Length - vertices.Count(v => Mathf.Abs(v.y) < 1e-4f));

        // A dense mesh gives more vertices than the first buffers hold: every triangle is kept.
        Vector3[] dense = new Vector3[36000];
        int[] denseTriangles = new int[dense.Length];
        for (int i = 0; i < dense.Length; i++)
        {
            dense[i] = new Vector3(i / 3 % 100 * 0.008f - 0.4f + (i % 3 == 1 ? 0.005f : 0f), 0, i / 300 * 0.006f - 0.4f + (i % 3 == 2 ? 0.005f : 0f));
            denseTriangles[i] = i;
        }
        target(new Vector3(30, 0, 30), dense, denseTriangles);
        Assert.Equal(dense.Length, spawn(new Vector3(30, 0, 30), new Vector3(2, 1, 2)).vertices.Length);
    }

    [Fact]
    public void ADecalRebuildsInUpdateOnlyWhenItMoved()
    {
        EngineHost.Reset();
        Vector3[] floor = { new Vector3(-3, 0, -2), new Vector3(-3, 0, 4), new Vector3(3, 0, 4), new Vector3(3, 0, -2) };
        GameObject ground = target(Vector3.zero, floor, 0, 1, 2, 0, 2, 3);
        GameObject decal = new GameObject("decal");
        MeshFilter filter = decal.AddComponent<MeshFilter>();
        decal.AddComponent<GeometryDecal>();
        decal.transform.position = new Vector3(3, 0, 0);

        EngineHost.Frame();
        Assert.Equal(0.5f, area(filter.sharedMesh), 3);

        decal.transform.position = Vector3.zero;
        EngineHost.Frame();
        Assert.Equal(1f, area(filter.sharedMesh), 3);

        ground.transform.position = new Vector3(3, 0, 0);
        EngineHost.Frame();
        Assert.Equal(1f, area(filter.sharedMesh), 3);

        decal.transform.localScale = new Vector3(4, 1, 4);
        EngineHost.Frame();
        // Now over x from -2 to 2, the floor from 0 to 6: half of the box.
        Assert.Equal(0.5f, area(filter.sharedMesh), 3);
    }

    [Fact]
    public void TrianglesAreCutToTheBoxInXzAndDroppedWhenTheyLeaveItInY()
    {
        EngineHost.Reset();
        // One vertex inside: the corner square of the box that the triangle covers.
        target(new Vector3(0, 0, 0), new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 3), new Vector3(3, 0, 0) }, 0, 1, 2);
        Assert.Equal(0.25f, area(spawn(Vector3.zero, Vector3.one)), 3);

        // An edge crossing the box twice.
        target(new Vector3(20, 0, 0), new[] { new Vector3(-3, 0, 0), new Vector3(0, 0, 3), new Vector3(3, 0, 0) }, 0, 1, 2);
        Assert.Equal(0.5f, area(spawn(new Vector3(20, 0, 0), Vector3.one)), 3);

        // The box inside a sloped triangle: the box's corners, lifted onto the triangle's plane.
        target(new Vector3(40, 0, 0), new[] { new Vector3(-3, -0.3f, -3), new Vector3(0, 0, 3), new Vector3(3, 0.3f, -3) }, 0, 1, 2);
        Mesh sloped = spawn(new Vector3(40, 0, 0), Vector3.one);
        Assert.Equal(1f, area(sloped), 3);
        Assert.All(sloped.vertices, v => Assert.Equal(0.1f * v.x, v.y, 4));

        // A vertex above or below the box drops the whole triangle.
        target(new Vector3(60, 0, 0), new[] { new Vector3(0, 0, 0), new Vector3(0, 0.6f, 3), new Vector3(3, 0, 0) }, 0, 1, 2);
        Assert.Empty(spawn(new Vector3(60, 0, 0), Vector3.one).vertices);
        target(new Vector3(80, 0, 0), new[] { new Vector3(0, 0, 0), new Vector3(0, -0.6f, 3), new Vector3(3, 0, 0) }, 0, 1, 2);
        Assert.Empty(spawn(new Vector3(80, 0, 0), Vector3.one).vertices);

        // Near the box but beside it in XZ: nothing.
        target(new Vector3(100, 0, 0), new[] { new Vector3(0.6f, 0, 0), new Vector3(0.6f, 0, 0.3f), new Vector3(0.8f, 0, 0) }, 0, 1, 2);
        Assert.Empty(spawn(new Vector3(100, 0, 0), Vector3.one).vertices);
    }

    [Fact]
    public void ADecalOnAnElementOfABuiltLevelTakesItsTopFace()
    {
        Play.start(5);
        Transform b1 = LevelBase5.b1.gameObject.transform;
        b1.gameObject.AddComponent<DecalTarget>();
        Mesh mesh = spawn(b1.position + Vector3.up * b1.lossyScale.y * 0.5f, b1.lossyScale * 0.5f);
        Assert.NotEmpty(mesh.vertices);
    }
}
