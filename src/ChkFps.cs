/*
 * Counts frames and, about once a second, shows the count in the attached GUIText before
 * restarting it.
 */
using UnityEngine;

public class ChkFPS : MonoBehaviour
{
    int frameCount = 0;
    float mTime = 0;

    void Update()
    {
        this.frameCount++;
        if (Time.time > mTime+1.0f)
        {
            this.gameObject.guiText.text = "FPS : " + this.frameCount;
            this.mTime = Time.time;
            this.frameCount = 0;
        }
    }
}
