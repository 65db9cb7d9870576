/*
 * Serializable settings for placing one prefab: a chance range, a position offset, a slope
 * confinement flag, per-axis rotation ranges in degrees, a scale range, and a grouping count and
 * radius. The class only stores these values and exposes them through properties, and Chance can
 * be set only inside the assembly.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;

[System.Serializable]
public class HerbDescriptor
{
    [SerializeField]
    private GameObject prefabReference;

    /// <summary>
    /// Stored as a min-max pair within 0 to 1, with the slider's number fields hidden.
    /// </summary>
    [MinMaxSlider(0f, 1f ,ShowFields = false)]
    [SerializeField]
    private Vector2 chance;

    [Space]
    [SerializeField]
    private Vector3 offset;

    [SerializeField]
    private bool confineToSlope = true;

    [Space]
    // Rotation
    [SerializeField]
    [MinMaxSlider(0, 360, ShowFields = true)]
    private Vector2 rotationVariationX = new Vector2(0f, 0f);

    /// <summary>
    /// By default, yaw may vary over the full 0 to 360 degrees while X and Z stay at 0.
    /// </summary>
    [SerializeField]
    [MinMaxSlider(0, 360, ShowFields = true)]
    private Vector2 rotationVariationY = new Vector2(0f, 360f);

    [SerializeField]
    [MinMaxSlider(0, 360, ShowFields = true)]
    private Vector2 rotationVariationZ = new Vector2(0f, 0f);

    [Space]
    // Scale
    [SerializeField]
    [MinMaxSlider(1, 3, ShowFields = true)]
    private Vector2 scaleVariation = new Vector2(1f, 1f);

    /// <summary>
    /// MinValue(1) keeps at least one instance per group when edited in the inspector.
    /// </summary>
    [Space]
    [SerializeField]
    [MinValue(1)]
    private int groupingCount = 1;

    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the earlier field name groupingSize.
    /// </summary>
    [SerializeField]
    [Indent]
    [FormerlySerializedAs("groupingSize")]
    private float groupingRadius = 2f;

    // Getters and setters

    public GameObject PrefabReference { get { return prefabReference; } }

    public Vector2 Chance { get { return chance; } internal set { chance = value; } }

    public int GroupingCount => groupingCount;
    public float GroupingRadius => groupingRadius;

    public Vector3 Offset { get { return offset; } set { offset = value; } }

    // ==========================================

    public bool ConfineToSlope { get { return confineToSlope; } set { confineToSlope = value; } }

    // ==========================================

    public Vector2 RotationVariationX { get { return rotationVariationX; } set { rotationVariationX = value; } }

    public Vector2 RotationVariationY  { get { return rotationVariationY; } set { rotationVariationY = value; } }

    public Vector2 RotationVariationZ { get { return rotationVariationZ; } set { rotationVariationZ = value; } }

    // ==========================================

    public Vector2 ScaleVariation { get { return scaleVariation; } set { scaleVariation = value; } }
}
