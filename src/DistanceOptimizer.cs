/*
 * Declares an empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;
using MelleLio.Game.Survivor;
using Sirenix.OdinInspector;

public class DistanceOptimizer : MonoBehaviour
{
}
