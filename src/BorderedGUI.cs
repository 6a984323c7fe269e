/*
 * Builds a flat nine-slice mesh on the object's MeshFilter: a 4x4 grid of 16 vertices whose outer
 * rows and columns keep a fixed border size while the middle cell stretches to Wymiary. Build
 * allocates the arrays, writes the fixed triangle list, and calls UpdateSize and then UpdateUVs,
 * which fill positions and texture coordinates from the public fields. Those two can be called
 * again on their own after fields change, but only once Build has run, since they write into
 * arrays and a mesh that Build creates.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("Scripts/GUI/BorderedGUI")]
public class BorderedGUI : MonoBehaviour 
{
    public enum eZaczepienie 
    {
        LewyGorny,
        PrawyGorny,
        LewyDolny,
        PrawyDolny,
        Center,
    }

    // Public
    public Vector2 UvStart = new Vector2();
    public Vector2 UvWidth = new Vector2();
    /// <summary>
    /// Border in mesh units; BorderWidthUV is the same border in texture units, so corners keep
    /// their texels however large Wymiary gets.
    /// </summary>
    public Vector2 BorderWidth;
    public Vector2 BorderWidthUV;

    [HideInInspector]public Vector2 Pozycja = new Vector2();
    public Vector2 Wymiary = new Vector2();
    public eZaczepienie Zaczepienie = eZaczepienie.LewyGorny;

    // Private
    private Vector3[] newVertices;
    private Vector3[] newNormals;
    private int[]     newTriangles;
    private Vector2[] newUVs;

    private Mesh mesh;
    private float org_pos;

    void Awake()
    {
        Build();
    }

    public void Build()
    {
        // Vertex in row r, column c is r*4 + c.
        newVertices = new Vector3[16];
        newNormals = new Vector3[16];
        newUVs = new Vector2[16];
        newTriangles = new int[6*3*3]; //18 trójkątów, każdy składa się z 3 indexów

        int i = 0;    // set-up for 1 polygon
        for (int k=0; k!=3; k++) //dla każdego z trzech rzędów quadów
        {
            // Each cell takes two triangles from its corners in rows k and k+1; for k = 1 the left
            // cell is (4, 9, 5) and (4, 8, 9).
            newTriangles[i++] = 0 + k*4;
            newTriangles[i++] = 5 + k*4;
            newTriangles[i++] = 1 + k*4;

            newTriangles[i++] = 0 + k*4;
            newTriangles[i++] = 4 + k*4;
            newTriangles[i++] = 5 + k*4;

            newTriangles[i++] = 1 + k*4;
            newTriangles[i++] = 6 + k*4;
            newTriangles[i++] = 2 + k*4;

            newTriangles[i++] = 1 + k*4;
            newTriangles[i++] = 5 + k*4;
            newTriangles[i++] = 6 + k*4;

            newTriangles[i++] = 2 + k*4;
            newTriangles[i++] = 7 + k*4;
            newTriangles[i++] = 3 + k*4;

            newTriangles[i++] = 2 + k*4;
            newTriangles[i++] = 6 + k*4;
            newTriangles[i++] = 7 + k*4;
        }


        // The mesh is reused across Build calls and handed to the MeshFilter only once.
        if (!mesh) 
        {
            mesh = new Mesh();
            (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
        }

        // Vertices go in before UVs, colors and triangles, because Unity rejects arrays whose
        // length or indices don't match the vertex count.
        mesh.Clear();
        mesh.vertices = newVertices;
        mesh.normals = newNormals;

        UpdateSize();       

        UpdateUVs(); //ustaw początkowe uv

        mesh.subMeshCount = 1;
        mesh.SetTriangles(newTriangles, 0);

        //for default shader (unlit)
        Color[] c = new Color[mesh.vertexCount];
        for (int j = 0; j < mesh.vertexCount; j++)
        {
            c[j] = Color.white;
        }
        mesh.colors = c;

        mesh.RecalculateBounds();
    }

    // Update UVs based on the current data
    public void UpdateUVs()
    {
        // Example: UvStart (0.25, 0.5), UvWidth (0.25, 0.25) and BorderWidthUV (0.05, 0.05) give u
        // 0.25, 0.30, 0.45, 0.50 and v 0.50, 0.45, 0.30, 0.25, so vertex row 0 takes the top of
        // the region.
        float y = 1.0f-UvStart.y;
        newUVs[0] = new Vector2(UvStart.x, y);
        newUVs[1] = new Vector2(UvStart.x+BorderWidthUV.x, y);
        newUVs[2] = new Vector2(UvStart.x+UvWidth.x-BorderWidthUV.x, y);
        newUVs[3] = new Vector2(UvStart.x+UvWidth.x, y);


        y = 1.0f-UvStart.y - BorderWidthUV.y;
        newUVs[4] = new Vector2(UvStart.x, y);
        newUVs[5] = new Vector2(UvStart.x+BorderWidthUV.x, y);
        newUVs[6] = new Vector2(UvStart.x+UvWidth.x-BorderWidthUV.x, y);
        newUVs[7] = new Vector2(UvStart.x+UvWidth.x, y);


        y = 1.0f-UvStart.y - UvWidth.y + BorderWidthUV.y;
        newUVs[8] = new Vector2(UvStart.x, y);
        newUVs[9] = new Vector2(UvStart.x+BorderWidthUV.x, y);
        newUVs[10] = new Vector2(UvStart.x+UvWidth.x-BorderWidthUV.x, y);
        newUVs[11] = new Vector2(UvStart.x+UvWidth.x, y);


        y = 1.0f-UvStart.y - UvWidth.y;
        newUVs[12] = new Vector2(UvStart.x, y);
        newUVs[13] = new Vector2(UvStart.x+BorderWidthUV.x, y);
        newUVs[14] = new Vector2(UvStart.x+UvWidth.x-BorderWidthUV.x, y);
        newUVs[15] = new Vector2(UvStart.x+UvWidth.x, y);


        mesh.uv = newUVs;
    }

    // Update vertices based on the current data
    public void UpdateSize()
    {
        // Example: Wymiary (100, 40) and BorderWidth (8, 8) give columns at x 0, 8, 92, 100 and
        // rows at y 0, 8, 32, 40.
        float y = 0.0f;

        newVertices[0] = new Vector3(0.0f, y, 0);
        newVertices[1] = new Vector3(BorderWidth.x, y, 0);
        newVertices[2] = new Vector3(Wymiary.x-BorderWidth.x, y, 0);
        newVertices[3] = new Vector3(Wymiary.x, y, 0);

        y = 0.0f+BorderWidth.y;
        newVertices[4] = new Vector3(0.0f, y, 0);
        newVertices[5] = new Vector3(BorderWidth.x, y, 0);
        newVertices[6] = new Vector3(Wymiary.x-BorderWidth.x, y, 0);
        newVertices[7] = new Vector3(Wymiary.x, y, 0);

        y = 0.0f+Wymiary.y-BorderWidth.y;
        newVertices[8] = new Vector3(0.0f, y, 0);
        newVertices[9] = new Vector3(BorderWidth.x, y, 0);
        newVertices[10] = new Vector3(Wymiary.x-BorderWidth.x, y, 0);
        newVertices[11] = new Vector3(Wymiary.x, y, 0);

        y = 0.0f+Wymiary.y;
        newVertices[12] = new Vector3(0.0f, y, 0);
        newVertices[13] = new Vector3(BorderWidth.x, y, 0);
        newVertices[14] = new Vector3(Wymiary.x-BorderWidth.x, y, 0);
        newVertices[15] = new Vector3(Wymiary.x, y, 0);

        Vector2 pos = Pozycja;

        // LewyGorny has no case and leaves pos unchanged. Example: Pozycja (10, 20), Wymiary (100,
        // 40) and Center give pos (-40, 0), so vertex 0 ends at (-40, 0) and vertex 15 at (60,
        // 40).
        switch (Zaczepienie)
        {
        case eZaczepienie.Center:
            pos.x -= Wymiary.x/2;
            pos.y -= Wymiary.y/2;
            break;
        case eZaczepienie.PrawyGorny:
            pos.x -= Wymiary.x;
            break;
        case eZaczepienie.LewyDolny:
            // Rows run from the top edge at y 0 to the bottom edge at Wymiary.y, so bottom
            // anchors take the height off.
            pos.y -= Wymiary.y;
            break;
        case eZaczepienie.PrawyDolny:
            pos.x -= Wymiary.x;
            pos.y -= Wymiary.y;
            break;
        }

        for (int i=0; i!=16; i++)
        {
            newVertices[i].x += pos.x;
            newVertices[i].y += pos.y;
        }

        mesh.vertices = newVertices;
    }
    
    /// <summary>
    /// Runs whenever the editor draws gizmos, so changes to the public fields show in the scene
    /// view outside play mode.
    /// </summary>
    void OnDrawGizmos()
    {
        Build();
    }
}
