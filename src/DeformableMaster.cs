/*
 * Builds and manages a grid of snow chunks over the Terrain on this object. ComputeGrid clears the
 * container, then creates for each cell a disabled, upward-looking orthographic camera with a box
 * collider spanning its view and a DeformableChunk, plus a child plane rendered with
 * rendererMaterial. StickToGround then drapes each plane's mesh over the ground by raycasts and
 * fits its camera's clip planes. Chunks report back through OnRegisterChunk and OnUnRegisterChunk
 * into a grid array indexed from 1, and CreateBaseTex renders the rescaled initial height into a
 * texture bound to the shared material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DraleNo.Utils;

public class DeformableMaster : MonoBehaviour
{
	const int primitiveScale = 1;

	public static bool debug = true;

	[Tooltip("The layer mask used for the chunk stick to ground phase. Usually the layer of the terrain")]
	public LayerMask generatorLayerMask;
	[Tooltip("The transform to which the chunks should get parented to. If left null the system will automatically create a container as a child of the master object")]
	public Transform generatorContainer;

	[Header("Generator settings")]
	[Tooltip("The resolution used for the chunk grid generation phase (res x res)")]
	public int generatorGridResolution = 4;
	[Tooltip("The resolution used for the chunk generation (res x res in quads)")]
	public int generatorChunkResolution = 32;
	[Tooltip("The offset between the terrain underneath and the snow geometry")]
	public float generatorSnowOffset = 0.4f;
	[Tooltip("The influence of the terrain slope on the snow geometry")]
	public float generatorSlopeInfluence = 4;

	[Header("Render settings")]
	[Tooltip("The layers which should be taken into account when rendering snow displacement")]
	public LayerMask rendererLayerMask;
	[Tooltip("The material used for snow rendering")]
	public Material rendererMaterial;

	[Header("LOD settings")]
	[Tooltip("If enabled the snow chunks will be loded")]
	public bool rendererUseLod = true;
	[Tooltip("The screen space % at which the snow chunk gets loded")]
	public float rendererCullValue = 0.1f;

	[Header("Chunk settings")]
	public DeformableChunkSettings chunkSettings;


	[SerializeField]
	[HideInInspector]
	private float chunkScale;

	/// <summary>
	/// Sized resolution + 2 per axis so chunks sit at 1..resolution with an empty border; e.g.
	/// resolution 4 gives a 6 x 6 array. It is not serialized, so the getter recreates it empty
	/// when lost and chunk registration refills it.
	/// </summary>
	private DeformableChunk[,] deformableChunks;
	private DeformableChunk[,] DeformableChunks
	{
		get
		{
			if (deformableChunks == null) {
				deformableChunks = new DeformableChunk[generatorGridResolution + 2, generatorGridResolution + 2];
			}

			return deformableChunks;
		}
		set
		{
			deformableChunks = value;
		}
	}

	public RenderTexture PrecomputedHeightmap
	{
		get;
		protected set;
	}
	public Material PrecomputedHeightmapMaterial
	{
		get;
		protected set;
	}

	/// <summary>
	/// Rebuilds the base texture first so rendererMaterial shows the initial height, then builds
	/// and grounds the grid.
	/// </summary>
	public void ComputeGrid()
	{
		CreateBaseTex();
		ComputeGrid(true);
	}

	public void ComputeGrid(bool stick)
	{
		ClearGrid();
		int chunkCount = 0;

		float size = GetComponent<Terrain>().terrainData.size.x;
		// Chunk width in world units from the terrain width; a 1000 m terrain with resolution 4
		// gives 250 m chunks.
		chunkScale = size / generatorGridResolution / primitiveScale;

		// One mesh shared by every plane until StickToGround gives each chunk its own copy.
		Mesh mesh = DraleNo.Utils.ProcgenMeshes.CreatePlane(generatorChunkResolution, generatorChunkResolution, primitiveScale, primitiveScale);

		DeformableChunks = new DeformableChunk[generatorGridResolution + 2, generatorGridResolution + 2];

		for (int i = 0; i < generatorGridResolution; i++) {
			for (int j = 0; j < generatorGridResolution; j++) {
				chunkCount++;

				GameObject camGO = new GameObject();
				camGO.name = "SnowChunk_Camera_" + i + "_" + j;
				camGO.layer = Layers.MaskToNumber(rendererLayerMask);

				
				BoxCollider box = camGO.AddComponent<BoxCollider>();
				// The camera faces along its local z, so this box runs from the camera to the far
				// plane and covers the chunk's view volume; DeformableClient's overlap tests find
				// chunks through it.
				box.center = new Vector3(0,0,chunkSettings.snowFarPlane / 2);
				box.size = new Vector3(chunkScale*primitiveScale, chunkScale*primitiveScale, chunkSettings.snowFarPlane);

				Camera cam = camGO.AddComponent<Camera>();

				cam.orthographic = true;
				cam.enabled = false;
				cam.orthographicSize = chunkScale / 2;
				cam.farClipPlane = chunkSettings.snowFarPlane;
				cam.cullingMask = (int)rendererLayerMask;
				cam.clearFlags = CameraClearFlags.Nothing;
				cam.renderingPath = RenderingPath.Forward;
				cam.useOcclusionCulling = false;
				cam.allowMSAA = false;

				var c = camGO.AddComponent<DeformableChunk>();
				c.MasterInstance = this;
				// Grid coordinates are offset by one to match the bordered array, and the chunk
				// gets a reference to this same settings object, not a copy.
				c.MasterX = i + 1;
				c.MasterY = j + 1;
				c.HasNoMaster = false;
				c.ChunkSettings = chunkSettings;

				camGO.transform.SetParent(generatorContainer);
				// Centres the camera on cell (i, j) from the master's corner, 3 units below it;
				// with 250 m chunks, cell (1, 0) sits at +375, -3, +125 relative to the master.
				camGO.transform.position = transform.position + new Vector3(0.5f * primitiveScale * chunkScale, -3, 0.5f * primitiveScale * chunkScale) + new Vector3(i * chunkScale, 0, j * chunkScale);
				// This rotation turns the camera's forward to world up, so it views the snow from
				// below.
				camGO.transform.rotation = Quaternion.Euler(-90, 0, -180);

				GameObject obj;
				obj = GameObject.CreatePrimitive(PrimitiveType.Plane);
				// The primitive's own collider is removed so only the camera's box represents the
				// chunk to physics queries.
				GameObject.DestroyImmediate(obj.GetComponent<Collider>());
				obj.layer = Layers.MaskToNumber(rendererLayerMask);
				obj.transform.SetParent(camGO.transform);
				obj.transform.localScale = new Vector3(obj.transform.localScale.x * chunkScale, obj.transform.localScale.y * chunkScale, obj.transform.localScale.z * chunkScale);
				obj.transform.localPosition = new Vector3(0, 0, 0);
				obj.transform.localRotation = Quaternion.Euler(-90, 0, -180);
				obj.name = "SnowChunk_" + i + "_" + j;
				obj.GetComponent<MeshRenderer>().sharedMaterial = rendererMaterial;
				obj.GetComponent<MeshFilter>().sharedMesh = mesh;
				DeformableChunks[i + 1, j + 1] = c;

				// Every chunk shares this settings object, so this sets the plane size each
				// chunk's Render uses.
				chunkSettings.planeSize = Vector2.one * chunkScale * primitiveScale;

				// A single LOD level means the plane is culled outright once its share of screen
				// height drops below rendererCullValue.
				if (rendererUseLod) {
					LODGroup lodGroup = obj.AddComponent<LODGroup>();
					LOD[] lods = new LOD[1];
					lods[0] = new LOD();
					lods[0].fadeTransitionWidth = 0;
					lods[0].screenRelativeTransitionHeight = rendererCullValue;
					lods[0].renderers = new Renderer[1];
					lods[0].renderers[0] = obj.GetComponent<MeshRenderer>();
					lodGroup.SetLODs(lods);
				}
			}
		}

		if (stick) {
			StickToGround();
		}

		if (debug) {
			Debug.Log("[GalmeNix-SnowMaster] Spawned " + generatorGridResolution * generatorGridResolution + " chunks");
			Debug.Log("[GalmeNix-SnowMaster] Chunk size " + chunkScale + " x " + chunkScale + " m");
			Debug.Log("[GalmeNix-SnowMaster] Chunk quad size " + chunkScale / generatorChunkResolution + " x " + chunkScale / generatorChunkResolution + " m");
		}
	}

	public void ClearGrid()
	{
		if (generatorContainer == null) {
			generatorContainer = new GameObject("SnowChunks_Container").transform;
			generatorContainer.SetParent(transform, false);
		}

		// Children are destroyed from the last index down so removal does not shift the ones still
		// to visit.
		for (int i = generatorContainer.childCount - 1; i >= 0; i--) {
			DestroyImmediate(generatorContainer.GetChild(i).gameObject);
		}
	}

	public void StickToGround()
	{
		RaycastHit hit;
		int planeCount = 0;
		GetComponentsInChildren<MeshFilter>();

		for (int i = 1; i < DeformableChunks.GetLength(0) - 1; i++) {
			for (int j = 1; j < DeformableChunks.GetLength(1) - 1; j++) {
				var mFilter = DeformableChunks[i, j].MeshFilterInstance;
				Mesh m = Instantiate(mFilter.sharedMesh);
				m.name = "Deformable Plane " + planeCount;
				planeCount++;

				List<Vector3> verts = new List<Vector3>();
				List<Color> colors = new List<Color>();
				List<Vector3> normals = new List<Vector3>();

				m.GetVertices(verts);
				m.GetNormals(normals);
				m.GetColors(colors);

				float minY = float.MaxValue;
				float maxY = 0;

				for (int vertIter = 0; vertIter < verts.Count; vertIter++) {
					// Casts 2000 units down from 1000 above each vertex's world position (vertex
					// scaled by chunkScale, plane rotation not applied), so ground within 1000
					// units either side is found.
					if (Physics.Raycast(Vector3.up * 1000 + mFilter.transform.position + verts[vertIter] * chunkScale, -Vector3.up, out hit, 2000, generatorLayerMask)) {
						// The hit point goes back into the mesh's unscaled units, raised by
						// generatorSnowOffset; vertices with no hit keep their position and do not
						// count toward minY or maxY.
						verts[vertIter] = (hit.point - mFilter.transform.position) / chunkScale + (Vector3.up * generatorSnowOffset / chunkScale);
						normals[vertIter] = hit.normal;
						float angle = Vector3.Angle(Vector3.up, hit.normal);
						// The red channel encodes slope: a 45° hit with influence 4 gives
						// (45/90)^4 = 0.0625, flat ground gives 0 and a vertical hit gives 1.
						colors[vertIter] = new Color(Mathf.Pow(angle / 90, generatorSlopeInfluence), 0, 0, 1);

						if (verts[vertIter].y > maxY) {
							maxY = verts[vertIter].y;
						}

						if (verts[vertIter].y < minY) {
							minY = verts[vertIter].y;
						}
					}
				}

				m.SetVertices(verts);
				m.SetColors(colors);
				m.RecalculateNormals();
				m.SetNormals(normals);
				m.RecalculateBounds();
				m.RecalculateNormals();
				m.RecalculateTangents();

				mFilter.sharedMesh = m;
				// Back to world units, so the clip planes enclose the ground heights under this
				// chunk plus the snow layer, with a margin of 3 units each way.
				minY *= chunkScale;
				maxY *= chunkScale;
				DeformableChunks[i, j].GetComponent<Camera>().farClipPlane = maxY + chunkSettings.snowThickness + 3;
				DeformableChunks[i, j].GetComponent<Camera>().nearClipPlane = minY + chunkSettings.snowThickness - 3;
			}
		}
	}

	public void OnRegisterChunk(DeformableChunk chunk)
	{
		// MasterX and MasterY are the 1-based cells assigned in ComputeGrid, so they index
		// straight into the bordered array.
		DeformableChunks[chunk.MasterX, chunk.MasterY] = chunk;
	}

	public void OnUnRegisterChunk(DeformableChunk chunk)
	{
		DeformableChunks[chunk.MasterX, chunk.MasterY] = null;
	}

	public void CreateBaseTex()
	{
		// Reuses the material across calls and releases the previous texture before allocating a
		// new one.
		PrecomputedHeightmapMaterial = PrecomputedHeightmapMaterial?PrecomputedHeightmapMaterial:new Material(chunkSettings.rescaleShader);
		if(PrecomputedHeightmap!=null)
		{
			PrecomputedHeightmap.Release();
			PrecomputedHeightmap = null;
		}
		PrecomputedHeightmap = RenderTexture.GetTemporary(
			chunkSettings.renderTextureSize,
			chunkSettings.renderTextureSize,
			0
		);

		PrecomputedHeightmap.antiAliasing = 2;
		PrecomputedHeightmap.format = RenderTextureFormat.ARGBHalf;
		PrecomputedHeightmap.useMipMap = false;

		//compute initial pass
		PrecomputedHeightmapMaterial.SetFloat("_Tilling", chunkSettings.tillingInit);
		PrecomputedHeightmapMaterial.SetFloat("_Max", chunkSettings.initMax);
		PrecomputedHeightmapMaterial.SetFloat("_Min", chunkSettings.initMin);

		Graphics.Blit(chunkSettings.initHeight, PrecomputedHeightmap, PrecomputedHeightmapMaterial);

		// Binding it to the shared material shows the initial height on every chunk plane until a
		// chunk's Render gives its own material instance a live displacement texture.
		rendererMaterial.SetTexture("_DisplaceTex",PrecomputedHeightmap);
	}

	public void OnEnable()
	{
		// PrecomputedHeightmap is not serialized, so it is rebuilt each time the master is
		// enabled.
		CreateBaseTex();
	}
}
