/*
 * An IMGUI tool that loads an asset bundle, lists its assets and shows the selected one in a
 * 256x256 render texture, filmed and lit by its own camera on layer 30. Toggle creates or destroys
 * a single GameObject named by GO_NAME that draws itself in a draggable window. Create replaces
 * any such object with an embedded one that draws nothing by itself, so its host must call
 * DrawPreview. LoadBundle or the refresh button runs a coroutine that unloads the previous bundle,
 * queues the new one and waits for the download. Selecting a listed name builds the preview rig,
 * and Update applies the movement rates that held-down thumbnail buttons set.
 */
using LanleVan.Framework.AssetBundles;
using LanleVan.Framework.AssetBundles.Download;
using System;
using System.Collections;
using UnityEngine;

namespace LanleVan.Framework.OnGUI;

public class AssetBundlePreview : MonoBehaviour
{
    private Rect windowRect = new Rect(0, 0, 600, 600);
    private bool expanded = true;
    /// <summary>
    /// Holds the height from Awake (600) so a window collapsed to 64 pixels can be restored.
    /// </summary>
    private float expandedHeight;
    private bool loading = false;

    private string bundlePath = "Content/whitebox/WhiteboxingAssets.unity3d";
    /// <summary>
    /// Name to select automatically once it appears in the bundle's list; cleared when matched.
    /// </summary>
    private string targetAsset = null;

    /// <summary>
    /// rotation is the y part of the camera direction (0, rotation, 1), lifting the camera above
    /// the asset; zoom scales the fitted distance.
    /// </summary>
    private float rotation = 0.3f;
    private float zoom = 1;

    private GameObject previewRoot;
    private GameObject preview;
    private GameObject previewCam;
    private RenderTexture renderTex;
    private Bounds bounds;

    private const string GO_NAME = "_AssetBundlePreview";
    private Vector3 rotVec;
    private Vector3 transVec;

    private Vector2 assetScroll;

    /// <summary>
    /// Index into container.GetFileNames(), or -1 for none; reset after each load so any name can
    /// be picked again.
    /// </summary>
    private int selected = -1;

    private AssetBundleContainer container;
    private string[] dependencies;

    private bool embedded = false;

    public static AssetBundlePreview Create()
    {
        // An existing instance is torn down first (rig, render texture and bundle), so only one
        // object with this name remains.
        var obj = GameObject.Find(GO_NAME);
        if (obj != null)
        {
            obj.GetComponent<AssetBundlePreview>().DestroyPreview();
            if (obj.GetComponent<AssetBundlePreview>().container != null)
                obj.GetComponent<AssetBundlePreview>().container.UnloadBundle(true);
            GameObject.Destroy(obj);
        }

        obj = new GameObject(GO_NAME);
        obj.AddComponent<AssetBundlePreview>();

        // With embedded set, OnGUI draws no window and the caller must draw through DrawPreview.
        obj.GetComponent<AssetBundlePreview>().embedded = true;

        return obj.GetComponent<AssetBundlePreview>();
    }

    public static void Toggle()
    {
        // Objects created here keep embedded false, so they draw their own window.
        var obj = GameObject.Find(GO_NAME);
        if (obj != null)
        {
            obj.GetComponent<AssetBundlePreview>().DestroyPreview();
            if (obj.GetComponent<AssetBundlePreview>().container != null)
                obj.GetComponent<AssetBundlePreview>().container.UnloadBundle(true);
            GameObject.Destroy(obj);
        }
        else
        {
            obj = new GameObject(GO_NAME);
            obj.AddComponent<AssetBundlePreview>();
        }
    }

    public class AssetAddress
    {
        public string bundle;
        public string asset;

        public AssetAddress(string bundle, string asset)
        {
            this.bundle = bundle;
            this.asset = asset;
        }
    }

    /// <summary>
    /// DrawPreview keeps bundle in step with the text field and asset with the last selected name.
    /// </summary>
    public AssetAddress Addresss { get; private set; }

    void Awake()
    {
        expandedHeight = windowRect.height;
        Addresss = new AssetAddress("", "");
    }

    void OnGUI()
    {
        if (!embedded)
            windowRect = GUI.Window("assetBundlePreview".GetHashCode(), windowRect, DrawWindow, "Asset Bundle Preview");
    }

    void Update()
    {
        // The vectors are rates per second set by DrawThumbnail; e.g. the 30 degree rate turns the
        // asset 0.5 degrees in a 1/60 s frame.
        RotatePreview(rotVec * Time.deltaTime);
        
        TranslatePreview(transVec * Time.deltaTime);
    }

    public void LoadBundle(string name, string asset)
    {
        // Setting targetAsset makes DrawPreview select and preview that asset once the bundle
        // lists it.
        targetAsset = asset;
        bundlePath = name;
        StartCoroutine(LoadAssetBundle(bundlePath));
    }

