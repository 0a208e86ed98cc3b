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
    public static void UpdateScreenSize() {
        screenWidth = Screen.width / (Camera.main.aspect * 5);
        screenHeight = Screen.height / 5;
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
