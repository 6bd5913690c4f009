using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// MeshController, the warp mesh of the animation. Vertices 0-3 are the image corners and stay
/// fixed; vertex 4 + i is the start point of line i, which AnimationController moves along the
/// line, so the image (mapped by UVs at the rest positions) follows. RedLines shows the same
/// triangles as the mesh layer.
/// </summary>
public class MeshController : MonoBehaviour
{
    // * Serialized Fields, can be changed from a Editor
    [SerializeField] MeshFilter animatedMesh;
    [SerializeField] MeshFilter redLines;

    // * Private members
    private Vector3[] vertex3D = new Vector3[0];
    private static readonly Vector2[] CORNERS_UV = { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };

    // * Static variables
    public static MeshController Instance;

    // * Cached getters
    /// <summary>
    /// The animated mesh's vertices; empty while no mesh is built for animation.
    /// </summary>
    public Vector3[] Vertex3D { get => this.vertex3D; }
    public MeshFilter AnimatedMesh { get => this.animatedMesh; }
    public MeshFilter RedLines { get => this.redLines; }

    // * EventHandlers
    private void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // * CustomFunctions
    /// <summary>
    /// True builds the animated mesh over the current lines at their rest positions; false releases
    /// it. The given mesh is rebuilt at rest positions either way.
    /// </summary>
    public void NeedMeshForAnimation(bool need, Mesh mesh)
    {
        this.BuildMesh(mesh);
        if (need)
        {
            this.vertex3D = this.BuildMesh(this.animatedMesh.mesh);
        }
        else
        {
            this.animatedMesh.mesh.Clear();
            this.vertex3D = new Vector3[0];
        }
    }

    public void ClearMesh()
    {
        this.animatedMesh.mesh.Clear();
        this.redLines.mesh.Clear();
        this.vertex3D = new Vector3[0];
    }

    /// <summary>
    /// Called after the line has left the line data: the meshes are rebuilt from the remaining
    /// lines, so vertex 4 + i still belongs to line i.
    /// </summary>
    public void RemoveVertex(Line line)
    {
        this.BuildMesh(this.redLines.mesh);
        if (this.vertex3D.Length > 0)
        {
            this.vertex3D = this.BuildMesh(this.animatedMesh.mesh);
        }
    }

    public void ShowHideAdditionalMeshes(bool state)
    {
        this.redLines.gameObject.SetActive(state);
        // The lines are loaded one frame after AnimationLinesController starts.
        if (state && AnimationLinesController.Instance.LineData != null)
        {
            this.BuildMesh(this.redLines.mesh);
        }
    }

    /// <summary>
    /// Fills the mesh with the corners and the lines' start points at rest, their UVs and a
    /// Delaunay triangulation; returns the vertices.
    /// </summary>
    private Vector3[] BuildMesh(Mesh mesh)
    {
        List<Line> lines = AnimationLinesController.Instance.LineData.lines;
        Vector2[] uv = CORNERS_UV.Concat(lines.Select(line => (Vector2)line.StartPosition)).ToArray();
        // The same conversion AnimationController uses for the positions it animates.
        Vector3[] vertices = uv.Select(point =>
        {
            Vector3 position = VectorHelper.ConvertVector(VectorHelper.GetPosition(point), this.animatedMesh.transform);
            return new Vector3(position.x, position.y, Constants.VECTOR_Z_ZERO);
        }).ToArray();
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = Triangulate(vertices);
        return vertices;
    }

    /// <summary>
    /// Bowyer–Watson: starting from a triangle around all points, each point removes the
    /// triangles whose circumcircle holds it and joins the hole's edges to itself. Triangles are
    /// wound clockwise; a point equal to an earlier one is left out.
    /// </summary>
    private static int[] Triangulate(Vector3[] vertices)
    {
        int count = vertices.Length;
        List<Vector2> points = vertices.Select(vertex => (Vector2)vertex).ToList();
        float minX = points.Min(p => p.x), minY = points.Min(p => p.y);
        float size = System.Math.Max(System.Math.Max(points.Max(p => p.x) - minX, points.Max(p => p.y) - minY), 1f) * 100f;
        points.Add(new Vector2(minX - size, minY - size));
        points.Add(new Vector2(minX + 2f * size, minY - size));
        points.Add(new Vector2(minX - size, minY + 2f * size));

        List<int[]> triangles = new List<int[]> { new[] { count, count + 1, count + 2 } };
        for (int i = 0; i < count; i++)
        {
            List<int[]> bad = triangles.FindAll(t => InCircumcircle(points[t[0]], points[t[1]], points[t[2]], points[i]));
            List<int[]> edges = new List<int[]>();
            foreach (int[] t in bad)
            {
                for (int e = 0; e < 3; e++)
                {
                    int a = t[e], b = t[(e + 1) % 3];
                    // An edge of two bad triangles is inside the hole; only the hole's border stays.
                    int shared = edges.FindIndex(edge => edge[0] == b && edge[1] == a || edge[0] == a && edge[1] == b);
                    if (shared >= 0)
                    {
                        edges.RemoveAt(shared);
                    }
                    else
                    {
                        edges.Add(new[] { a, b });
                    }
                }
            }
            triangles.RemoveAll(bad.Contains);
            triangles.AddRange(edges.Select(edge => new[] { edge[0], edge[1], i }));
        }

        List<int> result = new List<int>();
        foreach (int[] t in triangles.Where(t => t.All(index => index < count)))
        {
            Vector2 ab = points[t[1]] - points[t[0]], ac = points[t[2]] - points[t[0]];
            bool clockwise = ab.x * ac.y - ab.y * ac.x < 0f;
            result.AddRange(clockwise ? t : new[] { t[0], t[2], t[1] });
        }
        return result.ToArray();
    }

    private static bool InCircumcircle(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
    {
        // Sign of the in-circle determinant, made independent of the triangle's winding.
        double ax = a.x - p.x, ay = a.y - p.y, bx = b.x - p.x, by = b.y - p.y, cx = c.x - p.x, cy = c.y - p.y;
        double det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
        double orientation = (b.x - a.x) * (double)(c.y - a.y) - (b.y - a.y) * (double)(c.x - a.x);
        return det * orientation > 0;
    }
}
