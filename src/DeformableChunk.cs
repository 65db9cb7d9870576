/*
 * Keeps a per-chunk deformable snow height map on the GPU. A disabled orthographic camera captures
 * the depth of tagged objects, and a shader pass folds each capture into a ping-pong pair of
 * render textures that the chunk's mesh material reads as displacement. OnEnable registers with a
 * DeformableMaster when one is set, which replaces the settings, then allocates the textures and
 * seeds one with the rescaled initial height. The first Render captures the floor into RTFloor,
 * and later calls alternate targets. OnActivateChunk and OnDeactivateChunk start and stop a timed
 * coroutine that calls Render, and OnDisable stops it and releases the textures.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DeformableChunkSettings
{

	[Header("Shaders")]
	[Tooltip("Shader that accumulate the depth, should use the ReceiveTerrain shader")]
	public Shader snowReceiveShader;
	[Tooltip("Shader that render depth from (far plane) 0 to (near plane) 1")]
	public Shader showDepthShader;
	[Tooltip("Material that resize the input texture uv's and value using the settings above. Should use the DynamicTerrain/RescaleInputShader")]
	public Shader rescaleShader;


	[Header("Initial HeightMap")]
	[Tooltip("Initial height [0,1]")]
	public Texture initHeight;
	[Tooltip("String that will be used to replace all shader in the scene, only object using shader with this tag will affects the terrain, make sure you correclty setup the Terrain_RenderDepth and your shader with the same tag and value")]
	public string replacementShaderTag = "TerrainEffect";
	[Tooltip("Tilling of the initial height")]
	public float tillingInit = 1;
	[Tooltip("At which height should be the 0 of the initHeight in the final initial terrain height")]
	[Range(0,1)]
	public float initMin = 0.7f;
	[Tooltip("At which height should be the 1 of the initHeight in the final initial terrain height")]
	[Range(0, 1)]
	public float initMax = 0.3f;

	[Header("General Settings")]
	[Tooltip("Max height that the snow can reach")]
	[Range(0.001f, 100)]
	public float snowThickness = 1;
	[Tooltip("Beyond this value the camera will not render the objects. Make sure that it's always more than [Height of the highest vertex of the terrain] + [SnowThickness] + 1")]
	public float snowFarPlane = 1000;

	[Tooltip("Size of the terrain. (WIP) Should be a square for now")]
	public Vector2 planeSize = new Vector2(10, 10);
	[Tooltip("Size of the renderTextures in which the depth will be render (Inscreasing the size beyond 1024 will make the rendering really slow)")]
	public int renderTextureSize = 512;
	[Tooltip("The frame rate at which the snow renders")]
	[Range(1,200)]
	public float frameRate = 15;
}

public class DeformableChunk : MonoBehaviour
{
    [SerializeField]
	[HideInInspector]
	private DeformableMaster masterInstance;

	[SerializeField]
	[HideInInspector]
	private int masterX;

	[SerializeField]
	[HideInInspector]
	private int masterY;

	public DeformableMaster MasterInstance { 
		get{
			return masterInstance;
		}
		set{
			masterInstance = value;
		}	
	}

	public int MasterX {
		get{
			return masterX;
		}
		set{
			masterX = value;
		}
	}
	public int MasterY { 
		get {
			return masterY;
		}
		set{
			masterY = value;
		}
	}

	/// <summary>
	/// Set by OnActivateChunk and cleared by OnDeactivateChunk; the render coroutine loops only
	/// while it is true, and it stops a second activation from starting another coroutine.
	/// </summary>
	public bool ActiveChunk {
		get;set;
	}

	[SerializeField]
	private bool hasNoMaster = false;
	public bool HasNoMaster
	{
		get
		{
			return hasNoMaster;
		}
		set
		{
			hasNoMaster = value;
		}
	}

	private Camera camera;

	/// <summary>
	/// Lazily finds the Camera on this object and adds one if it is absent, so the first read may
	/// create a component.
	/// </summary>
	public Camera Camera
	{
		get
		{
			if (camera == null) {
				camera = GetComponent<Camera>();

				if (camera == null) {
					camera =  gameObject.AddComponent<Camera>();
				}
			}

			return camera;
		}
	}
	private MeshFilter meshFilterInstance;
	public MeshFilter MeshFilterInstance
	{
		get
		{
			if (this.meshFilterInstance == null) {
				this.meshFilterInstance = GetComponentInChildren<MeshFilter>();
			}

			return this.meshFilterInstance;
		}

		set
		{
			meshFilterInstance = value;

		}
	}

	private MeshRenderer meshRendererInstance;
	public MeshRenderer MeshRendererInstance
	{
		get
		{
			if (this.meshRendererInstance == null) {
				meshRendererInstance = GetComponentInChildren<MeshRenderer>();
			}

			return this.meshRendererInstance;
		}

		set
		{
			meshRendererInstance = value;

		}
	}

	private Material meshMaterial;
	/// <summary>
	/// Reading MeshRendererInstance.material gives this renderer its own material instance, so the
	/// textures and floats Render sets here affect only this chunk and not the shared material that
	/// the master assigns.
	/// </summary>
	public Material MeshMaterial
	{
		get
		{
			if (this.meshMaterial == null) {
				meshMaterial = MeshRendererInstance.material;
			}

			return this.meshMaterial;
		}

		set
		{
			meshMaterial = value;

		}
	}

	public RenderTexture RT1
	{
		get;
		protected set;
	}
	public RenderTexture RT2
	{
		get;
		protected set;
	}
	public RenderTexture RTFloor
	{
		get;
		protected set;
	}
	public Material SnowReceiveMat
	{
		get;
		protected set;
	}
	public Material TillingInitMat
	{
		get;
		protected set;
	}

	[SerializeField]
	private DeformableChunkSettings chunkSettings;
	public DeformableChunkSettings ChunkSettings
	{
		get{
			return chunkSettings;			
		}
		set{
			this.chunkSettings = value;
		}
	}

	/// <summary>
	/// Chooses which of RT1 and RT2 is written next: true writes RT2 from RT1, false writes RT1
	/// from RT2, and Render flips it after every accumulation pass.
	/// </summary>
	private bool RtFlag = true;

	private Coroutine renderRoutine;

	/// <summary>
	/// While true, the next Render captures the floor instead of accumulating; OnEnable resets it
	/// so a re-enabled chunk captures the floor again.
	/// </summary>
	private bool FirstFrame = true;

	void OnEnable() 
	{
		// Runs before the materials and textures are made because registration may swap
		// ChunkSettings for the master's, and the shaders and sizes below come from it.
		RegisterChunk();

		SnowReceiveMat = SnowReceiveMat?SnowReceiveMat:new Material(ChunkSettings.snowReceiveShader);
		TillingInitMat = TillingInitMat?TillingInitMat:new Material(ChunkSettings.rescaleShader);

		// Three square textures of renderTextureSize, e.g. 512 x 512: RT1 and RT2 take turns as
		// the accumulated state, and RTFloor holds the floor depth.
		RT1 = RenderTexture.GetTemporary(ChunkSettings.renderTextureSize, ChunkSettings.renderTextureSize, 0);
		RT2 = RenderTexture.GetTemporary(ChunkSettings.renderTextureSize, ChunkSettings.renderTextureSize, 0);
		RTFloor = RenderTexture.GetTemporary(ChunkSettings.renderTextureSize, ChunkSettings.renderTextureSize, 0);
		RT1.antiAliasing = RT2.antiAliasing = RTFloor.antiAliasing = 2;
		RT1.format = RT2.format = RTFloor.format = RenderTextureFormat.ARGBHalf;
		RT1.useMipMap = RT2.useMipMap = RTFloor.useMipMap = false;

		//compute initial pass
		TillingInitMat.SetFloat("_Tilling", ChunkSettings.tillingInit);
		TillingInitMat.SetFloat("_Max", ChunkSettings.initMax);
		TillingInitMat.SetFloat("_Min", ChunkSettings.initMin);
		// Seeds RT1 with the rescaled initial height, which is the source for the first
		// accumulation pass because RtFlag starts true.
		Graphics.Blit(ChunkSettings.initHeight, RT1, TillingInitMat);

		// With a master, StickToGround has already fitted the clip planes to the ground under the
		// chunk, so only a masterless chunk gets the generic 0 to snowFarPlane range.
		if (HasNoMaster) {

			Camera.nearClipPlane = 0;
			Camera.farClipPlane = ChunkSettings.snowFarPlane;
		}
		Camera.orthographic = true;



		Camera.aspect = 1;
		Camera.clearFlags = CameraClearFlags.SolidColor;
		Camera.backgroundColor = Color.black;

		// Kept disabled so it renders only when Render calls cam.Render explicitly, at the
		// coroutine's rate.
		Camera.enabled = false;

		FirstFrame = true;
	}

	void OnDisable()
	{
		UnRegisterChunk();
		OnDeactivateChunk();
		// Detached before OnClearChunk releases the textures, so the camera is not left targeting
		// released ones.
		Camera.targetTexture = default(RenderTexture);
		OnClearChunk();
	}

	public void RegisterChunk()
	{
		if (!MasterInstance) {
			Debug.LogWarning("Running Deformable Chunk with no master. Might cause undesired behaviour");
			HasNoMaster = true;
			return;
		}

		MasterInstance.OnRegisterChunk(this);
		HasNoMaster = false;
		ChunkSettings = MasterInstance.chunkSettings;
	}

	public void UnRegisterChunk()
	{
		// Warns only for a chunk that expected a master; a chunk that registered without one
		// returns silently.
		if (!MasterInstance) {
			if (!HasNoMaster) {
				Debug.LogWarning("Failed to unregister chunk from master. Might cause undesired behaviour");
			}

			return;
		}

		MasterInstance.OnUnRegisterChunk(this);

	}

	public void OnActivateChunk()
	{
		if (ActiveChunk) {
			return;
		}

		ActiveChunk = true;
		renderRoutine = StartCoroutine(CameraRenderer(Camera));
	}

	public void OnDeactivateChunk()
	{
		ActiveChunk = false;
		if (renderRoutine != null) {
			StopCoroutine(renderRoutine);
			renderRoutine = null;
		}
	}

	public void OnClearChunk()
	{
		if (RT1) {
			RT1.Release();
			RT1 = null;
		}
		if (RT2) {
			RT2.Release();
			RT2 = null;
		}
		if (RTFloor) {
			RTFloor.Release();
			RTFloor = null;
		}
	}

	IEnumerator CameraRenderer(Camera cam)
	{
		while (ActiveChunk) {
			// Waits 1/frameRate seconds between passes; with frameRate 15 that is about 0.067 s.
			yield return new WaitForSeconds(1.0f / ChunkSettings.frameRate);
			Render(cam);
		}
	}

	public void Render(Camera cam)
	{
		// With aspect 1, half the plane width as orthographic size makes the view cover the whole
		// chunk, e.g. planeSize.x 10 gives size 5 and a 10 x 10 view.
		cam.orthographicSize = ChunkSettings.planeSize.x / 2;
		SnowReceiveMat.SetFloat("_SnowMaxHeight", ChunkSettings.snowThickness);
		SnowReceiveMat.SetFloat("_SnowFarPlane", ChunkSettings.snowFarPlane);
		MeshMaterial.SetFloat("_SnowMaxHeight", ChunkSettings.snowThickness);
		MeshMaterial.SetFloat("_Scale", MeshRendererInstance.transform.lossyScale.y);

		// The first pass renders only objects whose shader has a SnowFloor tag, through the depth
		// shader, into RTFloor, and binds that texture to the receive material as the floor
		// reference for later passes.
		if (FirstFrame) {
			cam.SetReplacementShader(ChunkSettings.showDepthShader,"SnowFloor");
			SnowReceiveMat.SetTexture("_FloorHeight", RTFloor);
			cam.targetTexture = RTFloor;

			cam.Render();
		} else {
			// Later passes render objects carrying replacementShaderTag. The camera writes its
			// fresh depth capture into the target, then the blit combines the previous state (its
			// source) with that capture through SnowReceiveMat into the same target, and the mesh
			// displaces from it. Trace: on the first such pass RT1 holds the initial height and
			// RT2 is written; the next pass reads RT2 and writes RT1.
			cam.SetReplacementShader(ChunkSettings.showDepthShader,ChunkSettings.replacementShaderTag);
			if (RtFlag) {
				MeshMaterial.SetTexture("_DisplaceTex", RT2);
				SnowReceiveMat.SetTexture("_SnowState", RT2);
				SnowReceiveMat.SetTexture("_MainTex", RT1);
				cam.targetTexture = RT2;
			} else {
				MeshMaterial.SetTexture("_DisplaceTex", RT1);
				SnowReceiveMat.SetTexture("_SnowState", RT1);
				SnowReceiveMat.SetTexture("_MainTex", RT2);
				cam.targetTexture = RT1;
			}

			
			cam.Render();

			if (RtFlag) {
				Graphics.Blit(RT1, RT2, SnowReceiveMat);
			} else {
				Graphics.Blit(RT2, RT1, SnowReceiveMat);
			}

			// Swapping here makes the texture just written the source of the next pass.
			RtFlag = !RtFlag;
		}

		FirstFrame = false;
	}

	public void Render()
	{
		Render(Camera);
	}
}
