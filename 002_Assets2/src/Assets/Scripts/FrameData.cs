/*
 * One sprite frame: its pixel size, pivot handle, texture rectangle and optional collider
 * geometry, plus the meshes built from them. UpdateScreenSize must run before BuildMeshes, because
 * BuildMeshes converts pixels to world units with the shared static scale. DestroyData frees the
 * built meshes.
 */
using UnityEngine;
using System;

[Serializable]
public class FrameData : IComparable {
    public string name;
    public Vector3 handle;

    [HideInInspector] public float id;
    [HideInInspector] public int width;
    [HideInInspector] public int height;

    [HideInInspector] public Mesh rendererMesh;
    [HideInInspector] public Mesh colliderMesh;
    [HideInInspector] public float[] uv;
    [HideInInspector] public Vector3[] colliderVertices;
    [HideInInspector] public int[] colliderTriangles;

    private static float screenWidth;
    private static float screenHeight;

    /// <summary>
    /// Orders frames by id, so sorting an array of frames puts them in ascending id order.
    /// </summary>
    int IComparable.CompareTo(object other) {
        FrameData other2 = (FrameData)other;

        if (id > other2.id) {
            return 1;
        } else if (id < other2.id) {
            return -1;
        } else {
            return 0;
        }
    }
    /// <summary>
    /// Pixels per world unit on each axis; Screen.height / 5 is integer division. Example: a
    /// 1000x500 screen with aspect 2 gives 100 on both axes, so a 200x100 frame becomes a 2 by 1
    /// quad.
    /// </summary>
    public static void UpdateScreenSize() {
        screenWidth = Screen.width / (Camera.main.aspect * 5);
        screenHeight = Screen.height / 5;
    }
    public void BuildMeshes(string name) {
        float w = width / screenWidth;
        float h = height / screenHeight;
        // Offsetting by the handle puts the handle point at the origin, so handle (0.5, 0.5)
        // centres the quad.
        float x = -handle.x * w;
        float y = -handle.y * h;
        // uv is read as x, y, width, height and is used only when it has exactly four values;
        // otherwise the whole texture is mapped.
        float[] rect = uv != null && uv.Length == 4 ? uv : new float[] { 0, 0, 1, 1 };

        rendererMesh = new Mesh();
        rendererMesh.name = name;
        rendererMesh.vertices = new Vector3[] { new Vector3(x, y, 0), new Vector3(x + w, y, 0), new Vector3(x, y + h, 0), new Vector3(x + w, y + h, 0) };
        rendererMesh.uv = new Vector2[] {
            new Vector2(rect[0], rect[1]), new Vector2(rect[0] + rect[2], rect[1]),
            new Vector2(rect[0], rect[1] + rect[3]), new Vector2(rect[0] + rect[2], rect[1] + rect[3]) };
        rendererMesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };

        colliderMesh = null;
        if (colliderVertices == null || colliderVertices.Length == 0) return;
        colliderMesh = new Mesh();
        colliderMesh.name = name;
        colliderMesh.vertices = colliderVertices;
        colliderMesh.triangles = colliderTriangles;
    }
    public void DestroyData() {
        if (rendererMesh) rendererMesh.Clear();
        if (colliderMesh) colliderMesh.Clear();

        UnityEngine.Object.DestroyImmediate(rendererMesh);
        UnityEngine.Object.DestroyImmediate(colliderMesh);
        rendererMesh = null;
        colliderMesh = null;
    }
}
