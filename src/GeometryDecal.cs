/*
 * Builds a decal mesh by cutting the meshes of nearby marked objects to a unit box in the decal's
 * local space. spawnDecal creates a new decal, and Update rebuilds an existing one when its
 * transform changes. Both first call collectObjects, which gathers marked objects with a physics
 * sphere query, and then constructDecal. constructDecal maps each source triangle into decal space
 * and copies triangles that lie wholly in the box. It clips the others in the XZ plane, sorts the
 * resulting points by angle and fans them into triangles. Results collect in shared static buffers
 * and are copied into the decal's own mesh, with UVs taken from local X and Z.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public partial class GeometryDecal : MonoBehaviour
{
    //this value is 96k for each triangle would we divide the box with 1 cut
    //with each mesh would add up to 26 per triangle maximum so this should be a resonable budget
    private const int MAXIMUM_DECAL_BASE = 32000;

    /// <summary>
    /// Shared scratch buffers reused by every decal build and doubled when a build outgrows them;
    /// the mesh is copied out at exact size afterwards, so only one build may run at a time.
    /// </summary>
    private static Vector3[] decalVertices = new Vector3[MAXIMUM_DECAL_BASE];
    private static Vector2[] decalUvs = new Vector2[MAXIMUM_DECAL_BASE];
    private static int[] decalTriangles = new int[MAXIMUM_DECAL_BASE * 3];
    /// <summary>
    /// Holds the clipped polygon of one triangle at a time. One clip writes at most 4 box corners,
    /// 3 triangle vertices and 4 crossings per edge, 19 points in all, which fits in the 32 slots.
    /// </summary>
    private static Vector3[] cropped = new Vector3[32];
    /// <summary>
    /// Angle of each cropped point around the polygon centre, kept at the same index as its point.
    /// </summary>
    private static float[] scores = new float[32];

    //this will give each time we ask for new interactables a different number to mark how much per batch
    private static uint collectionMarker = 0;

    //to check for changes in transform, don't update when it doesn't change
    private Vector3 lastPosition;
    private Quaternion lastRotation;
    private Vector3 lastLocalScale;

    public GameObject output;

    /// <summary>
    /// Takes the 2D cross product of each edge with the point's offset in the XZ plane; all three
    /// must be non-negative, so points on an edge count as inside and only one winding passes.
    /// Example: A=(0,0,0), B=(1,0,0), C=(0,0,1), P=(0.2,0,0.2) gives 0.6, 0.2 and 0.2, so the
    /// result is true, while swapping B and C gives -0.6 for the first product, so the result is
    /// false.
    /// </summary>
    private static bool InsideTriangleIgnoreY(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
    {
        float ax = C.x - B.x; float az = C.z - B.z;
        float bx = A.x - C.x; float bz = A.z - C.z;
        float cx = B.x - A.x; float cz = B.z - A.z;
        float apx = P.x - A.x; float apz = P.z - A.z;
        float bpx = P.x - B.x; float bpz = P.z - B.z;
        float cpx = P.x - C.x; float cpz = P.z - C.z;

        float aCROSSbp = ax * bpz - az * bpx;
        float cCROSSap = cx * apz - cz * apx;
        float bCROSScp;
        bCROSScp = bx * cpz - bz * cpx;

        return aCROSSbp >= 0 && bCROSScp >= 0 && cCROSSap >= 0;
    }

    /// <summary>
    /// XZ-plane dot product, used to order two crossing points along a triangle edge.
    /// </summary>
    private static float DotIgnoreY(Vector3 A, Vector3 B)
    {
        return A.x * B.x + A.z * B.z;
    }

    /// <summary>
    /// Solves the plane equation n·p + d = 0 for y at the point's x and z. Example: for the plane y
    /// = 0.2 (normal (0,1,0), distance -0.2) any point gets y = 0.2. When normal.y is zero the
    /// division yields infinity or NaN.
    /// </summary>
    private static Vector3 pointOnAPlaneWithSampledY(Vector3 point, Plane plane)
    {
        float avalue = (-plane.normal.z * point.z - plane.distance - plane.normal.x * point.x) / plane.normal.y;
        return new Vector3(point.x, avalue, point.z);
    }

    /// <summary>
    /// Works in decalContainer's local space, where the decal volume is the unit cube centred on
    /// the origin. It reads only the first MeshFilter found on each object or its children, writes
    /// into the shared static buffers, and needs a MeshFilter on decalContainer itself.
    /// </summary>
    private static void constructDecal(GameObject decalContainer, GameObject[] objects)
    {
        // Unit box spanning -0.5 to 0.5 on every axis, used for the full 3D inside tests.
        Bounds meshBounds = new Bounds(Vector3.zero, Vector3.one);

        int countedVertices = 0;

        // The four box corners in order around the XZ square; their y is replaced later, so only x
        // and z matter.
        Vector3[] boxCorners = new Vector3[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, -0.5f) };

        foreach (GameObject gameObject in objects)
        {
            // Objects with no MeshFilter on themselves or their children contribute nothing.
            if (!gameObject.GetComponentInChildren<MeshFilter>())
                continue;

            Mesh objectMesh = gameObject.GetComponentInChildren<MeshFilter>().sharedMesh;
            Vector3[] vertices = objectMesh.vertices;
            Vector3[] normals = objectMesh.normals;
            int[] triangles = objectMesh.triangles;

            // Object local space to world space, then world space to decal local space.
            Matrix4x4 transformMatrix = decalContainer.transform.worldToLocalMatrix * gameObject.transform.localToWorldMatrix;

            //foreach triangle in the mesh
            for (int i = 0; i < triangles.Length; i += 3)
            {
                // One triangle adds at most three vertices for each point of its clipped polygon.
                if (countedVertices + cropped.Length * 3 > decalVertices.Length)
                {
                    // decalTriangles is written at the same indices as decalVertices because every
                    // emitted vertex is used by exactly one index. The reserve of 32*3 = 96 covers
                    // the worst fan: 32 points make 30 triangles, which is 90 vertices.
                    Array.Resize(ref decalVertices, decalVertices.Length * 2);
                    Array.Resize(ref decalUvs, decalUvs.Length * 2);
                    Array.Resize(ref decalTriangles, decalTriangles.Length * 2);
                }

                // MultiplyPoint3x4 applies translation to positions, while MultiplyVector below
                // leaves it out for normals.
                Vector3[] triangleVertices = new Vector3[] { transformMatrix.MultiplyPoint3x4(vertices[triangles[i]]), transformMatrix.MultiplyPoint3x4(vertices[triangles[i + 1]]), transformMatrix.MultiplyPoint3x4(vertices[triangles[i + 2]]) };
                Vector3[] triangleNormals = new Vector3[] { transformMatrix.MultiplyVector(normals[triangles[i]]), transformMatrix.MultiplyVector(normals[triangles[i + 1]]), transformMatrix.MultiplyVector(normals[triangles[i + 2]]) };

                if (meshBounds.Contains(triangleVertices[0]) && meshBounds.Contains(triangleVertices[1]) && meshBounds.Contains(triangleVertices[2]))
                {
                    decalVertices[countedVertices] = triangleVertices[0] + triangleNormals[0] * 0.0f;
                    decalVertices[countedVertices + 1] = triangleVertices[1] + triangleNormals[1] * 0.0f;
                    decalVertices[countedVertices + 2] = triangleVertices[2] + triangleNormals[2] * 0.0f;

                    // U and V are the local x and z shifted by 0.5, so the box maps onto 0..1.
                    // Example: x = -0.5 gives u = 0, and z = 0.25 gives v = 0.75.
                    decalUvs[countedVertices].x = triangleVertices[0].x + 0.5f; decalUvs[countedVertices].y = triangleVertices[0].z + 0.5f;
                    decalUvs[countedVertices + 1].x = triangleVertices[1].x + 0.5f; decalUvs[countedVertices + 1].y = triangleVertices[1].z + 0.5f;
                    decalUvs[countedVertices + 2].x = triangleVertices[2].x + 0.5f; decalUvs[countedVertices + 2].y = triangleVertices[2].z + 0.5f;

                    // Each triangle gets its own three vertices, so every index equals its vertex
                    // position.
                    decalTriangles[countedVertices] = countedVertices;
                    decalTriangles[countedVertices + 1] = countedVertices + 1;
                    decalTriangles[countedVertices + 2] = countedVertices + 2;
                    countedVertices += 3;
                }
                else
                {
                    // A triangle with any corner outside the box in y is dropped whole; only x and
                    // z are clipped.
                    if (triangleVertices[0].y < -0.5f || triangleVertices[1].y < -0.5f || triangleVertices[2].y < -0.5f)
                        continue;

                    if (triangleVertices[0].y > 0.5f || triangleVertices[1].y > 0.5f || triangleVertices[2].y > 0.5f)
                        continue;

                    int localCount = 0;

                    // Used to lift the box corners onto the triangle's surface.
                    Plane trianglePlane = new Plane(triangleVertices[0], triangleVertices[1], triangleVertices[2]);

                    // A box corner whose XZ position lies within the triangle's XZ footprint
                    // becomes a polygon point at the triangle's height. Passing the vertices as 0,
                    // 2, 1 sets which projected winding the test accepts, and a triangle wound the
                    // other way finds no corners inside.
                    for (int cornerIndex = 0; cornerIndex < 4; cornerIndex++)
                        if (InsideTriangleIgnoreY(triangleVertices[0], triangleVertices[2], triangleVertices[1], boxCorners[cornerIndex]))
                            cropped[localCount++] = pointOnAPlaneWithSampledY(boxCorners[cornerIndex], trianglePlane);

                    // With all four corners inside, the square itself is the polygon. Otherwise
                    // the polygon is completed from triangle vertices inside the box and from the
                    // crossings of the triangle edges with the box sides.
                    if (localCount < 4)
                    {
                        for (int edge = 0; edge < 3; edge++)
                        {
                            Vector3 triangleVertex = triangleVertices[edge];
                            Vector3 triangleVertexNextEdge = triangleVertices[(edge + 1) % 3];
                            Vector3 triangleVertexEdge = triangleVertexNextEdge - triangleVertex;

                            if (meshBounds.Contains(triangleVertex))
                                cropped[localCount++] = triangleVertex;

                            // Counts the crossings of this edge with the four box sides.
                            int intersectionFound = 0;
                            Vector3 output = Vector3.zero;

                            for (int cornerIndex = 0; cornerIndex < 4; cornerIndex++)
                            {
                                Vector3 boxCornerA = boxCorners[cornerIndex];
                                Vector3 boxCornerB = boxCorners[(cornerIndex + 1) % 4];

                                if (LineIntersectionIgnoreY(triangleVertex, triangleVertexNextEdge, boxCornerA, boxCornerB, out output))
                                {
                                    if (intersectionFound == 0)
                                    {
                                        cropped[localCount++] = output;
                                        intersectionFound++;
                                    }
                                    else
                                    {
                                        // On a later crossing, projects the previous point and the
                                        // new one onto the edge direction so the point nearer
                                        // triangleVertex comes first. Example: for the edge from
                                        // x=-1 to x=1, a first crossing at 0.5 scores 3 and a
                                        // second at -0.5 scores 1, so the two are swapped and -0.5
                                        // goes first.
                                        Vector3 A = cropped[localCount - 1] - triangleVertex;
                                        Vector3 B = output - triangleVertex;
                                        if (DotIgnoreY(triangleVertexEdge, A) < DotIgnoreY(triangleVertexEdge, B))
                                            cropped[localCount++] = output;
                                        else
                                        {
                                               Vector3 temp = cropped[localCount - 1];
                                               cropped[localCount - 1] = output;
                                               cropped[localCount++] = temp;
                                        }

                                        intersectionFound++;
                                    }
                                }
                            }
                        }
                    }

                    // The points are averaged to give a centre for the angle sort.
                    Vector3 center = Vector3.zero;
                    //scores will hold the angle from the center, used for sorting too
                    for (int i2 = 0; i2 < localCount; i2++)
                    {
                        center += cropped[i2];
                    }

                    // With localCount at 0 this divides by zero, but the polygon is then discarded
                    // by the count check below.
                    center /= localCount;

                    for (int i2 = 0; i2 < localCount; i2++)
                    {
                        // Atan2 of the x offset against the z offset measures each point's angle
                        // from the +z axis around the centre.
                        scores[i2] = Mathf.Atan2(cropped[i2].x - center.x ,cropped[i2].z - center.z);
                    }

                    //Insert Sort the points of the clipped polygon clockwise
                    int j;
                    Vector3 swapPoint;
                    float swapAngle;
                    // Insertion sort by ascending angle; scores and cropped are swapped together
                    // so each angle stays with its point.
                    for (int i2 = 1; i2 < localCount; i2++)
                    {
                        for(j = i2; j > 0 && scores[j] < scores[j - 1]; j--)
                        {
                            swapAngle = scores[j - 1];
                            scores[j - 1] = scores[j];
                            scores[j] = swapAngle;
                            swapPoint = cropped[j - 1];
                            cropped[j - 1] = cropped[j];
                            cropped[j] = swapPoint;
                        }
                    }

                    // Fewer than 3 points enclose no area. The polygon is the overlap of a
                    // triangle and a square, so it is convex, and a fan from the last point covers
                    // it. Example: sorted p0..p3 give (p0,p1,p3) and (p1,p2,p3).
                    if (localCount >= 3)
                    {
                        //build triangles from polygon and append to array
                        for (int i2 = 0; i2 < localCount - 2; i2++)
                        {
                            decalVertices[countedVertices] = cropped[i2] + trianglePlane.normal * 0.0f;
                            decalVertices[countedVertices + 1] = cropped[i2 + 1] + trianglePlane.normal * 0.0f;
                            decalVertices[countedVertices + 2] = cropped[localCount - 1] + trianglePlane.normal * 0.0f;

                            // UVs come from the stored vertex position, using the same x, z + 0.5
                            // rule as above.
                            decalUvs[countedVertices].x = decalVertices[countedVertices].x + 0.5f;
                            decalUvs[countedVertices].y = decalVertices[countedVertices].z + 0.5f;

                            decalUvs[countedVertices + 1].x = decalVertices[countedVertices + 1].x + 0.5f;
                            decalUvs[countedVertices + 1].y = decalVertices[countedVertices + 1].z + 0.5f;

                            decalUvs[countedVertices + 2].x = decalVertices[countedVertices + 2].x + 0.5f;
                            decalUvs[countedVertices + 2].y = decalVertices[countedVertices + 2].z + 0.5f;

                            decalTriangles[countedVertices] = countedVertices;
                            decalTriangles[countedVertices + 1] = countedVertices + 1;
                            decalTriangles[countedVertices + 2] = countedVertices + 2;
                            countedVertices += 3;
                        }
                    }
                }
            }
        }

        // Exact-size copies, because the shared buffers are larger and are kept for the next
        // build.
        Vector3[] decalVerticesExact = new Vector3[countedVertices];
        Array.Copy(decalVertices, decalVerticesExact, countedVertices);

        Vector2[] decalUvsExact = new Vector2[countedVertices];
        Array.Copy(decalUvs, decalUvsExact, countedVertices);

        // Same length as the vertices, because each emitted vertex has exactly one index.
        int[] decalTrianglesExact = new int[countedVertices];
        Array.Copy(decalTriangles, decalTrianglesExact, countedVertices);

        // MeshFilter.mesh gives this object its own mesh instance, so Clear does not touch a
        // shared asset.
        Mesh decalMesh = decalContainer.GetComponent<MeshFilter>().mesh;
        decalMesh.Clear();
        decalMesh.vertices = decalVerticesExact;
        decalMesh.uv = decalUvsExact;
        decalMesh.triangles = decalTrianglesExact;
        // Normals come from the clipped faces rather than from the source meshes.
        decalMesh.RecalculateNormals();
    }

    /// <summary>
    /// Also runs in the editor because of ExecuteInEditMode; the rebuild happens only when
    /// position, rotation or local scale differs from the last build.
    /// </summary>
    void Update()
    {
        if (lastPosition != transform.position || lastRotation != transform.rotation || lastLocalScale != transform.localScale)
        {
            // Half the lossy scale's magnitude is half the diagonal of the scaled unit box, so the
            // sphere reaches every corner. Example: scale (2,2,2) has magnitude of about 3.46,
            // which gives a radius of about 1.73.
            GameObject[] affectedObjects = collectObjects(transform.position, transform.lossyScale.magnitude * 0.5f);
            constructDecal(gameObject, affectedObjects);

            lastPosition = transform.position;
            lastRotation = transform.rotation;
            lastLocalScale = transform.localScale;
        }
    }

    /// <summary>
    /// Only colliders whose own GameObject carries a DecalTarget count. Because the marker advances
    /// on each call, marks left by earlier calls don't block an object.
    /// </summary>
    private static GameObject[] collectObjects(Vector3 position, float radius)
    {
        Collider[] colliders = Physics.OverlapSphere(position, radius);

        collectionMarker++;
        List<GameObject> objects = new List<GameObject>();
        for (int i = 0; i < colliders.Length; i++)
        {
            DecalTarget target = colliders[i].gameObject.GetComponent<DecalTarget>();

            // A marker already equal to the current value means this object was added earlier in
            // this call through another of its colliders.
            if (target != null && target.collectionAlgorithmMarker != collectionMarker)
            {
                target.collectionAlgorithmMarker = collectionMarker;
                objects.Add(colliders[i].gameObject);
            }
        }

        return objects.ToArray();
    }
    //project the scene into the select area, this assumes decals have no childs
    public static GameObject spawnDecal(Vector3 position, Quaternion rotation, Vector3 scale, Material material, Transform parent)
    {
        // The new object gets only a MeshFilter and a MeshRenderer, not a GeometryDecal, so it is
        // not rebuilt when it moves later.
        GameObject decal = new GameObject();
        decal.transform.position = position;
        // The extra -90° turn about X points the decal's local y axis, the depth clipped to ±0.5,
        // along the given rotation's negative z.
        decal.transform.rotation = rotation * Quaternion.Euler(-90, 0, 0);
        decal.transform.localScale = scale;
        decal.AddComponent<MeshFilter>();
        MeshRenderer renderer = decal.AddComponent<MeshRenderer>();
        renderer.material = material;

        GameObject[] affectedObjects = collectObjects(position, scale.magnitude * 0.5f);
        constructDecal(decal, affectedObjects);
        // The parent is set after the build; changing parent keeps the world pose, so the mesh
        // built in local space still lines up.
        decal.transform.parent = parent;

        return decal;
    }
}
