/*
 * Component whose MeshFilter mesh is rebuilt whenever its width by height grid size changes, and
 * which computes per-vertex offsets from a deformation effect. Awake builds the mesh and attaches
 * the settings component for the current mode. Start caches the renderer and filter that Update
 * uses and numbers the grid vertices. In debug builds, Update reacts to inspector edits of the
 * mode and grid size and saves the active effect's values into sBackup, so returning to a mode
 * restores them.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public partial class Sprite : Object2D {
    public int width = 4;
    public int height = 4;
    public DFXMode deformation;
    public ImageAttributes image = new ImageAttributes();
    [HideInInspector] public BackupBuffer sBackup = new BackupBuffer();

    [HideInInspector] private int[] tMatrix;
    [HideInInspector] private int tWidth = 4;
    [HideInInspector] private int tHeight = 4;
    [HideInInspector] private DFXMode tDeformation;
    [HideInInspector] private Settings tFxSettings;

    [HideInInspector] private MeshRenderer tRenderer;
    [HideInInspector] private MeshFilter tFilter;

    [HideInInspector] private Vector2[] _deform;

    private void Awake() {
        Debug.Log("AWAKE");
        MeshRenderer tRenderer = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
        if (tRenderer.sharedMaterial == null) {
            tRenderer.sharedMaterial = Object2D.defaultMaterial;
        }

        MeshFilter tFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
        tWidth = width;
        tHeight = height;
        tFilter.sharedMesh = Create2FacesPlane(name);
        tDeformation = deformation;

        BackupData tData = sBackup.GetBackup(tDeformation);
        if (!tFxSettings)
            tFxSettings = DFX.AddSettingsScript(tDeformation, gameObject, tData);
    }
    private void Start() {
        Debug.Log("START");
        tFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
        tRenderer = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
        CreateMatrix();
    }
    private void Update() {
        image.material = tRenderer.sharedMaterial;

        // In play mode with an effect active, the offsets are regenerated every frame from the
        // current settings.
        if (Application.isPlaying && tDeformation != DFXMode.None) {
            _deform = DFX.GenerateDeform(tDeformation, tFxSettings, tWidth, tHeight);
        }

        if (Debug.isDebugBuild) {
            //Mode changes
            if (deformation != tDeformation) {
                // Leaving a mode destroys its settings component. Switching to None resets every
                // vertex offset to zero. A new mode clears the reference, so a component for that
                // mode is fetched or added with the mode's saved values.
                if (tDeformation != DFXMode.None) DestroyImmediate(tFxSettings);

                tDeformation = deformation;
                if (tDeformation == DFXMode.None) {
                    _deform = new Vector2[(tWidth + 1) * (tHeight + 1)];
                } else {
                    tFxSettings = null;
                }
                BackupData tData = sBackup.GetBackup(tDeformation);
                if (!tFxSettings)
                    tFxSettings = DFX.AddSettingsScript(tDeformation, gameObject, tData);
            }

            //Limits
            if (width < 1) width = 1;
            if (height < 1) height = 1;

            //Vertex count changes
            if (width != tWidth || height != tHeight) {
                tWidth = width;
                tHeight = height;

                Mesh newMesh = Create2FacesPlane(name);

                DestroyImmediate(tFilter.sharedMesh);
                tFilter.sharedMesh = newMesh;
            }

            if (tDeformation != DFXMode.None) {
                BackupData values = DFX.GetSettingsValues(tFxSettings);
                // GetValues does not set the mode, so the values are tagged here before being
                // stored.
                values.deformationFx = tDeformation;
                sBackup.SetBackup(values);
            }
        }
    }

    /// <summary>
    /// Returns the two triangles of the quad whose bottom corners are given; rowLength is the index
    /// distance to the row above. Example: 0, 1 and 5 give {0, 1, 6, 0, 6, 5}.
    /// </summary>
    private int[] QuadTriangles(int bottomLeft, int bottomRight, int rowLength) {
        return new int[] { bottomLeft, bottomRight, rowLength + bottomRight, bottomLeft, rowLength + bottomRight, rowLength + bottomLeft };
    }
    /// <summary>
    /// Numbers grid vertices in the order the cells first touch them, with -1 marking unvisited
    /// slots. Example: a 2 by 1 grid has 6 slots. The first cell numbers slots 0, 1, 3 and 4 as 0
    /// to 3, and the second cell adds slot 2 as 4 and slot 5 as 5, giving [0, 1, 4, 2, 3, 5].
    /// </summary>
    private void CreateMatrix() {
        int count = 0;
        int width2 = tWidth + 1;

        tMatrix = new int[(tHeight + 1) * width2];
        int length = tMatrix.Length;
        for (int i = 0; i < length; i++) {
            tMatrix[i] = -1;
        }

        for (int h = 0; h < tHeight; h++) {
            for (int w = 0; w < tWidth; w++) {
                count += FillMatrix(count, h * width2 + w);
                count += FillMatrix(count, h * width2 + (w + 1));
                count += FillMatrix(count, (h + 1) * width2 + w);
                count += FillMatrix(count, (h + 1) * width2 + (w + 1));
            }
        }
    }
    private int FillMatrix(int count, int pos) {
        if (tMatrix[pos] == -1) {
            tMatrix[pos] = count;
            return 1;
        }
        return 0;
    }
}
