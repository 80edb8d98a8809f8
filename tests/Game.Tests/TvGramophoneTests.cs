using UnityEngine;
using UnityEngine.Video;
using Xunit;

/// <summary>The TV and the gramophone in the start's room, played by walking up and clicking.</summary>
public class TvGramophoneTests : GameTest
{
    [Fact]
    public void ClickingTvSwapsItsScreenMaterialAndResumesTheMuffledSoundNearItsEnd()
    {
        ToRoom();
        TVInteract tv = Find("TV").GetComponent<TVInteract>();
        MeshRenderer screen = Find("Screen").GetComponent<MeshRenderer>();
        Material video = screen.material;
        Assert.Equal("TVMuffled", tv.tvAudioSource.clip.name);   // the intro switched it to the gameplay sound
        Program.Walk(Find("TV"));
        Assert.True(Find("TV").GetComponent<Outline>().enabled);

        Engine.Click();
        Assert.Same(tv.offMaterial, screen.material);
        Assert.False(tv.GetComponent<VideoPlayer>().isPlaying || tv.tvAudioSource.isPlaying || tv.tvLight.enabled);
        Engine.Click();
        Assert.Same(video, screen.material);
        Assert.InRange(tv.tvAudioSource.time, 28f, 28.1f);      // 2 s before the end of the 30 s clip
        Engine.Run(10);
        Assert.True(tv.tvAudioSource.isPlaying && tv.GetComponent<VideoPlayer>().isPlaying);   // the sound loops on with the picture
    }

    [Fact]
    public void GramophoneDucksTheRoomAndRestoresTheVolumesTheIntroFadedIn()
    {
        ToRoom();
        AudioSource music = Find("GameMusic").GetComponent<AudioSource>(), rain = Find("Rain").GetComponent<AudioSource>(),
            tv = Find("TV").GetComponent<AudioSource>(), record = Find("Gramophone").GetComponent<AudioSource>();
        float[] before = { music.volume, tv.volume, rain.volume };
        Assert.Equal(new[] { 1f, 0.5f, 0.8f }, before);         // as the intro left them
        Program.Walk(Find("Gramophone"));

        Engine.Click();
        Assert.True(record.isPlaying);
        Assert.Equal(new[] { 0f, 0.05f, 0.05f }, new[] { music.volume, tv.volume, rain.volume });
        Engine.Click();
        Assert.False(record.isPlaying);
        Assert.Equal(before, new[] { music.volume, tv.volume, rain.volume });
    }
}
