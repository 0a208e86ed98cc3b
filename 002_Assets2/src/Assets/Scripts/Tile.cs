/*
 * Builds and maintains a tiled plane mesh whose vertices are rewritten when the image attributes
 * change or, during play, when a deformation effect produces offsets. Awake gives the object a
 * default material and mesh if it has none, and attaches a settings component for the current
 * deformation mode using saved backup data. Start caches the filter and renderer and numbers the
 * grid vertices, and Update relies on those caches. In debug builds, Update also applies inspector
 * edits: it switches the mode, resizes the grid and saves the current settings into the backup
 * buffer.
 */
using UnityEngine;

[ExecuteInEditMode ()]
[RequireComponent(typeof(MeshFilter),typeof(MeshRenderer))]

public partial class Tile : Object2D
{
	public DFXMode deformation = DFXMode.None;
	
	[HideInInspector]
	private int[] tMatrix;
	
	[HideInInspector]
	private DFXMode tDeformation = DFXMode.None;
	[HideInInspector]
	private Settings tFxSettings;
	
	[HideInInspector]
	private MeshRenderer tRenderer;
	[HideInInspector]
	private MeshFilter tFilter;
	
	[HideInInspector]
	private Vector2[] _deform;
	
	public int width = 10;
	public int height = 10;
	
	public ImageAttributes image = new ImageAttributes();
	
	[HideInInspector]
	public BackupBuffer sBackup = new BackupBuffer();
	
	[HideInInspector]
	private int tWidth = 10;
	[HideInInspector]
	private int tHeight = 10;
	
	void Awake()
	{
		Debug.Log("AWAKE");
		//SCRIPT DA TILE 2D AWAKE
		
		MeshRenderer renderer = (MeshRenderer) gameObject.GetComponent(typeof(MeshRenderer));
		MeshFilter filter;
		
		if(renderer.sharedMaterial == null)
		{
			//Set up default material
			renderer.sharedMaterial = defaultMaterial;
			
			//create a new mesh
			filter = (MeshFilter) gameObject.GetComponent(typeof(MeshFilter));
			filter.sharedMesh = CreateCustomPlane(name);  
		}
		
		//GERENCIA OS DADOS DE DEFORMAÇÃO 
		tDeformation = deformation;
		// Fetches the values saved for this mode so the settings component starts from them.
		BackupData data = sBackup.GetBackup(tDeformation);	
		
		if(!tFxSettings)
			tFxSettings = DFX.AddSettingsScript(tDeformation, 
												gameObject,
												data);
	}
	
	void Start ()
	{			
		Debug.Log("START");
		
		tFilter = (MeshFilter) gameObject.GetComponent(typeof(MeshFilter));
		tRenderer = (MeshRenderer) gameObject.GetComponent(typeof(MeshRenderer));
		
		CreateMatrix();
	}
	
	void Update ()
	{
		//SCRIPT DA TILE 2D UPDATE	
		
		image.material = tRenderer.sharedMaterial;
		
		if (image.Update()) 
			tFilter.sharedMesh.vertices = UpdateVertices();
		
		//DEFORMAÇÂO - TILE 2D
		if(Application.isPlaying && tDeformation != DFXMode.None)
		{
			_deform = DFX.GenerateDeform(tDeformation, tFxSettings, tWidth, tHeight);
			tFilter.sharedMesh.vertices = UpdateVertices();
		}
		
		if(Debug.isDebugBuild)
		{
			if(deformation != tDeformation)
			{	
				if(tDeformation != DFXMode.None)
					DestroyImmediate(tFxSettings);
				
				tDeformation = deformation;
				if(tDeformation == DFXMode.None)
				{
					// When returning to None, a fresh array of default vectors, one per grid
					// vertex, replaces the last generated deformation before the vertices are
					// rebuilt.
					_deform = new Vector2[(tWidth + 1) * (tHeight + 1)];	
					tFilter.sharedMesh.vertices = UpdateVertices();
				}
				else
					tFxSettings = null;
				
				BackupData settingsBackup = sBackup.GetBackup(tDeformation);
				if(!tFxSettings)
					tFxSettings = DFX.AddSettingsScript(tDeformation, 
														gameObject,
														settingsBackup);
			}

			// Keeps the grid at least one cell wide and tall.
			if(width < 1)
				width = 1;
			
			if(height < 1)
				height = 1;

			if(width != tWidth || height != tHeight)
			{
				tWidth = width;
				tHeight = height;
				Mesh tMesh = CreateCustomPlane(name);
				
				// Destroys the old mesh before assigning the new one, so it is not left behind.
				DestroyImmediate(tFilter.sharedMesh);
				tFilter.sharedMesh = tMesh;
			}
			
			if(tDeformation != DFXMode.None)
			{
				
				BackupData tFxBackup = DFX.GetSettingsValues(tFxSettings);
				
				tFxBackup.deformationFx = tDeformation;
				
				// Saves the live settings every frame, tagged with their mode, so switching back
				// to that mode restores them.
				sBackup.SetBackup(tFxBackup);
			}
		}
	}
	
	/// <summary>
	/// Numbers each grid vertex in the order it is first visited, walking the cells row by row and
	/// taking each cell's corners (h,w), (h,w+1), (h+1,w), (h+1,w+1).
	/// </summary>
	void CreateMatrix()
	{
		int col = 0;
		
		int width2 = tWidth + 1;
		
		tMatrix = new int[(tHeight + 1) * width2];
		
		int sz;
		sz = tMatrix.Length;
		for (int n=0; n<sz; n++)
			tMatrix[n] = -1;
		
		// For a 2×1 grid, width2 is 3. Cell 0 gives positions 0, 1, 3 and 4 the indices 0 to 3,
		// and cell 1 gives only positions 2 and 5 the indices 4 and 5.
		for(int h = 0; h < tHeight; h++)
		{
			for(int w = 0; w < tWidth; w++)
			{	
				col += FillMatrix(	col, 
									(h+0) * width2 + w+0);
				
				col += FillMatrix(	col, 
									(h+0) * width2 + w+1);
				
				col += FillMatrix(	col, 
									(h+1) * width2 + w+0);
				
				col += FillMatrix(	col, 
									(h+1) * width2 + w+1);
			}
		}
	}
	
	/// <summary>
	/// Returns 1 only when pos was still unnumbered, so the caller's counter advances once per
	/// distinct vertex.
	/// </summary>
	int FillMatrix(int count, int pos)
	{
		if(tMatrix[pos] != -1)
			return 0;
		else
		{
			tMatrix[pos] = count;
			return 1;
		}
	}
}
