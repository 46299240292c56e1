using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what a screen's scene would hold, since scenes are not written: each public field that
/// is still empty gets a child object (with the component the field asks for), and sprite lists
/// get blank sprites.
/// </summary>
static class TestScene
{
    public static T Fill<T>(T c) where T : Component
    {
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var v = f.GetValue(c);
            if (v != null && !(v is UnityEngine.Object o && !o) && !(v is Array a && a.Length == 0)) continue;
            if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.transform, f.Name));
            else if (f.FieldType == typeof(Transform)) f.SetValue(c, Child(c.transform, f.Name).transform);
            else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(c, Child(c.transform, f.Name).AddComponent(f.FieldType));
            else if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Serialized(f.FieldType));
            else if (f.FieldType.IsArray && (f.FieldType.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType.GetElementType())))
            {
                var items = Array.CreateInstance(f.FieldType.GetElementType(), 6);
                for (int i = 0; i < 6; i++)
                {
                    var g = Child(c.transform, (i + 1).ToString());
                    items.SetValue(f.FieldType.GetElementType() == typeof(GameObject) ? g : g.AddComponent(f.FieldType.GetElementType()), i);
                }
                f.SetValue(c, items);
            }
            else if (f.FieldType == typeof(Sprite[])) f.SetValue(c, Enumerable.Range(1, 6).Select(i => Sprite.Create(new Texture2D(1, 1) { name = "sprite" + i }, new Rect(0, 0, 1, 1), Vector2.zero)).ToArray());
        }
        return c;
    }

    /// <summary>A serialized field's value as the inspector holds it: its lists are empty, not null.</summary>
    static object Serialized(Type type)
    {
        var v = Activator.CreateInstance(type);
        foreach (var f in type.GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
            f.SetValue(v, Activator.CreateInstance(f.FieldType));
        return v;
    }

    public static GameObject Child(Transform parent, string name)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        return g;
    }

    /// <summary>A scroll view with its Viewport/Content, as the list screens have.</summary>
    public static GameObject ScrollView(Transform parent, string name)
    {
        var sv = Child(parent, name);
        sv.AddComponent<ScrollRect>();
        Child(Child(sv.transform, "Viewport").transform, "Content");
        return sv;
    }

    /// <summary>A bet container: its AjusteMundial with the field and slider that the bet panel binds to.</summary>
    public static GameObject BetContainer(Transform parent, string name)
    {
        var container = Child(parent, name);
        Fill(container.AddComponent<AjusteMundial>());
        Child(container.transform, "TextMeshPro - InputField").AddComponent<TMPro.TMP_InputField>();
        Child(container.transform, "Slider").AddComponent<Slider>();
        return container;
    }

    /// <summary>The bet panel, closed until a challenge button opens it.</summary>
    public static GameObject BetPanel(Transform parent)
    {
        var panel = Child(parent, "ajusteApuesta");
        Fill(panel.AddComponent<AjusteaPuesta>());
        panel.SetActive(false);
        return panel;
    }

    public static Transform Content(GameObject scrollView) => scrollView.transform.Find("Viewport/Content");

    /// <summary>A prefab with the component T, its fields filled.</summary>
    public static GameObject Prefab<T>(string name) where T : Component
    {
        var g = Engine.Prefab(new GameObject(name));
        Fill(g.AddComponent<T>());
        return g;
    }
}
