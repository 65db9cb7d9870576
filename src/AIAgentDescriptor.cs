/*
 * Serializable spawn settings for one kind of pooled agent. A spawn volume reads them through
 * get-only accessors to create instances, roll spawn chances and apply cooldowns.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class AIAgentDescriptor
{
    public GameObject PrefabInstance => prefabInstance;
    public bool IsPredator => isPredator;
    public Vector2 PrefabChanceRange => prefabChanceRange;
    public int PrefabRuntimeMaxInstances => prefabRuntimeMaxInstances;
    public int PrefabRuntimeSpawnCooldown => prefabRuntimeSpawnCooldown;
    public float PrefabSpawnDeadChance => prefabSpawnDeadChance;
    /// <summary>
    /// Unity does not serialize this auto-property, so it starts null and has to be created before
    /// instances are added.
    /// </summary>
    public List<AIAgent> RuntimeInstanceAgent { get; set; }

    [SerializeField] private GameObject prefabInstance;
    [SerializeField] private bool isPredator;
    /// <summary>
    /// The x and y bounds form an inclusive range inside 0 to 1, and a spawn roll picks this entry
    /// only when it lands in that range.
    /// </summary>
    [SerializeField, MinMaxSlider(0, 1)] public Vector2 prefabChanceRange;
    [SerializeField] private int prefabRuntimeMaxInstances;
    [SerializeField] private int prefabRuntimeSpawnCooldown;
    [SerializeField, Range(0, 1)] private float prefabSpawnDeadChance;
}
