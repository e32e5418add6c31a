// Stand-in for Unity's UnityEngine: graphics, animation, input, physics, screen, text layout and the other plain members.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        // There is no Java VM here: every call answers a plain object, or the neutral value.
        public T Call<T>(string methodName, params object[] args)
        {
            return Neutral<T>();
        }

        public T Get<T>(string fieldName)
        {
            return Neutral<T>();
        }

        protected static T Neutral<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return Neutral<T>();
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public enum AnimatorControllerParameterType
    {
        Bool = 4
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;

        // Nothing animates: the current state is always at its end.
        public float normalizedTime => 1f;

        /// <summary>
        /// Matches only the exact string passed to Play; Unity also accepts the layer-qualified
        /// full path.
        /// </summary>
        public bool IsName(string name)
        {
            return stateName == name;
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>
        /// Stays empty whatever controller is set; Unity lists the controller's parameters.
        /// </summary>
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];

        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string stateName;

        /// <summary>
        /// The state changes at once here; in Unity it changes at the next animator update.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            this.stateName = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = stateName };
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    public class AssetBundle : Object
    {
        // The downloaded bytes; a manifest bundle is a plain text list of the bundle names, one a line.
        internal byte[] data;

        // A plain holder: the bundle lists no assets.
        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        /// <summary>Only the manifest that a manifest bundle holds; the stand-in reads no other asset.</summary>
        public Object LoadAsset(string name, Type type)
        {
            return type == typeof(AssetBundleManifest) ? new AssetBundleManifest { names = System.Text.Encoding.UTF8.GetString(data).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) } : null;
        }

        /// <summary>
        /// The asset stays null here; Unity loads the named asset.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest();
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = LoadAsset(name, type) };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset;

        public AssetBundleRequest()
        {
            isDone = true;
        }
    }

    public class AssetBundleManifest : Object
    {
        // The names that the manifest bundle lists.
        internal string[] names;

        public string[] GetAllAssetBundles()
        {
            return names;
        }

        /// <summary>
        /// The same default hash for every name here; Unity gives each bundle's recorded hash.
        /// </summary>
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return new Hash128();
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>
        /// Screen and world points coincide here; Unity maps them through the camera's transform
        /// and projection.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(pos, new Vector3(0f, 0f, 1f));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class Collision
    {
        public Transform transform;
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum HorizontalWrapMode
    {
        Wrap
    }

    public enum KeyCode
    {
        B = 98,
        F = 102,
        N = 110,
        P = 112,
        S = 115,
        Escape = 27,
        LeftControl = 306
    }

    public enum TouchPhase
    {
        Began,
        Moved
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        // No keyboard, mouse or touch screen: nothing is ever pressed.
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;

        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>
        /// Kept apart from mainTexture here; in Unity, setting the main texture property also
        /// changes mainTexture.
        /// </summary>
        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        /// <summary>
        /// These three fields are independent here; Unity's material and materials are instanced
        /// copies of the shared materials.
        /// </summary>
        public Material material = new Material();
        public Material sharedMaterial;
        public Material[] materials = new Material[] { new Material() };
    }

    public class Mesh : Object
    {
        readonly Dictionary<int, int[]> indices = new Dictionary<int, int[]>();

        public int[] GetIndices(int submesh)
        {
            return indices.TryGetValue(submesh, out var list) ? list : new int[0];
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            this.indices[submesh] = indices;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum MeshTopology { Triangles, Quads, Lines, LineStrip, Points }

    public class ParticleSystem : Component
    {
        public void Emit(int count)
        {
        }
    }

    public enum QueryTriggerInteraction
    {
        Ignore = 1
    }

    public static class Physics
    {
        // No colliders exist in the stand-in, so nothing is ever hit.
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Returns the screen point itself and true; Unity converts into the rectangle's local
        /// space and may return false.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    /// <summary>
    /// Fixed size and dpi here; Unity reports the actual screen.
    /// </summary>
    public static class Screen
    {
        public static int width => 750;
        public static int height => 1334;
        public static float dpi => 326f;
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        /// <summary>
        /// The rect and pivot are ignored; the sprite only keeps the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct TextGenerationSettings
    {
        public float scaleFactor;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public class TextGenerator
    {
        // No font is loaded, so there is no layout: every character counts as visible, every line
        // break starts a line, and every character sits at the origin.
        string text = "";

        public int characterCountVisible => text.Length;
        public int lineCount => text.Split('\n').Length;

        public bool Populate(string str, TextGenerationSettings settings)
        {
            text = str ?? "";
            return true;
        }

        public UICharInfo[] GetCharactersArray()
        {
            return new UICharInfo[text.Length + 1];
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public enum TextureWrapMode
    {
        Clamp = 1
    }

    public class Texture : Object
    {
        public int width;
        public int height;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Copies nothing, so textures hold no pixels; Unity reads from the screen.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default
    }

    public class TouchScreenKeyboard
    {
        public string text;
        /// <summary>
        /// Never set true here, as no keyboard is shown.
        /// </summary>
        public bool done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            return new TouchScreenKeyboard { text = text };
        }
    }
}
