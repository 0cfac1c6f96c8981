/*
 * Made by Initiate.Fade. Once started it keeps itself across the load, covers the screen with
 * fadeColor growing opaque, loads fadeScene when fully covered, clears again the same way and
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Fader : MonoBehaviour
{
    public bool start = false;
    public float fadeDamp = 0.0f;
    public string fadeScene;
    public float alpha = 0.0f;
    public Color fadeColor;
    public bool isFadeIn = false;

    void Update()
    {
        if(!start)
        {
            return;
        }
        if(!isFadeIn)
        {
            alpha = Mathf.Clamp01(alpha + fadeDamp * Time.deltaTime);
            if(alpha == 1f)
            {
                isFadeIn = true;
                DontDestroyOnLoad(gameObject);
                SceneManager.LoadScene(fadeScene);
            }
        }
        else
        {
            alpha = Mathf.Clamp01(alpha - fadeDamp * Time.deltaTime);
            if(alpha == 0f)
            {
                Destroy(gameObject);
            }
        }
    }

    void OnGUI()
    {
        if(start)
        {
            GUI.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        }
    }
}
