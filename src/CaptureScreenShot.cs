/*
 * Takes an Android screenshot and saves it in the DCIM/VPocket folder on external storage.
 * StartCapture plays the system shutter sound, hides the UI and the canvas, and starts
 * WriteFileProcess. WriteFileProcess names the file by the current second and waits for
 * CaptureScreenshotProcess, which writes a PNG under persistentDataPath and hands it to
 * CopyScreenShot. The UI comes back and anten flashes only after that chain ends. _fileName is the
 * state they share, set before any step reads it.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class CaptureScreenShot : MonoBehaviour
{
	public Camera camera;
	public Canvas canvas;

	public GameObject anten;

	public AudioSource se;

	private string _fileName = string.Empty;

	public void StartCapture()
	{
		// MediaActionSound is reached through the Android Java bridge, so this runs only on an
		// Android player.
		AndroidJavaObject shutterSound = new AndroidJavaObject("android.media.MediaActionSound");
		shutterSound.Call("play", shutterSound.GetStatic<int>("SHUTTER_CLICK"));

		camera.LayerCullingHide("UI");
		// Both UI parts are hidden before the coroutine starts, so they are off by the
		// end-of-frame pixel read.
		canvas.enabled = false;
		StartCoroutine (WriteFileProcess());
	}

	void Update(){
		
	}

	/// <summary>
	/// Shows anten for 0.2 seconds as a capture cue, then hides it.
	/// </summary>
	IEnumerator ShowAnten(){
		anten.SetActive (true);
		yield return new WaitForSeconds (0.2f);
		anten.SetActive (false);
	}

	IEnumerator CaptureScreenShotPix(string path){
		// Reading pixels is only valid once the frame has finished rendering, which is why this
		// wait comes first.
		yield return new WaitForEndOfFrame();
		Texture2D screenImage = new Texture2D(Screen.width, Screen.height);
		screenImage.ReadPixels (new Rect (0f, 0f, Screen.width, Screen.height), 0, 0);
		screenImage.Apply ();
		byte[] imageBytes = screenImage.EncodeToPNG ();
		// The texture is a native asset that garbage collection does not free, so it is destroyed
		// as soon as the PNG bytes exist.
		Destroy (screenImage);
		try{
			System.IO.File.WriteAllBytes (path, imageBytes);
		} catch{
			Message.text = "ERROR:CaptureScreenshot\n"+path;
		}
	}

	IEnumerator WriteFileProcess()
	{
		// The 14-digit yyyyMMddHHmmss stamp gives two captures in the same second the same name.
		_fileName = "Screenshot" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
		// Yielding the nested enumerator runs it to completion, so the UI is restored only after
		// the capture and copy are done.
		yield return CaptureScreenshotProcess ();
		camera.LayerCullingShow("UI");
		canvas.enabled = true;
		StartCoroutine (ShowAnten ());
		yield return null;
	}

	IEnumerator CaptureScreenshotProcess()
	{
		Debug.Log("CaptureScreenshotProcess");

		yield return new WaitForEndOfFrame ();

		string path = null;

		path = Application.persistentDataPath + "/" + _fileName;

		Debug.Log("BeginCaptureScreenshot:"+path);

		// スクリーンショットの撮影
		// The write runs in its own coroutine, which is awaited, so it has finished, or failed,
		// when this goes on.
		yield return StartCoroutine(CaptureScreenShotPix(path));

		Debug.Log("AfterCaptureScreenshot:"+path);

		// A failed write leaves no file: nothing is copied and the UI comes back.
		if(!System.IO.File.Exists(path)){
			Debug.Log("NoFile:"+path);
			yield break;
		}

		Debug.Log("CaptureOK:"+path);

		CopyScreenShot (path);
		yield break;
	}

	void CopyScreenShot(string path){
		string sdDir = string.Empty;
		string mediaDir = string.Empty;

		using(AndroidJavaClass jcEnvironment = new AndroidJavaClass("android.os.Environment"))
		using(AndroidJavaObject joPublicDir =jcEnvironment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
		{
			// The canonical path is the resolved absolute form of the external storage root, and
			// the VPocket folder goes under its DCIM folder.
			sdDir = joPublicDir.Call<String>("getCanonicalPath");
			mediaDir = sdDir+"/DCIM/VPocket";
		}


		if (!System.IO.Directory.Exists (mediaDir)) {
			Debug.Log("a");
			try{
			System.IO.Directory.CreateDirectory (mediaDir);
			} catch {
				Message.text = "ERROR:cannot create directory";
			}
		}

		// The private and public copies share _fileName, so only the folder differs.
		mediaDir += "/" + _fileName;

		WWW www = new WWW( path );
		while( !www.isDone ) {
		}

		// Overwrite is enabled so a same-second file name replaces the existing file instead of
		// throwing. A failed copy keeps the temporary file and lets the UI come back.
		try{
			System.IO.File.Copy (path, mediaDir, true);
		} catch{
			Message.text = "ERROR:copy failed!";
			return;
		}

		// The copy is scanned so that it appears in the gallery. Only after that is the private
		// file deleted.
		scanFile (mediaDir);

		System.IO.File.Delete (path);
	}

	IEnumerator MediaDirWriteFileProcess()
	{   
		Debug.Log("MediaDirWriteFileProcess");
		// Android 以外では動かさない
		if(Application.platform != RuntimePlatform.Android) {
			yield break;
		}

		// パスを生成.
		string path = Application.persistentDataPath + "/"+_fileName;

		// 書き込みが完了するまで待つ。
		while(!System.IO.File.Exists(path)){
			Debug.Log("NoFile:"+path);
			yield return new WaitForEndOfFrame ();
		}

		// 保存先のパスを生成.
		using(AndroidJavaClass jcEnvironment = new AndroidJavaClass("android.os.Environment")) {

			using(AndroidJavaObject joPublicDir = jcEnvironment.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", jcEnvironment.GetStatic<string>("DIRECTORY_PICTURES"))){
				string outputPath = joPublicDir.Call<string> ("toString");
				Debug.Log("MediaDir:"+outputPath);
				outputPath = outputPath + "/Screenshots/" + _fileName;

				// カメラロールに保存する.
				byte[] pngBytes = System.IO.File.ReadAllBytes(path);
				try{
					System.IO.File.WriteAllBytes(outputPath, pngBytes);
				} catch {
					Message.text = "ERROR:MediaDirWriteFileProcess";
				}

				yield return new WaitForEndOfFrame ();

				// 書き込みが完了するまで待つ。
				while(!System.IO.File.Exists(outputPath)){
					Debug.Log("NoFile:"+outputPath);
					yield return new WaitForEndOfFrame ();
				}

				Debug.Log ("MediaDirWriteFileOK:"+outputPath);

				try
				{
					scanFile(outputPath);
				}
				catch{
					Message.text = "ERROR:ScanFile";}

			}
		}
	}

	/// <summary>
	/// Passes the path, and any MIME type as a one-element array, to
	/// MediaScannerConnection.scanFile with the application context and a null callback. Off
	/// Android it returns before stopping the activity indicator.
	/// </summary>
	static void scanFile(string path, string mimeType = null)
	{
		if(Application.platform != RuntimePlatform.Android) {
			return;
		}

		using (var cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (var objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (var objApplicationContext = objActivity.Call<AndroidJavaObject>("getApplicationContext"))
				{
					using (var scanner = new AndroidJavaClass("android.media.MediaScannerConnection"))
					{
						using(AndroidJavaClass jcEnvironment = new AndroidJavaClass("android.os.Environment")) {

							using(jcEnvironment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory")){

								Debug.Log ("scanFile:" + path);
								var mimeTypes = mimeType == null ? null : new string[]
								{
									mimeType
								};
								scanner.CallStatic("scanFile",
								                   objApplicationContext, new string[] { path }, mimeTypes, null);
							}
						}
					}
				}
			}
		}

		Handheld.StopActivityIndicator();
	}
}
