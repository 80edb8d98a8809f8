// The room's south end behind the TV: the gramophone with its record, a flickering lamp, the police car's
// lights outside the window with an officer, a shelf that lights up when pointed at, and the trailer camera
// (kept in the scene, its Camera off, as for recording) that dolly-zooms on the TV and sways.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void GramophoneEffectsArea(Room room)
    {
        GameObject gramophoneObj = Solid("Gramophone", "Gramofon", new Vector3(-2.5f, 1f, -7f), new Vector3(0.5f, 0.4f, 0.5f));
        gramophoneObj.AddComponent<Outline>();
        GramophoneInteract gramophone = gramophoneObj.AddComponent<GramophoneInteract>();
        gramophone.GetComponent<AudioSource>().clip = Clip("Record", 150);
        gramophone.backgroundMusic = room.music;
        gramophone.ambientAudios = new[] { room.tv.tvAudioSource, room.rain };

        GameObject shelf = Solid("RecordShelf", "Untagged", new Vector3(-4f, 1f, -7.5f), new Vector3(1f, 1.2f, 0.4f));
        shelf.AddComponent<HoverHighlight>();

        Light lamp = new GameObject("FloorLamp").AddComponent<Light>();
        lamp.transform.position = new Vector3(2.5f, 1.8f, -7f);
        lamp.gameObject.AddComponent<FlickeringLight>();

        // The window on the south wall; the police car waits outside it.
        Solid("Window", "Untagged", new Vector3(0, 1.5f, -9.9f), new Vector3(3f, 1.5f, 0.1f));
        PoliceLights police = new GameObject("PoliceCar").AddComponent<PoliceLights>();
        police.transform.position = new Vector3(0, 1f, -14f);
        police.redLights = new List<GameObject>();
        police.blueLights = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            Light beacon = new GameObject((i < 2 ? "PoliceRed" : "PoliceBlue") + (i % 2 + 1)).AddComponent<Light>();
            beacon.transform.SetParent(police.transform, false);
            beacon.transform.localPosition = new Vector3(i * 0.4f - 0.6f, 0.8f, 0);
            (i < 2 ? police.redLights : police.blueLights).Add(beacon.gameObject);
        }
        GameObject officer = new GameObject("OfficerFigure");
        officer.transform.position = new Vector3(1.5f, 0, -13f);
        officer.AddComponent<Animator>();
        officer.AddComponent<Zpomalovac>();

        GameObject trailer = new GameObject("TrailerCamera");
        trailer.transform.position = new Vector3(0, 1.2f, -7f);   // it backs away along -z, so it films the TV from the window side
        trailer.AddComponent<Camera>().enabled = false;
        trailer.AddComponent<DollyZoom>().target = room.tv.transform;
        trailer.AddComponent<CinematicCameraShake>();
    }
}
