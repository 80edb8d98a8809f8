using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class TvGramophoneTests : GameTest
{
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    /// <summary>The player's camera with PlayerInteract, at the origin looking along +z.</summary>
    static PlayerInteract Player(Transform parent = null)
    {
        var cam = Add<Camera>("Main Camera", parent);
        cam.tag = "MainCamera";
        return cam.gameObject.AddComponent<PlayerInteract>();
    }

    static T Interactable<T>(string name, string tag, Vector3 at) where T : Component
    {
        var col = Add<BoxCollider>(name);
        col.tag = tag;
        col.transform.position = at;
        col.gameObject.AddComponent<Outline>();
        return col.gameObject.AddComponent<T>();
    }

    [Fact]
    public void ClickingTvTogglesVideoLightMaterialAndSound()
    {
        TVInteract tv = null; Light light = null; MeshRenderer screen = null; var off = new Material { name = "Off" };
        var muffled = Clip("Muffled", 20);
        Engine.Build(() =>
        {
            Player();
            tv = Interactable<TVInteract>("TV", "TV", new Vector3(0, 0, 2));
            tv.videoPlayer = tv.gameObject.AddComponent<VideoPlayer>();
            tv.videoPlayer.clip = new VideoClip(30);
            tv.tvAudioSource = tv.gameObject.AddComponent<AudioSource>();
            tv.tvAudioSource.clip = Clip("News", 10);
            screen = Add<MeshRenderer>("Screen", tv.transform);
            screen.sharedMaterial = new Material { name = "Video" };
            tv.screenRenderer = screen;
            light = Add<Light>("TVLight", tv.transform);
            tv.tvLight = light;
            tv.offMaterial = off;
            tv.muffledAudioClip = muffled;
        });
        Engine.Step();
        Material video = screen.material;
        Assert.True(tv.videoPlayer.isPlaying && tv.tvAudioSource.isPlaying);   // on from the start
        Assert.True(tv.GetComponent<Outline>().enabled);                        // aimed at: highlighted

        Engine.Click();
        Assert.False(tv.videoPlayer.isPlaying || tv.tvAudioSource.isPlaying || light.enabled);
        Assert.Same(off, screen.material);

        Engine.Click();
        Assert.True(tv.videoPlayer.isPlaying && tv.tvAudioSource.isPlaying && light.enabled);
        Assert.Same(video, screen.material);
        Assert.InRange(tv.tvAudioSource.time, 8f, 8.1f);                        // 2 s before the end

        tv.SwitchToGameplayMode();
        Engine.Step();
        Assert.Same(muffled, tv.tvAudioSource.clip);
        Assert.True(tv.tvAudioSource.isPlaying);
    }

    [Fact]
    public void GramophoneRestoresTheVolumesTheIntroFadedIn()
    {
        IntroManager intro = null; Button standUp = null; PlayerInteract player = null;
        GramophoneInteract gramophone = null; AudioSource music = null, rain = null, tvSound = null;
        Engine.Build(() =>
        {
            Transform canvas = Canvas();
            var head = new GameObject("Head").transform;
            head.position = new Vector3(0, 1.7f, 0);
            player = Player();
            intro = Add<IntroManager>("IntroManager");
            intro.mainCamera = player.GetComponent<Camera>();
            intro.playerInteractScript = player;
            intro.playerHeadPosition = head;
            intro.cameraStartPoint = new GameObject("CamStart").transform;
            intro.cameraEndPoint = new GameObject("CamEnd").transform;
            standUp = UIButton("StandUp", canvas, 960, 300);
            intro.standUpButton = standUp;
            music = Add<AudioSource>("Music");
            music.volume = 0.6f;
            intro.backgroundMusic = music;
            rain = Add<AudioSource>("Rain");
            rain.clip = Clip("Rain", 60);
            rain.loop = true;
            intro.rainAudioSource = rain;
            var tv = Add<TVInteract>("TV");
            tv.transform.position = new Vector3(0, 0, -5);
            tv.tvAudioSource = tvSound = tv.gameObject.AddComponent<AudioSource>();
            tvSound.clip = Clip("News", 60);
            tv.screenRenderer = tv.gameObject.AddComponent<MeshRenderer>();
            intro.tvScript = tv;

            gramophone = Interactable<GramophoneInteract>("Gramophone", "Gramofon", new Vector3(0, 1.7f, 2));
            gramophone.GetComponent<AudioSource>().clip = Clip("Record", 120);
            gramophone.backgroundMusic = music;
            gramophone.ambientAudios = new[] { tvSound, rain };
        });
        Engine.Step();
        Assert.True(Engine.RunUntil(() => standUp.gameObject.activeInHierarchy, 20f));
        Engine.ClickUI(standUp.gameObject);
        Assert.True(Engine.RunUntil(() => player.enabled, 10f));
        Engine.Run(5f);
        Assert.Equal(0.5f, tvSound.volume, 3);
        Assert.Equal(0.8f, rain.volume, 3);

        Engine.AimAt(gramophone.gameObject);
        Engine.Click();
        Assert.True(gramophone.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(new[] { 0f, 0.05f, 0.05f }, new[] { music.volume, tvSound.volume, rain.volume });

        Engine.Click();
        Assert.False(gramophone.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(new[] { 0.6f, 0.5f, 0.8f }, new[] { music.volume, tvSound.volume, rain.volume });
    }
}