    IEnumerator LoadAssetBundle(string name)
    {
        // Drives the "..." status box in DrawPreview while the download runs.
        loading = true;
        if (container != null)
            container.UnloadBundle(true);

        container = AssetBundleDatabase.CreateInstance(name);
        var queue = DownloadQueue.Create();
        queue.QueueAssetBundle(container);

        // Polls once per frame until the queue finishes; success or failure is read later from
        // container.Failed.
        while (queue.IsDownloading)
            yield return 0;
        queue.Dispose();
        
        selected = -1;

        loading = false;
    }

    void CreatePreviewAsset(string name)
    {
        try
        {
            DestroyPreview();
            previewRoot = new GameObject("PreviewRoot");
            previewRoot.transform.parent = transform;
            // Layer 30 isolates the rig: the preview camera renders only that layer and the main
            // camera is made to skip it.
            previewRoot.layer = 30;

            var obj = container.LoadAsset(name);
            preview = GameObject.Instantiate(obj) as GameObject;
            preview.transform.parent = previewRoot.transform;
            preview.transform.position = new Vector3(0, -100, 0);
            // Children are included even when inactive, so every part of the instance lands on
            // layer 30.
            foreach (var child in preview.GetComponentsInChildren<Transform>(true))
                child.gameObject.layer = 30;

            // create default camera
            previewCam = new GameObject("previewCam");
            var cam = previewCam.AddComponent<Camera>();
            previewCam.transform.parent = previewRoot.transform;

            renderTex = new RenderTexture(256, 256, 24);
            cam.targetTexture = renderTex;

            cam.fieldOfView = 45;
            cam.aspect = 1;
            // 2 to the power 30 is the bit mask 1 << 30, selecting layer 30 alone.
            cam.cullingMask = (int)Math.Pow(2, 30);

            // Starts as a zero-size box at the instance's position and grows to enclose every
            // renderer beneath it.
            bounds = new Bounds(preview.transform.position, Vector3.zero);
            foreach (var renderer in preview.GetComponentsInChildren(typeof(Renderer)))
            {
                var tempRend = (Renderer)renderer;
                bounds.Encapsulate(tempRend.bounds);
            }

            var boundsSize = bounds.size;

            var size = boundsSize.x;
            size = Mathf.Max(size, boundsSize.y);
            size = Mathf.Max(size, boundsSize.z);
            // The largest side is divided by the sine of half the field of view; a 2-unit asset at
            // 45 degrees gives 2 / sin(22.5°) ≈ 5.23.
            var distance = size / (Mathf.Sin(cam.fieldOfView * Mathf.Deg2Rad / 2));

            // The direction is not normalized: with rotation 0.3, zoom 1 and distance 5.23, the
            // camera sits at center + (0, 1.57, 5.23).
            var direction = new Vector3(0, rotation, 1);
            var newPos = direction * distance * zoom + bounds.center;

            var light = previewCam.AddComponent<Light>();
            light.type = LightType.Directional;
            light.cullingMask = (int)Math.Pow(2, 30);

            // Removes layer 30 from the main camera, so the instance appears only in the render
            // texture.
            Camera.main.cullingMask &= ~(int)Math.Pow(2, 30);

            previewCam.transform.position = newPos;
            previewCam.transform.LookAt(bounds.center);
        }
        catch (Exception e)
        {
            // The parts built before a failure remain until the next DestroyPreview.
            Debug.LogError(e);
        }
    }

    void TranslatePreview(Vector3 deltaTrans)
    {
        if (preview != null)
            preview.transform.Translate(deltaTrans, Space.World);
    }

    void RotatePreview(Vector3 deltaRot)
    {
        if (preview != null)
            preview.transform.Rotate(deltaRot);
    }

    /// <summary>
    /// Destroying the root also removes the instance, camera and light beneath it; the render
    /// texture is destroyed on its own.
    /// </summary>
    void DestroyPreview()
    {
        if (previewRoot != null)
            GameObject.Destroy(previewRoot);
        if (renderTex != null)
            Destroy(renderTex);
    }

