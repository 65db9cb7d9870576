using UnityEngine;

// Deformable snow on the open field east of the hut: the master lays out a grid of chunks over its terrain (done in the editor in
// the game, so here in a prefab the scene gets a copy of), each chunk a camera looking up at what presses into the snow; the
// survivor's client wakes the chunks within reach, which then render their displacement each frame of their rate, and lets the
// others rest.
public static partial class Gameplay
{
    private static void BuildSnow(GameObject player)
    {
        // The Snow layer goes both to the chunks' renderer and to the client's mask below.
        LayerMask snow = LayerMask.GetMask("Snow");
        GameObject prefab = EngineHost.Prefab("Snowfield", go =>
        {
            go.AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(40f, 10f, 40f) };
            var settings = new DeformableChunkSettings
            {
                snowReceiveShader = Shader.Find("DynamicTerrain/ReceiveTerrain"), showDepthShader = Shader.Find("DynamicTerrain/RenderDepth"),
                rescaleShader = Shader.Find("DynamicTerrain/RescaleInputShader"), initHeight = new Texture2D(64, 64) { name = "snow_height" }, snowThickness = 0.5f,
                snowFarPlane = 50f, renderTextureSize = 64, frameRate = 10f,
            };
            DeformableMaster master = Kit.Add<DeformableMaster>(go, "generatorContainer", Kit.Obj("Chunks", go).transform, "generatorGridResolution", 2,
                "generatorChunkResolution", 8, "rendererLayerMask", snow, "rendererMaterial", new Material(Shader.Find("DynamicTerrain/Snow")),
                "rendererUseLod", false, "chunkSettings", settings);
            // The grid is computed while the Terrain is still on the object, since its size is
            // what the grid is laid over. The terrain is removed only after this.
            master.ComputeGrid(false);
            // The field's terrain only sized the grid: the island's own terrain stays the one the quality settings reach.
            Object.DestroyImmediate(go.GetComponent<Terrain>());
        });
        // Renamed so the copy keeps the prefab's name instead of Unity's "(Clone)" suffix.
        Object.Instantiate(prefab, new Vector3(60f, 0f, 60f), Quaternion.identity).name = "Snowfield";
        // The client sits on the player, so the chunks it wakes follow the survivor.
        Kit.Add<DeformableClient>(player, "proximityBounds", 4f, "bufferBounds", 40f, "layerMask", snow);
    }
}
