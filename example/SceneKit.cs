/*
 * Builds in code the objects, UI controls, scene references and fade overlay that a scene would
 * otherwise hold. Obj makes each new GameObject, and the other helpers call it before adding their
 * components, so every helper accepts an optional or required parent the same way. The UI helpers
 * give each control a Text child named after its role and attach a handler only when one is
 * passed. SceneRef fills a SceneField through reflection, and FadeOverlay registers two animator
 * clips that drive the overlay's alpha.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What a scene file holds, made in code: objects, UI controls wired to their handlers as the
/// inspector wires them, scene references and the fade overlay with its animator clips.
/// </summary>
public static class SceneKit
{
    public static GameObject Obj(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the new object's local position, rotation and scale, so it starts at
        // its parent's origin instead of the world origin.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Flat ground: a terrain with its collider and a NavMesh surface that wide and deep.</summary>
    public static NavMeshSurface Ground(float width, float depth)
    {
        GameObject ground = Obj("Terrain");
        ground.AddComponent<Terrain>();
        ground.AddComponent<TerrainCollider>();
        NavMeshSurface surface = ground.AddComponent<NavMeshSurface>();
        surface.center = Vector3.zero;
        // The 10 m height is centred on the surface's origin, so it reaches 5 m above and 5 m
        // below it; for example, Ground(400, 400) covers x and z from -200 to 200.
        surface.size = new Vector3(width, 10f, depth);
        return surface;
    }

    /// <summary>A trigger box on Ignore Raycast that stands on the ground at that position.</summary>
    public static GameObject TriggerZone(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject zone = Obj(name, parent);
        // On the Ignore Raycast layer, raycasts pass through the zone instead of stopping at it.
        zone.layer = LayerMask.NameToLayer("Ignore Raycast");
        zone.transform.position = position;
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // Raising the centre by half the height puts the box's bottom at the zone's position; for
        // example, a height of 3 gives a centre of 1.5 and a box from 0 to 3 m above the ground
        // point.
        box.center = new Vector3(0f, size.y / 2f, 0f);
        box.size = size;
        return zone;
    }

    public static GameObject Canvas(string name)
    {
        GameObject canvas = Obj(name);
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        return canvas;
    }

    public static EventSystem EventSystem()
    {
        GameObject go = Obj("EventSystem");
        go.AddComponent<StandaloneInputModule>();
        return go.AddComponent<EventSystem>();
    }

    public static Text Label(string name, Transform parent, string text)
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    public static Button Button(string name, Transform parent, string label, UnityAction onClick = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // The button keeps no reference to this child; the child only shows the caption.
        Label("Text", go.transform, label);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChange = null)
    {
        Toggle toggle = Obj(name, parent).AddComponent<Toggle>();
        // The toggle's caption is the toggle's own name.
        Label("Label", toggle.transform, name);
        if (onChange != null) toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, UnityAction<float> onChange = null, bool wholeNumbers = false)
    {
        Slider slider = Obj(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = wholeNumbers;
        // The value is set before the listener is added, so starting the slider at min never calls
        // onChange.
        slider.value = min;
        if (onChange != null) slider.onValueChanged.AddListener(onChange);
        return slider;
    }

    public static InputField Field(string name, Transform parent, UnityAction<string> onEndEdit = null)
    {
        InputField field = Obj(name, parent).AddComponent<InputField>();
        // The field shows its text through this empty child, so it must be assigned for typed
        // input to appear.
        field.textComponent = Label("Text", field.transform, "");
        if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    public static Dropdown Dropdown(string name, Transform parent, UnityAction<int> onChange = null)
    {
        Dropdown dropdown = Obj(name, parent).AddComponent<Dropdown>();
        dropdown.captionText = Label("Label", dropdown.transform, "");
        if (onChange != null) dropdown.onValueChanged.AddListener(onChange);
        return dropdown;
    }

    public static TMP_Dropdown TmpDropdown(string name, Transform parent, UnityAction<int> onChange = null)
    {
        TMP_Dropdown dropdown = Obj(name, parent).AddComponent<TMP_Dropdown>();
        dropdown.captionText = Label("Label", dropdown.transform, "");
        if (onChange != null) dropdown.onValueChanged.AddListener(onChange);
        return dropdown;
    }

    /// <summary>A SceneField as the inspector stores it: the scene's name in its private field.</summary>
    public static SceneField SceneRef(string sceneName)
    {
        SceneField field = new SceneField();
        // GetField returns null when there is no private instance field by that name, and SetValue
        // then throws.
        typeof(SceneField).GetField("m_SceneName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(field, sceneName);
        return field;
    }

    /// <summary>
    /// The black overlay that covers scene changes. Its animator's FadeIn and FadeOut clips take the
    /// overlay's alpha from 0 to exactly 1 over one second, as the game's fade animations end.
    /// </summary>
    public static Image FadeOverlay(Transform parent, out Animator animator)
    {
        GameObject go = Obj("FadeOverlay", parent);
        Image overlay = go.AddComponent<Image>();
        // The overlay starts fully transparent, so it hides nothing until a clip plays.
        overlay.color = new Color(0f, 0f, 0f, 0f);
        animator = go.AddComponent<Animator>();
        foreach (string clip in new[] { "FadeIn", "FadeOut" })
        {
            // Both clips use the same callback, which sets alpha to the clip's progress t, and
            // each finds the Image through the animated object rather than holding a reference to
            // it.
            animator.AddClip(clip, 1f, (a, t) => a.GetComponent<Image>().color = new Color(0f, 0f, 0f, t));
        }
        return overlay;
    }
}
