/*
 * Builds scene objects in code: inactive roots and prefabs, parented children, UI elements with
 * RectTransforms, images and buttons carrying small blank sprites, and boxes that share one mesh.
 * The helpers build on each other: Button calls Image, which calls Ui<T>, which calls Ui, and the
 * parented Add<T> goes through Child. The Standard shader is looked up lazily and cached in a
 * static field, and every Box references the single static CubeMesh. Nothing here destroys what it
 * makes, so the objects belong to the caller.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>Small builders for the scene's objects: inactive roots, children, UI elements and blank art.</summary>
    public static class SceneKit
    {
        /// <summary>
        /// Cache for StandardShader; null until the property is first read.
        /// </summary>
        private static Shader standardShader;

        public static Shader StandardShader
        {
            // The ?? assignment calls Shader.Find on the first read, and again on any later read
            // while the cache is still null, such as when the lookup found nothing.
            get { return standardShader ?? (standardShader = Shader.Find("Standard")); }
        }

        /// <summary>A root object, left inactive until the scene is activated in order.</summary>
        public static GameObject Root(string name, bool ui = false)
        {
            // With ui true the object gets a RectTransform at construction instead of a plain
            // Transform, which UI children need for layout.
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // The object is deactivated before any component is added, so Awake and OnEnable on
            // those components wait until the root is activated.
            go.SetActive(false);
            return go;
        }

        /// <summary>A prefab asset: outside the scene, copied active by Instantiate.</summary>
        public static GameObject Prefab(string name, bool ui = false)
        {
            return UnityHost.Engine.MakePrefab(ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name));
        }

        public static GameObject Child(Transform parent, string name, Vector3 localPosition = default(Vector3))
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the child's local values instead of preserving its world
            // position, so the localPosition set next is relative to the parent.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        public static T Add<T>(Transform parent, string name, Vector3 localPosition = default(Vector3)) where T : Component
        {
            return Child(parent, name, localPosition).AddComponent<T>();
        }

        public static RectTransform Ui(Transform parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            // Children stay hidden while any ancestor is inactive, even when their own flag is
            // true.
            go.SetActive(active);
            return (RectTransform)go.transform;
        }

        public static T Ui<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Ui(parent, name, active).gameObject.AddComponent<T>();
        }

        public static Image Image(Transform parent, string name, bool active = true)
        {
            Image image = Ui<Image>(parent, name, active);
            // Each call makes a new blank texture named after the element.
            image.sprite = Blank(name);
            return image;
        }

        public static Button Button(Transform parent, string name, bool active = true)
        {
            Image image = Image(parent, name, active);
            Button button = image.gameObject.AddComponent<Button>();
            // Without targetGraphic the button would have no graphic to tint on its transitions.
            button.targetGraphic = image;
            return button;
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text = "", bool active = true)
        {
            TextMeshProUGUI tmp = Ui<TextMeshProUGUI>(parent, name, active);
            tmp.text = text;
            return tmp;
        }

        public static Text LegacyText(Transform parent, string name, string text = "")
        {
            // Unlike Text, this has no active parameter, so the element is always created active.
            Text t = Ui<Text>(parent, name);
            t.text = text;
            return t;
        }

        /// <summary>Missing art is a blank placeholder.</summary>
        public static Sprite Blank(string name)
        {
            Texture2D texture = new Texture2D(4, 4) { name = name };
            // The sprite covers the whole 4x4 texture, with its pivot at the centre.
            return Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
        }

        public static Material Material(string name, Color color)
        {
            // A new material is made on every call, even for a name and colour that were already
            // used.
            return new Material(StandardShader) { name = name, color = color };
        }

        /// <summary>A visible box: mesh renderer, mesh filter, optional collider.</summary>
        public static GameObject Box(Transform parent, string name, Vector3 localPosition, Vector3 scale, Material material, bool collider)
        {
            GameObject go = Child(parent, name, localPosition);
            go.transform.localScale = scale;
            // sharedMesh makes every box reference the one CubeMesh instead of holding its own
            // copy.
            go.AddComponent<MeshFilter>().sharedMesh = CubeMesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            if (collider)
            {
                go.AddComponent<BoxCollider>();
            }
            return go;
        }

        public static readonly Mesh CubeMesh = new Mesh { name = "Cube" };

        public static T[] Array<T>(int count, Func<int, T> make)
        {
            // A count of 0 gives an empty array without calling make. Otherwise make runs for 0 to
            // count - 1 in order, and result[i] holds its value for i.
            T[] result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = make(i);
            }
            return result;
        }
    }
}
