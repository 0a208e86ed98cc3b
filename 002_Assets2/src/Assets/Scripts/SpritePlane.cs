using UnityEngine;

public partial class Sprite {
    private Mesh Create2FacesPlane(string name) {
        Vector2 size = WorldSize(image);
        int width2 = tWidth + 1;
        Vector3[] vertices = new Vector3[width2 * (tHeight + 1)];
        Vector2[] uv = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++) {
            uv[i] = new Vector2((float)(i % width2) / tWidth, (float)(i / width2) / tHeight);
            vertices[i] = new Vector3((uv[i].x - image.handle.x) * size.x, (uv[i].y - image.handle.y) * size.y, 0);
        }

        //Front face from QuadTriangles, back face the same triangles turned round
        int[] triangles = new int[tWidth * tHeight * 12];
        int count = 0;
        for (int h = 0; h < tHeight; h++) {
            for (int w = 0; w < tWidth; w++) {
                int[] front = QuadTriangles(h * width2 + w, h * width2 + w + 1, width2);
                for (int i = 0; i < 6; i++) {
                    triangles[count + i] = front[i];
                    triangles[count + 11 - i] = front[i];
                }
                count += 12;
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        return mesh;
    }
}
