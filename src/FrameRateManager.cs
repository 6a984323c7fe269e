using UnityEngine;

[AddComponentMenu("Util/FrameRateManager")]
public class FrameRateManager : MonoBehaviour 
{
    //!Wybrana ilość FPS
    public int _FPS = 60;
    //!Pozycja wyświetlanej informacji o ilości FPS
    public Vector2 _ScreenPos = Vector2.zero;

    /// <summary>
    /// Seconds between FPS recalculations.
    /// </summary>
    private double updateInterval = 0.5; //! co jaki czas robic update  
 
    private float lastInterval;
    private float frames;
    private float fps;

    void Awake()
    {
        Application.targetFrameRate = _FPS;
    }
 
    void Update()
    {
        ++frames; //! ilość klatek od czasu update
 
        float timeNow = Time.realtimeSinceStartup;
 
        if (timeNow > lastInterval + updateInterval) 
        {
            // Average over the interval, e.g. 31 frames in 0.52 s gives about 59.6 FPS.
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }
    }
 
   void OnGUI() 
   {
       GUI.Label(new Rect(_ScreenPos.x, _ScreenPos.y, 100, 32), fps.ToString());
   }
}
