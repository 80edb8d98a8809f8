using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliceLights : MonoBehaviour
{
    [Header("Přiřazení světel")]
    [Tooltip("Sem hoď jednotlivé červené objekty/majáky.")]
    public List<GameObject> redLights;

    [Tooltip("Sem hoď jednotlivé modré objekty/majáky.")]
    public List<GameObject> blueLights;

    [Header("Základní nastavení blikání")]
    public float blinkRate = 0.08f;
    public int blinksPerBurst = 3;
    public float burstDelay = 0.05f;

    [Header("Randomizace (Klíč k realismu)")]
    [Tooltip("Maximální náhodné zpoždění na startu (v sekundách). Rozhází světla, aby neblikala spolu.")]
    public float maxStartDelay = 0.8f;
    [Tooltip("Díky tomuto se bude rychlost každého majáku nepatrně lišit, takže se časem krásně rozejdou.")]
    public float speedRandomness = 0.015f;

    void Start()
    {
        // Nejdříve všechna světla natvrdo zhasneme pro jistotu
        SetAllLightsState(redLights, false);
        SetAllLightsState(blueLights, false);

        // Rozjedeme jednotlivá světla červených náhodně
        foreach (GameObject l in redLights)
        {
            if (l != null)
            {
                // Each light runs its own loop with its own start delay and rate, so the lights
                // drift out of step.
                StartCoroutine(IndividualBlinkRoutine(l, speedRandomness));
            }
        }

        // Rozjedeme jednotlivá světla modrých náhodně
        foreach (GameObject l in blueLights)
        {
            if (l != null)
            {
                // Modrá má mírně jinou vychytávku, aby se míchala s červenou
                StartCoroutine(IndividualBlinkRoutine(l, -speedRandomness));
            }
        }
    }

    // Tahle korutina běží individuálně pro každé světlo!
    IEnumerator IndividualBlinkRoutine(GameObject lightObject, float randomnessOffset)
    {
        // 1. Každý majáček startuje v jinou milisekundu, aby se nepřekrývaly
        float randomStartDelay = Random.Range(0f, maxStartDelay);
        yield return new WaitForSeconds(randomStartDelay);

        // 2. Každý výjezd bliká mírně jinou rychlostí než ostatní
        float myBlinkRate = Mathf.Max(0.02f, blinkRate + Random.Range(-randomnessOffset, randomnessOffset));

        while (true)
        {
            // Vlastní salva blesků s jeho specifickou rychlostí
            for (int i = 0; i < blinksPerBurst; i++)
            {
                lightObject.SetActive(true);
                yield return new WaitForSeconds(myBlinkRate);

                lightObject.SetActive(false);
                yield return new WaitForSeconds(myBlinkRate);
            }

            // Krátké vydechnutí + mikro-chvilka na reset (v mezích fixního burstDelay i trochu navíc)
            yield return new WaitForSeconds(burstDelay + Random.Range(0f, 0.03f));
        }
    }

    private void SetAllLightsState(List<GameObject> lights, bool state)
    {
        foreach (GameObject g in lights)
        {
            if (g != null)
            {
                g.SetActive(state);
            }
        }
    }
}
