/*
 * Shows the first camera device's feed on this object's renderer, sized to fill the height of an
 * orthographic camera. StartWebCam runs StartCam once. StartCam plays a probe texture so
 * InitWebCamTex can read the device's frame size. InitWebCamTex then creates a second texture at a
 * platform-specific size and scale, assigns it to the material and has WebCamTexStart play it.
 * From then on Update keeps the object's scale matched to that texture's reported size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WebCam : MonoBehaviour
{
    public Camera maincamera;
    /// <summary>
    /// Texture that is shown. It is null until InitWebCamTex creates it, and both Update and
    /// WebCamTexStart wait on it.
    /// </summary>
    private WebCamTexture webcamTexture;
    /// <summary>
    /// Probe texture used only to learn the device's frame size; it is stopped once the shown
    /// texture exists.
    /// </summary>
    private WebCamTexture wcam;
    const int FPS=30;
    bool fl;
    /// <summary>
    /// Set on the first StartWebCam so that StartCam, and with it device setup, runs only once.
    /// </summary>
    bool cam_on;
    bool tex_playing;

    RuntimePlatform platform;

    void StartCam(){
        
        platform = Application.platform;
        Debug.Log(platform.ToString());

        if (WebCamTexture.devices.Length > 0) {

            foreach( var dev in WebCamTexture.devices ){
                Debug.Log(dev.name);
            }

            
            // Only the first listed device is used, both here and in InitWebCamTex.
            WebCamDevice cam = WebCamTexture.devices[0];
            wcam = new WebCamTexture(cam.name);

            
            wcam.Play ();
            StartCoroutine(InitWebCamTex());
        }
    }

    IEnumerator InitWebCamTex(){
        // Waits until the probe has delivered a frame before its width and height are read.
        while(!wcam.didUpdateThisFrame){
            yield return new WaitForEndOfFrame();
        }
        
        WebCamDevice cam = WebCamTexture.devices[0];
        wcam.Stop();
        yield return new WaitForEndOfFrame();

        wcam.Play ();

        int width = wcam.width;
        int height = wcam.height;

        Debug.Log("h:w "+height+":"+width);


        Debug.Log( maincamera.orthographicSize*2 + "," + maincamera.aspect);

        // Height of the view in world units; for example, orthographicSize 5 gives 10.
        float _h = maincamera.orthographicSize*2;
        float _w = _h * maincamera.aspect;

        _w = _h * height / width;   
        Debug.Log("h:w "+_h+":"+_w);

        

        // On any platform not listed, no texture is created, so Update keeps returning early, and
        // the probe is stopped.
        if(platform == RuntimePlatform.IPhonePlayer) {
            // Width and height are swapped here because the quad is then turned -90 degrees, so
            // its x extent spans the view's height.
            transform.localScale = new Vector3(_h, _w, 1);
            transform.localRotation *= Quaternion.Euler(0,0,-90);

            Renderer render = GetComponent<Renderer>();

            // A frame narrower than 1080 or lower than 1920 is requested at double size, so
            // 1280x720 becomes 2560x1440.
            if(width<1080 || height < 1920){
                width*=2;
                height*=2;
            }
            
            webcamTexture = new WebCamTexture(cam.name, width, height, FPS);

            Debug.Log("texture h:w "+webcamTexture.height+":"+webcamTexture.width);
            wcam.Stop();
            render.material.mainTexture = webcamTexture;
        
            // cam_on is already set, so this call only starts WebCamTexStart.
            StartWebCam();
        } else if(platform == RuntimePlatform.Android) {
            // Width follows the frame's aspect, so _h 10 with a 1280x720 frame gives _w of about
            // 17.78. The negative y scale mirrors the quad before the -90 degree turn.
            _w = _h * width / height;
            transform.localScale = new Vector3(_w, -_h, 1);
            transform.localRotation *= Quaternion.Euler(0,0,-90);

            Renderer render = GetComponent<Renderer>();

            if(width<1080 || height < 1920){
                width*=2;
                height*=2;
            }
        
            webcamTexture = new WebCamTexture(cam.name, width*10, height*10, FPS);

            Debug.Log("texture h:w "+webcamTexture.height+":"+webcamTexture.width);
            
            wcam.Stop();

            render.material.mainTexture = webcamTexture;

            StartWebCam();
            
        } else if(platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.WindowsPlayer) {
            _w = _h * width / height;
            transform.localScale = new Vector3(_w, _h, 1);

            Renderer render = GetComponent<Renderer>();

            if(width<1080 || height < 1920){
                width*=2;
                height*=2;
            }
            
            webcamTexture = new WebCamTexture(cam.name, width, height, FPS);
            wcam.Stop();
            render.material.mainTexture = webcamTexture;

            Debug.Log("texture h:w "+webcamTexture.height+":"+webcamTexture.width);

            StartWebCam();
        } else {
            wcam.Stop();
        }
        
    }

    void Update(){
        if( webcamTexture == null || !tex_playing){
            return;
        }

        float _h = 0;
        float _w = 0;
        if(platform == RuntimePlatform.IPhonePlayer) {
            _h = maincamera.orthographicSize*2;

            // Uses the texture's reported size, which may differ from the size that was requested.
            _w = _h * webcamTexture.height / webcamTexture.width;

            transform.localScale = new Vector3(_h, _w, 1);
        } else if(platform == RuntimePlatform.Android) {
            _h = maincamera.orthographicSize*2;

            _w = _h * webcamTexture.width / webcamTexture.height;

            transform.localScale = new Vector3(_w, -_h, 1);
        } else if(platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.WindowsPlayer) {
            _h = maincamera.orthographicSize*2;

            _w = _h * webcamTexture.width / webcamTexture.height;

            transform.localScale = new Vector3(_w, _h, 1);
        }
         
        Debug.Log("texture h:w "+webcamTexture.height+":"+webcamTexture.width);

        Debug.Log("camera h:w "+_h+":"+_w); 
    }


    //WebCam準備完了待ち
    private IEnumerator WebCamTexStart()
    {
        while( webcamTexture == null ){
            yield return null;
        }

        // Waits a tenth of a second after the texture is assigned before playing it. tex_playing
        // is set only afterwards, so Update does nothing until then.
        yield return new WaitForSeconds(0.1f);
        webcamTexture.Play();
        yield return null;

        tex_playing = true;
        yield return null;
    }

    public void StartWebCam() {

        if(!cam_on){
            cam_on = true;
            StartCam();
        }
        StartCoroutine(WebCamTexStart());

    }

    /// <summary>
    /// Leaves cam_on and tex_playing set, so a later StartWebCam skips StartCam and only plays the
    /// same texture again.
    /// </summary>
    public void StopWebCam() {
        if( webcamTexture != null ){
            Debug.Log("texture h:w "+webcamTexture.height+":"+webcamTexture.width);
            webcamTexture.Stop();

        }
    }
}
