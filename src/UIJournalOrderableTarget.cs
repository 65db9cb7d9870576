/*
 * Serializable pairing of a parent transform with a rectangle position.
 */
using System;
using UnityEngine;

[Serializable]
public class UIJournalOrderableTarget
{
	public Transform parent;

	public Vector2 rectPosition;
}
