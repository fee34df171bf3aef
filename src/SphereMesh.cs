/*
 * Builds a UV sphere on the attached MeshFilter at start and whenever inspector values change.
 * Rows run from the south pole (y = -radius) to the north pole, each row a ring of vertices.
 * Inverted flips the normals and the triangle winding so the faces point inward.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class SphereMesh : MonoBehaviour {

    [Tooltip("Set up winding and normals so the inside of the sphere is visible.")]
    public bool inverted;

    public float radius = 1.0f;
    public int longitudinalDivisions = 32;
    public int latitudinalDivisions = 16;

    public Vector2 firstUVCorner = Vector2.zero;
    public Vector2 secondUVCorner = Vector2.one;

    void Start() {
        UpdateMesh();
    }
    void OnValidate() {
        UpdateMesh();
    }

    void UpdateMesh() {
        // Zero or negative divisions return early and leave the current mesh untouched.
        if (latitudinalDivisions <= 0 || longitudinalDivisions <= 0)
            return;

        MeshFilter meshFilter = EvbeDex.Find.ComponentOrCreate<MeshFilter>(gameObject);
        // Each call makes a new mesh, and HideAndDontSave keeps it out of the saved scene.
        Mesh mesh = new Mesh();
        mesh.hideFlags = HideFlags.HideAndDontSave;
        meshFilter.mesh = mesh;

        // With the defaults 16 and 32: 18 rows by 33 columns gives 594 vertices and 2·32·17 = 1088
        // triangles, i.e. 3264 indices.
        int latCount = latitudinalDivisions + 2;
        // The extra column repeats longitude 0 at 2π, so u runs from the first UV corner to the
        // second without wrapping at the seam.
        int lonCount = longitudinalDivisions + 1;
        int vertexCount = lonCount * latCount;

        Vector3[] vertices = new Vector3[vertexCount];
        Vector3[] normals = new Vector3[vertexCount];
        Vector2[] uvs = new Vector2[vertexCount];

        int triangleCount = 2 * (lonCount - 1) * (latCount - 1);
        int[] indices = new int[3 * triangleCount];

        int v = 0;
        int t = 0;
        for (int lat = 0; lat < latCount; lat++) {
            float lattitudeUV = (float)lat / (latCount - 1);
            // Row 0 maps to -π/2 (the south pole) and the last row to +π/2.
            float lattitude = lattitudeUV * Mathf.PI - (Mathf.PI / 2.0f);

            int firstVertIndex = v;

            float cosLat = Mathf.Cos(lattitude);
            for (int lon = 0; lon < lonCount; lon++) {
                float longitudeUV = (float)lon / (lonCount - 1);
                float longitude = longitudeUV * Mathf.PI * 2.0f;

                Vector3 pointOnSphere = new Vector3 (Mathf.Sin(longitude) * cosLat, Mathf.Sin(lattitude), Mathf.Cos(longitude) * cosLat);

                vertices[v] = pointOnSphere * radius;
                normals[v] = inverted ? -pointOnSphere : pointOnSphere;
                uvs[v] = new Vector2(Mathf.LerpUnclamped(firstUVCorner.x, secondUVCorner.x, longitudeUV),
                    Mathf.LerpUnclamped(firstUVCorner.y, secondUVCorner.y, lattitudeUV));

                // Every vertex except in the first row and the last column closes a quad with the
                // previous row and the next column as two triangles. Inverted swaps the last two
                // indices of each triangle to reverse the winding.
                if (lat != 0 && lon != lonCount - 1) {
                    int prevLatFirstVertIndex = firstVertIndex - lonCount;

                    int nextLonIndex = lon + 1;
                    int currentLatCurrentLon = firstVertIndex + lon;
                    int currentLatNextLon = firstVertIndex + nextLonIndex;
                    int prevLatNextLon = prevLatFirstVertIndex + nextLonIndex;
                    int prevLatCurrentLon = prevLatFirstVertIndex + lon;

                    indices[t++] = currentLatCurrentLon;
                    indices[t++] = inverted ? currentLatNextLon : prevLatCurrentLon;
                    indices[t++] = inverted ? prevLatCurrentLon : currentLatNextLon;

                    indices[t++] = currentLatNextLon;
                    indices[t++] = inverted ? prevLatNextLon : prevLatCurrentLon;
                    indices[t++] = inverted ? prevLatCurrentLon : prevLatNextLon;
                }

                v++;
            }
        }

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = indices;
        mesh.uv = uvs;
    }
}
