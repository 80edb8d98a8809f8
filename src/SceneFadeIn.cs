/*
 * Hides the start of a scene behind a black panel and fades it to transparent over fadeDuration
 * seconds, then deactivates the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneFadeIn : MonoBehaviour
{
    [Tooltip("Panel v UI, který musí být úplně černý a krýt celou obrazovku")]
    public Image blackPanel;
    public float fadeDuration = 2f;

    void Start()
    {
        if (blackPanel != null)
        {
            blackPanel.gameObject.SetActive(true);
            blackPanel.color = Color.black;
            StartCoroutine(FadeInRoutine());
        }
    }

    IEnumerator FadeInRoutine()
    {
        float timer = 0f;
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            // The fade uses scaled time, so it stalls while timeScale is 0. With fadeDuration 2,
            // the alpha is 0.5 after 1 s.
            float newAlpha = 1f - (timer / fadeDuration);
            blackPanel.color = new Color(0f, 0f, 0f, newAlpha);
            yield return null;
        }
        blackPanel.gameObject.SetActive(false);
    }
}
