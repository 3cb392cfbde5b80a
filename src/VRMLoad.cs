/*
 * Builds a horizontally draggable strip of icons, one for each .vrm file in a platform-specific
 * folder. Start picks the folder and, on Android or iPhone, copies a bundled sample model there
 * until one copy succeeds. It stores the folder under the VRMDirectory preference and calls
 * SearchVRM. SearchVRM parses each file for its thumbnail and title, creates an icon whose VRMData
 * holds the file's path, and sets Config.VRM_N and the scroll limit. Update then lets the pointer
 * drag the strip while the panel is open, and OpenPannel and ClosePannel move the panel between
 * two anchored positions.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using VRM;

    public class VRMLoad : MonoBehaviour
    {
        
        
        private string path = string.Empty;

        /// <summary>
        /// Thumbnail for each listed file, indexed by the icon's slot in SearchVRM.
        /// </summary>
        private Texture2D[] thumbnails;
        /// <summary>
        /// Paths of all .vrm files found by the last search, including those that failed to parse.
        /// </summary>
        private string[] VRMPath;
        private string[] VRMPath2;
        private GameObject[] VRMIcon;

        public GameObject VRMIconPrefab;
        public GameObject iconParentObj;

        public GameObject parentPannel;

        /// <summary>
        /// Anchored positions that OpenPannel and ClosePannel move the panel to.
        /// </summary>
        public Vector2 activePosition;
        public Vector2 hiddenPosition;

        public Button Open;
        public Button Close;

        private bool m_loadAsync = true;

        /// <summary>
        /// Starts true; while it is false, Update ignores dragging.
        /// </summary>
        private bool pannelOpen = true;
        
        /// <summary>
        /// Strip x position captured when a press begins; drag offsets are applied relative to it.
        /// </summary>
        float pannelPosX;
        /// <summary>
        /// How far toward negative x the strip may scroll; SearchVRM sets it from the icon count.
        /// </summary>
        float MaxPannelX;
        
         //マウスの位置 Vector3で座標指定
        Vector3 mousePos;

        /// <summary>
        /// Folder last searched, read from the VRMDirectory preference.
        /// </summary>
        string VRMDirectory = string.Empty;

        public GameObject NiconiRittai;
        
        void Awake()
        {
            // Arrays of Int16.MaxValue (32767) slots; SearchVRM replaces them on every search.
            VRMPath = new string[Int16.MaxValue];
            VRMPath2 = new string[Int16.MaxValue];
            thumbnails = new Texture2D[Int16.MaxValue];
            VRMIcon = new GameObject[Int16.MaxValue];
        }

        void Start()
        {
            // InitVRM records whether the bundled sample model was copied on Android or iPhone; it
            // starts at 0.
            if (!PlayerPrefs.HasKey("InitVRM"))
            {
                PlayerPrefs.SetInt("InitVRM", 0);
            }
            
            string path_before = string.Empty;
            try
            {
                // Fallback folder for platforms not handled below.
                path_before = Application.dataPath + "/VPocket";
            }
            catch
            {
                Message.text = "ERROR:cannot get dataPath";
            }
            
            RuntimePlatform platform = Application.platform;
            if (platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.WindowsPlayer)
            {
                Debug.Log("a");
                // On desktop the folder sits inside the application data path and is created only
                // when missing.
                path_before = Application.dataPath + "/VRM";
                if (!Directory.Exists(path_before))
                {
                    Debug.Log("a");
                    try
                    {
                        // VRMフォルダを生成.
                        Directory.CreateDirectory(path_before);
                        
                    }
                    catch
                    {
                       Message.text = "ERROR:cannot create directory";
                    }
                }
            }
            else if (platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.OSXPlayer)
            {
                path_before = Application.dataPath + "/VRM";
                
                Message.text2 = "OSX";
                
                if (!Directory.Exists(path_before))
                {
                    Debug.Log("a");

                    try
                    {
                        // VRMフォルダを生成.
                        Directory.CreateDirectory(path_before);
                    }
                    catch
                    {
                        Message.text = "ERROR:cannot create directory";
                    }
                }
            }
            else if (platform == RuntimePlatform.Android)
            {

                // Replaced just below by a folder on external storage.
                path_before = Application.persistentDataPath + "/VPocket";
                
                
                string externalStoragePath = string.Empty;
                
                using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("android.os.Environment"))
                {
                    using(AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                    {
                        // Canonical path of external storage; the models go in its VPocket
                        // subfolder.
                        externalStoragePath = androidJavaObject.Call<string>("getCanonicalPath");
                        path_before = externalStoragePath + "/VPocket";
                    }

                }
                
                // The first-run copy repeats on each launch until it succeeds, because InitVRM is
                // set to 1 only after the file is written.
                if (PlayerPrefs.GetInt("InitVRM") != 1)
                {
                    try
                    {
                        // VRMフォルダを生成.
                        Directory.CreateDirectory(path_before);
            
                        try
                        {
                            var path = Application.streamingAssetsPath + "/AliciaSolid_MToon.vrm";
                            var path_clip = Application.streamingAssetsPath + "/TohokuZunko_VRM.vrm";
                            // Streaming assets are read through WWW, since on Android they are
                            // packed inside the application archive.
                            WWW www_alicia = new WWW(path);
                
                            while (!www_alicia.isDone)
                            {
                                
                            }
                
                            File.WriteAllBytes(path_before+"/AliciaSolid_MToon.vrm", www_alicia.bytes);
                            
                            PlayerPrefs.SetInt("InitVRM", 1);

                        }
                        catch
                        {
                            Message.text = "ERROR:copy failed!";
                        }
                    }             
                    catch
                    {
                            Message.text = "ERROR:cannot create directory";
                    }
                }
            }
            else if (platform == RuntimePlatform.IPhonePlayer)
            {
                Message.text2 = "iPhone";
                // On iPhone the models are kept directly in the app's persistent data folder, with
                // no subfolder to create.
                path_before = Application.persistentDataPath;
                if (PlayerPrefs.GetInt("InitVRM") != 1)
                {
                    try
                    {
                        Debug.Log("Create Directory");
                        Debug.Log(path_before);
                        try
                        {
                            var path = Application.streamingAssetsPath + "/AliciaSolid_MToon.vrm";
                            // Replaces the streaming assets path with the Raw folder, where iOS
                            // builds place streaming assets.
                            path = Application.dataPath + "/Raw/AliciaSolid_MToon.vrm";
                            WWW www_alicia = new WWW(path);
                
                            while (!www_alicia.isDone)
                            {
                                
                            }
                
                            File.WriteAllBytes(path_before+"/AliciaSolid_MToon.vrm", www_alicia.bytes);
                
                            Debug.Log("Write Alicia");
                            // With overwrite set to true, this copy replaces the file just written
                            // with a direct copy of the source.
                            File.Copy(path,path_before+"/AliciaSolid_MToon.vrm",true);
                            
                            PlayerPrefs.SetInt("InitVRM", 1);

                        }             
                        catch
                        {
                            Debug.Log("ERROR:copy failed!");
                            Message.text = "ERROR:copy failed!";
                        }
                    }             
                    catch
                    {
                        Debug.Log("ERROR:cannot create directory");
                        Message.text = "ERROR:cannot create directory";
                    }
                }
            }
            if (!PlayerPrefs.HasKey("VRMDirectory"))
            {
                PlayerPrefs.SetString("VRMDirectory",path_before);
            }
            
            // The chosen folder is stored on every launch, so the SearchVRM call below reads this
            // launch's folder.
            PlayerPrefs.SetString("VRMDirectory",path_before);
            
            SearchVRM();  
            
        }
        

        void Update()
        {

            // Dragging works only while the panel is open and more than two icons exist; with two
            // or fewer icons the strip stays still.
            if (pannelOpen && Config.VRM_N > 2)PannelControl();

            // Shows the stored folder path on every frame.
            Message.text2 = PlayerPrefs.GetString("VRMDirectory");
        
        }

        void SetPannelPosition(Vector2 p)
        {
            parentPannel.GetComponent<RectTransform>().anchoredPosition = p;
        }

        /// <summary>
        /// Load VRM model thumbnail.
        /// </summary>
        static Texture2D LoadVRMThumbnail(string vrmPath)
        {
            // Parses the whole file; exceptions from reading or parsing reach the caller, and
            // SearchVRM catches them.
            if (string.IsNullOrEmpty(vrmPath)) return null;
            var bytes = File.ReadAllBytes(vrmPath);
            var context = new VRMImporterContext(vrmPath);
            context.ParseVrm(bytes);
            // Passing true makes ReadMeta build the thumbnail texture, which is null when the
            // model has none.
            var meta = context.ReadMeta(true);
            Debug.LogFormat("meta: title:{0}", meta.Title);
            Texture2D thumbnail = meta.Thumbnail;
            
            return thumbnail;
        }
        
        /// <summary>
        /// Load VRM model name.
        /// </summary>
        static string LoadVRMName(string vrmPath)
        {
            if (string.IsNullOrEmpty(vrmPath)) return null;
            var bytes = File.ReadAllBytes(vrmPath);
            var context = new VRMImporterContext(vrmPath);
            context.ParseVrm(bytes);
            // Passing false skips the thumbnail because only the title is needed; as a result each
            // listed file is read and parsed twice.
            var meta = context.ReadMeta(false);
            return meta.Title;
        }

        /// <summary>
        /// Search files in the VRM directory and update view.
        /// </summary>
        public void SearchVRM()
        {
            // Resets the saved drag origin; the strip's own position stays as it was.
            pannelPosX = 0;
            
            VRMPath = new string[Int16.MaxValue];
            thumbnails = new Texture2D[Int16.MaxValue];
            VRMIcon = new GameObject[Int16.MaxValue];
            
            Debug.Log("search");
            
            // Old icons are removed before the refill, except the child named VRMIcon0.
            foreach (Transform child in iconParentObj.transform)
            {
                if(child.name == "VRMIcon0")continue;
                Destroy(child.gameObject);
            }

            VRMDirectory = PlayerPrefs.GetString("VRMDirectory");
            Debug.Log(VRMDirectory);
            try
            {
                // Subfolders are searched too; a missing or unreadable folder yields an empty
                // list.
                VRMPath = Directory.GetFiles(VRMDirectory, "*.vrm", SearchOption.AllDirectories);
            }
            catch
            {
                Message.text = "ERROR:cannot get VRM path";
                VRMPath = new string[0];
            }
            
            // n counts only files that parsed, so icons and thumbnails fill consecutive slots with
            // no gaps for skipped files.
            int n=0;
            foreach (string child in VRMPath)
            {
                Debug.Log(child);
                try
                {
                    thumbnails[n] = LoadVRMThumbnail(child);
                }
                catch
                {
                    // A file that cannot be read as a VRM gets no icon; the rest are still listed.
                    Message.text = "ERROR:Perse Failed";
                    continue;
                }
                GameObject currentIcon = Instantiate(VRMIconPrefab);
                
                // Assigning parent directly keeps the world transform; the anchored position is
                // overwritten right after.
                currentIcon.transform.parent = iconParentObj.transform;

                Debug.Log(currentIcon.GetComponent<RectTransform>().anchoredPosition);
                // Icons sit 400 units apart starting at x 200, so the third icon (n = 2) sits at x
                // 1000.
                currentIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(n*400+200,0);
                Debug.Log(currentIcon.GetComponent<RectTransform>().anchoredPosition);

                VRMData vrmdata = currentIcon.GetComponent<VRMData>();
                // The icon's VRMData receives the title for its label and the path that its
                // LoadVRM reads.
                vrmdata.SetFileName(LoadVRMName(child));
                vrmdata.SetPath(child);
                
                if (thumbnails[n] != null)
                {
                    // The sprite covers the whole texture and has its pivot at the bottom-left
                    // corner.
                    currentIcon.GetComponent<Image>().sprite = Sprite.Create(thumbnails[n], new Rect(0f, 0f, thumbnails[n].width, thumbnails[n].height), Vector2.zero);
                }

                n++;
            }

            // Shared count that Update checks before it enables dragging.
            Config.VRM_N = n;

            // With 5 icons, MaxPannelX is 1200, so the strip's x stays between -1200 and 0; with
            // two or fewer icons the value is zero or negative, but Update never drags then.
            MaxPannelX = (n * 400) - 800;

        }

        public void LoadVRM()
        {
            // path is a single chosen file; SearchVRM keeps the folder in VRMDirectory.
            if (string.IsNullOrEmpty(path)) return;
            var bytes = File.ReadAllBytes(path);

            VRMImporterContext context = new VRMImporterContext(path);

            context.ParseVrm(bytes);
            var meta = context.ReadMeta(false);

            Debug.LogFormat("meta: title:{0}", meta.Title);

            if (m_loadAsync)
            {
                var startTime = Time.time;
                // The imported model is only timed and logged here; nothing places it in the
                // scene.
                VRMImporter.LoadVrmAsync(context, go =>
                {
                    var time = Time.time - startTime;
                    Debug.LogFormat("LoadVrmAsync {0:0.0} seconds", time);

                });
            }
            else
            {
                VRMImporter.LoadFromBytes(context);
            }
        }

        public void OpenPannel()
        {
            // Shows the panel and swaps the buttons so that only Close is visible.
            SetPannelPosition(activePosition);
            Open.gameObject.SetActive(false);
            Close.gameObject.SetActive(true);

            pannelOpen = true;
        }

        public void ClosePannel()
        {
            SetPannelPosition(hiddenPosition);
            Open.gameObject.SetActive(true);
            Close.gameObject.SetActive(false);

            pannelOpen = false;
        }
        
        void PannelControl()
        {
            // On press, records the strip's x and the pointer's world point at depth 1 from the
            // main camera; when a touch is present, its position replaces the mouse point.
            if (Input.GetMouseButtonDown(0))
            {
                pannelPosX = iconParentObj.GetComponent<RectTransform>().anchoredPosition.x;
                //マウスの位置 Vector3で座標指定
                Vector3 mouse = Input.mousePosition;
                //カメラから3D空間の距離
                mouse.z = 1f;
                //3Dの空間に変換,Vector3で返す
                mousePos = Camera.main.ScreenToWorldPoint(mouse);
                
                if (Input.touchSupported && Input.touchCount > 0)
                {
                    mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 1f));
                }

            }

            // While the button is held, the pointer's world-space offset from the press point
            // drives the strip.
            if (Input.GetMouseButton(0))
            {
                //マウスの位置 Vector3で座標指定
                Vector3 mouse = Input.mousePosition;
                //カメラから3D空間の距離
                mouse.z = 1f;
                //3Dの空間に変換,Vector3で返す
                Vector3 screenToWorldPointPosition = Camera.main.ScreenToWorldPoint(mouse) - mousePos;

                if (Input.touchSupported && Input.touchCount > 0)
                {
                    Vector3 t = Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 1f));
                    screenToWorldPointPosition = t - mousePos;
                    // Touch offsets count double compared with mouse offsets.
                    screenToWorldPointPosition = screenToWorldPointPosition * 2;
                }

                screenToWorldPointPosition.z = 0;
                // The offset is scaled by 1000 into UI units and subtracted, so a world offset of
                // +0.1 moves the strip 100 units toward negative x from where the press began.
                float moveX = pannelPosX - screenToWorldPointPosition.x * 1000;

                // Clamped to the range from -MaxPannelX to 0 that SearchVRM set.
                if (moveX < -1f * MaxPannelX)
                {
                    moveX = -1f * MaxPannelX;
                }else if (moveX > 0)
                {
                    moveX = 0;
                }

                iconParentObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveX,0);

            }
            
        }

        public void SetFileDirectry()
        {
            
        }

        public void OpenExistFile()
        {
            
        }

}
