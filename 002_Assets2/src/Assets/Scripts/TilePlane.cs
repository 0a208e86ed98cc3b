/*
 * Builds a Tile's grid mesh. Grid point (w, h) is stored row by row, tWidth + 1 points to a row,
 * and maps through tMatrix to its vertex index; UVs, triangles and positions all go through that
 * map, so CreateMatrix must fill tMatrix before UpdateVertices runs.
 */
using UnityEngine;

public partial class Tile
{
	Mesh CreateCustomPlane(string name)
	{
		CreateMatrix();
		
		int width2 = tWidth + 1;
		Vector2[] uv = new Vector2[tMatrix.Length];
		int[] triangles = new int[tWidth * tHeight * 6];
		int t = 0;
		
		for(int h = 0; h <= tHeight; h++)
			for(int w = 0; w < width2; w++)
				uv[tMatrix[h * width2 + w]] = new Vector2((float)w / tWidth, (float)h / tHeight);
		
		for(int h = 0; h < tHeight; h++)
		{
			for(int w = 0; w < tWidth; w++)
			{
				// Two triangles per cell share the edge from (w, h+1) to (w+1, h); for example, 2
				// x 1 cells give 12 indices.
				int[] quad = {	tMatrix[h * width2 + w], tMatrix[(h+1) * width2 + w], tMatrix[h * width2 + w+1],
								tMatrix[(h+1) * width2 + w], tMatrix[(h+1) * width2 + w+1], tMatrix[h * width2 + w+1] };
				quad.CopyTo(triangles, t);
				t += 6;
			}
		}
		
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = UpdateVertices();
		mesh.uv = uv;
		mesh.triangles = triangles;
		return mesh;
	}
	
	Vector3[] UpdateVertices()
	{
		Vector2 size = WorldSize(image);
		int width2 = tWidth + 1;
		Vector3[] vertices = new Vector3[tMatrix.Length];
		
		for(int n = 0; n < vertices.Length; n++)
		{
			Vector3 v = new Vector3(((float)(n % width2) / tWidth - image.handle.x) * size.x,
									((float)(n / width2) / tHeight - image.handle.y) * size.y, 0);
			if(_deform != null && _deform.Length == vertices.Length)
			{
				v.x += _deform[n].x;
				v.y += _deform[n].y;
			}
			vertices[tMatrix[n]] = v;
		}
		return vertices;
	}
}