    public void DrawPreview()
    {
        GUILayout.BeginHorizontal();

        // Status box: "..." while downloading, "!!!" with no bundle or a failed one, a check mark
        // otherwise.
        if (loading)
            GUILayout.Box("...", GUILayout.Height(64), GUILayout.Width(20));
        else if (container == null || container.Failed)
            GUILayout.Box("!!!", GUILayout.Height(64), GUILayout.Width(20));
        else
            GUILayout.Box("√", GUILayout.Height(64), GUILayout.Width(20));


        bundlePath = GUILayout.TextField(bundlePath, GUILayout.Height(64));
        // The exposed address follows the typed path at once, even before the bundle is reloaded.
        Addresss.bundle = bundlePath;
        GUILayout.BeginVertical();

        if (GUILayout.Button("refresh", GUILayout.Width(100)))
        {
            // Clearing the dependency view makes the asset list appear again after the reload.
            dependencies = null;
            showDependencies = false;
            StartCoroutine(LoadAssetBundle(bundlePath));
        }
        // Dependencies come from the editor's asset database, so the toggle is offered only in the
        // editor.
        if (Application.isEditor && container != null && !container.Failed)
        {
            var newShowDependencies = GUILayout.Toggle(showDependencies, "Show Dependencies");

            if (newShowDependencies != showDependencies)
            {
                showDependencies = newShowDependencies;

                if (showDependencies)
                    dependencies = GetDependencies(bundlePath);
                else
                    dependencies = null;
            }
        }

        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        if (dependencies != null)
        {
            assetScroll = GUILayout.BeginScrollView(assetScroll, GUI.skin.box, GUILayout.Height(180));

            // An empty result gets an explanatory label instead of a blank list.
            if (dependencies.Length == 0)
                GUILayout.Label("You can only view dependencies from within the Unity project where the AssetBundle was built.");

            for (int i = 0; i < dependencies.Length; i++)
                GUILayout.Label(dependencies[i]);

            GUILayout.EndScrollView();
        }
        else
        {
            // Every layout group opened above is already closed, so returning here keeps the GUI
            // layout balanced.
            if (container == null || container.Failed)
            {
                return;
            }
            var names = container.GetFileNames();

            assetScroll = GUILayout.BeginScrollView(assetScroll, GUI.skin.box, GUILayout.Height(180));

            for (int i = 0; i < names.Length; i++)
            {
                var newSelected = GUILayout.Toggle(i == selected, names[i]);

                // A pending targetAsset forces its entry selected once, then is cleared so the
                // user can change the selection.
                if (names[i] == targetAsset)
                {
                    targetAsset = null;
                    newSelected = true;
                }

                // Only a change of index rebuilds the rig, so redrawing the same selection each
                // pass does not recreate it.
                if (newSelected && i != selected)
                {
                    selected = i;

                    CreatePreviewAsset(names[i]);
                    Addresss.asset = names[i];
                }
            }

            GUILayout.EndScrollView();

            GUILayout.Space(32);

            DrawThumbnail();
        }
    }

    private bool showDependencies = false;

    string[] GetDependencies(string outputPath)
    {
        // Finds UnityEditor.AssetDatabase by name through reflection, so this class needs no
        // compile-time reference to the editor assembly; the bundle's file names are passed as the
        // asset paths.
        if (Application.isEditor && container != null && !container.Failed)
        {
            var names = container.GetFileNames();

            var adType = Type.GetType("UnityEditor.AssetDatabase, UnityEditor", false, false);
            var param = new object[] { names };
            var types = new Type[] { typeof(string[]) };
            var method = adType.GetMethod("GetDependencies", types);
            var response = method.Invoke(null, param);
            string[] depends = (string[])response;
            return depends;
        }

        return null;
    }

    void DrawThumbnail()
    {
        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        // Rates are zeroed on every GUI pass, so movement lasts only while a RepeatButton is held.
        rotVec = new Vector3(0, 0, 0);
        transVec = new Vector3(0, 0, 0);
        if (GUILayout.RepeatButton("<")) rotVec = new Vector3(0, 30f, 0);
        if (GUILayout.RepeatButton(">")) rotVec = new Vector3(0, -30f, 0);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (GUILayout.RepeatButton("-")) transVec = new Vector3(transVec.x, transVec.y, -3f);
        if (GUILayout.RepeatButton("+")) transVec = new Vector3(transVec.x, transVec.y, 3);
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        // An empty box reserves the 256-pixel layout space, and the render texture is drawn into
        // its rect.
        GUILayout.Box("", GUILayout.Width(256), GUILayout.Height(256));
        if (renderTex != null)
            GUI.DrawTexture(GUILayoutUtility.GetLastRect(), renderTex);

        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        if (GUILayout.RepeatButton("<")) transVec = new Vector3(3f, transVec.y, transVec.z);
        if (GUILayout.RepeatButton(">")) transVec = new Vector3(-3f, transVec.y, transVec.z);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        // "up" and "dn" also set z to 0, so they override "-" and "+" when held together.
        if (GUILayout.RepeatButton("up")) transVec = new Vector3(transVec.x, 3f, 0f);
        if (GUILayout.RepeatButton("dn")) transVec = new Vector3(transVec.x, -3, 0);
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
    }

    void DrawWindow(int id)
    {
        if (GUI.Button(new Rect(4, 2, 21, 64), expanded ? "-" : "+"))
        {
            expanded = !expanded;
            if (expanded)
                windowRect = new Rect(windowRect.x, windowRect.y, windowRect.width, expandedHeight);
            else
                windowRect = new Rect(windowRect.x, windowRect.y, windowRect.width, 64);
        }
        if (GUI.Button(new Rect(windowRect.width - 4 - 21, 2, 21, 64), "x"))
            Toggle();

        if (expanded)
        {
            GUILayout.Space(32);
            DrawPreview();
        }

        // Called last, so the buttons above receive their clicks before dragging takes the event.
        GUI.DragWindow();
    }
}
