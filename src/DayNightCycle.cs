/*
 * Runs a day-night cycle from the device's current hour, sampling curves every frame to set light
 * intensity, skybox exposure and fog colour. Time advances by deltaTime/3600 hours, so the game
 * clock follows real time and wraps past 24; resuming from pause re-reads the device hour through
 * Start.
 */
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{
    // Start is called before the first frame update
    public Material skybox;
    public Light directionLight;

    public float currentTime;
    void Start()
    {
        currentTime = System.DateTime.Now.Hour;
    }
    public AnimationCurve lightCruve;
    public AnimationCurve skyboxCurve;
    public AnimationCurve fogCurve;

    public Color nightFogColor;
    public Color dayFogColor;
    public Color mrngFogColor;
    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime / 3600;
        if (currentTime > 24)
        {
            currentTime = 0;
        }

        directionLight.intensity = lightCruve.Evaluate(currentTime);

        skybox.SetFloat("_Exposure", skyboxCurve.Evaluate(currentTime));
        mrngFogColor = Color.Lerp(nightFogColor, dayFogColor, skyboxCurve.Evaluate(currentTime / 24));

        RenderSettings.fogColor = Color.Lerp(nightFogColor, dayFogColor, skyboxCurve.Evaluate(currentTime));
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Start();
    }
}
