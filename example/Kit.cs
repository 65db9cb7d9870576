/*
 * Builds in code what a scene file would hold: game objects, their components with serialized
 * field values, and data assets. Obj makes and parents the objects, and the UI helpers (Canvas,
 * View, Text, Button) build on it. Add, Set and Data fill in fields by name through reflection,
 * using SetMember, and Get reads them back the same way. SetMember and Get walk from the runtime
 * type up through its base types, checking at each level for a field first and then a property.
 */
using System;
using System.Reflection;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// What a scene file would hold, made in code: objects, components with their serialized fields, and data assets.
public static class Kit
{
    /// <summary>
    /// DeclaredOnly limits each lookup to one level of the class chain, so the loops in SetMember
    /// and Get climb BaseType themselves; a flattened lookup would not return a private field
    /// declared in a base class.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new object's local position, rotation and scale (identity)
            // under the parent, instead of keeping its world placement.
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A null GameObject parent falls through to a null Transform, so the object becomes a scene
    /// root.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent, bool active = true) => Obj(name, parent != null ? parent.transform : null, active);

    // Adds a component and sets its serialized fields, as the scene file would before Awake.
    public static T Add<T>(GameObject go, params object[] fieldsAndValues) where T : Component
    {
        T component = go.AddComponent<T>();
        return Set(component, fieldsAndValues);
    }

    // Sets fields (private ones and those of base classes too) or settable properties by name: "name", value, "name", value...
    public static T Set<T>(T target, params object[] fieldsAndValues)
    {
        // The array holds name/value pairs. An odd count makes the last name read past the end and
        // throw IndexOutOfRangeException, and a name that is not a string throws
        // InvalidCastException.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            SetMember(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
        return target;
    }

    public static void SetMember(object target, string name, object value)
    {
        // The search starts at the most derived type, and the first level that declares the name
        // wins. A private field declared in the base class is therefore found on the second pass.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, Fields);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
            PropertyInfo property = type.GetProperty(name, Fields);
            // GetSetMethod(true) also accepts non-public setters. A get-only property at this
            // level is passed over, and the search goes on to the base type.
            if (property != null && property.GetSetMethod(true) != null)
            {
                property.SetValue(target, value);
                return;
            }
        }
        // Reached when no level declares a field or settable property of that name, so a
        // misspelled field name stops the build here.
        throw new MissingMemberException(target.GetType().Name, name);
    }

    public static object Get(object target, string name)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, Fields);
            if (field != null)
            {
                return field.GetValue(target);
            }
            PropertyInfo property = type.GetProperty(name, Fields);
            if (property != null)
            {
                return property.GetValue(target);
            }
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }

    // A data asset (ScriptableObject) with its fields set.
    public static T Data<T>(string name, params object[] fieldsAndValues) where T : ScriptableObject
    {
        // CreateInstance makes the asset in memory only; the name is set before the fields so it
        // is in place whatever the field values are.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return Set(asset, fieldsAndValues);
    }

    public static Canvas Canvas(string name, Transform parent = null)
    {
        var go = Obj(name, parent);
        // Adding a RectTransform replaces the object's plain Transform, which the UI helpers below
        // need for layout.
        go.AddComponent<RectTransform>();
        return go.AddComponent<Canvas>();
    }

    public static UIView View(string name, Transform parent, bool visible = false)
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        var view = go.AddComponent<UIView>();
        // StartHidden is set only after AddComponent has returned, so a view that already counts
        // as visible is hidden at once when it should start hidden.
        view.StartHidden = !visible;
        if (!visible && view.IsVisible)
        {
            view.Hide(true);
        }
        return view;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        var label = go.AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null)
    {
        var go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        if (label != null)
        {
            // The label is a child named "Label" under the button.
            Text("Label", go.transform, label);
        }
        return button;
    }

    /// <summary>
    /// Joins plain names from the root down, e.g. Canvas → MainMenu → Buttons gives
    /// "Canvas/MainMenu/Buttons". Same-named siblings get identical paths here, unlike
    /// PlayerConsole.PathName's Name#2 form.
    /// </summary>
    public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
