/*
 * Each frame updates a text with two timings taken from unscaled time: the average over all frames
 * since the last reset, and a smoothed recent frame time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public Text fpsText;
    private float totalDeltaTime;
    private float frameDeltaTime;

    private float avgMSec;
    private float avgFps;

    private float frameMSec;
    private float frameFps;

    private int frameCount;

    private string text;

    private StringBuilder stringBuilder;
    private void Update()
    {
        frameCount++;
        totalDeltaTime += Time.unscaledDeltaTime;
        // Moving average that goes 10% of the way toward each new delta; for example, 0.020 with a
        // 0.030 frame becomes 0.021.
        frameDeltaTime += (Time.unscaledDeltaTime - frameDeltaTime) * 0.1f;

        avgMSec = totalDeltaTime / frameCount * 1000f;
        avgFps = 1f / (totalDeltaTime / frameCount);

        frameMSec = frameDeltaTime * 1000f;
        frameFps = 1f / frameDeltaTime;

        stringBuilder = new StringBuilder().AppendFormat(
            "Avg: {0:0.0} ms ({1:0.} fps)\nFrame: {2:0.0} ms ({3:0.} fps)", avgMSec, avgFps, frameMSec, frameFps);

        fpsText.text = stringBuilder.ToString();
    }

    public void ResetCounter()
    {
        frameCount = 0;
        totalDeltaTime = 0f;
        frameDeltaTime = 0f;
    }
}
