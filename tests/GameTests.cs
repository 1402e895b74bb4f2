/*
 * Tests that play the game end to end through its text console. Each test builds a Game that
 * writes to a StringWriter. It feeds the game input lines and advances frames, then checks the
 * printed transcript, UI alphas, colours and positions, and how often each audio clip was played.
 * Game state is read through the static instances Gmanager.instance, AudioPlaySE.instance and
 * PlayerLoop.objects, so tests must run one at a time. Helpers below press Next until a line
 * appears, or play a whole route until the scene leaves Main.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the scripts keep their state in statics, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a fresh game through the start, as the program does.</summary>
public class GameTests
{
    /// <summary>
    /// Collects everything the game prints, so Shown and LastLine let tests assert on the
    /// transcript.
    /// </summary>
    readonly StringWriter screen = new StringWriter();
    readonly Game game;

    /// <summary>
    /// xUnit constructs this class again for every test, so each test gets its own Game and screen.
    /// </summary>
    public GameTests()
    {
        game = new Game(screen);
    }

    string Shown => screen.ToString();

    /// <summary>
    /// Trailing newlines are trimmed first so Split does not yield an empty last element: "a\nb\n"
    /// gives "b".
    /// </summary>
    string LastLine => Shown.TrimEnd('\n').Split('\n').Last();

    /// <summary>
    /// Run is called before any input, so the game is started before each line is played.
    /// </summary>
    void Enter(params string[] lines)
    {
        game.Run();
        foreach (var line in lines) game.Play(line);
    }

    void Frames(float seconds)
    {
        // The frame count is seconds divided by the step, rounded so a quotient such as 1.9999
        // still counts as 2 frames. With a 0.02 step, Frames(0.9f) runs 45 frames.
        for (int i = 0; i < System.Math.Round(seconds / PlayerLoop.deltaTime); i++) game.Frame();
    }

    /// <summary>Presses Next, or takes the first option at the choice.</summary>
    void Next() => game.Play(game.player.select_panel.activeSelf ? "1" : "");

    /// <summary>
    /// The 300-press cap keeps a missing line from looping forever; the Assert then fails the test.
    /// </summary>
    void NextUntil(string text)
    {
        for (int i = 0; i < 300 && !Shown.Contains(text); i++) Next();
        Assert.Contains(text, Shown);
    }

    /// <summary>
    /// Presses Next only while the scene is Main, so it stops as soon as the story ends and the
    /// game leaves that scene.
    /// </summary>
    void PlayThrough(string name)
    {
        Enter(name, "start");
        for (int i = 0; i < 300 && game.scene == "Main"; i++) Next();
    }

    /// <summary>
    /// Counts the one-shot plays on a source whose clip has this name.
    /// </summary>
    static int Played(AudioSource source, string clip) => source.oneShots.Count(played => played.name == clip);

    static float Alpha(GameObject go) => go.GetComponent<Image>().color.a;

    /// <summary>
    /// Alpha of the panel's BlackPanel child: 0 means the panel is fully uncovered and 1 means
    /// fully hidden.
    /// </summary>
    static float Cover(GameObject panel) => Alpha(panel.transform.Find("BlackPanel").gameObject);

    /// <summary>
    /// Only r, g and b are compared; alpha is ignored.
    /// </summary>
    static void AssertColor(Color expected, Color actual)
    {
        Assert.Equal((expected.r, expected.g, expected.b), (actual.r, actual.g, actual.b));
    }

    static void AssertAt(float x, float y, float z, Vector3 actual)
    {
        // Each axis is compared to 3 decimal places.
        Assert.Equal(x, actual.x, 3);
        Assert.Equal(y, actual.y, 3);
        Assert.Equal(z, actual.z, 3);
    }

    /// <summary>
    /// One line per route, indexed like the route numbers in the Theory data, so a route's own line
    /// is expected and every other one must be absent.
    /// </summary>
    static readonly string[] RouteLines =
    {
        "登場人物と同じ名前にすると...？", "「そっくりなお名前」とでも思いましたか？", "いえ、「ミント・ソーダ」さん。", "もっと、おふざけがお上手な方だと認識しておりました。"
    };

    [Fact]
    public void TitleOpensWithMusicStaggeredFadesAndBobbingPanels()
    {
        // After 1.5 s the text panel is uncovered while the name panel is still mid-fade, so the
        // reveals are staggered. The full-screen BlackPanel is still opaque at that point.
        Frames(1.5f);
        var manager = game.manager;
        Assert.Equal("bgm_3", AudioPlaySE.instance.bgm.clip.name);
        Assert.True(AudioPlaySE.instance.bgm.isPlaying);
        Assert.Equal(0, Cover(manager.TextPanel));
        Assert.InRange(Cover(manager.NamePanel), 0.01f, 0.99f);
        Assert.Equal(1, Alpha(manager.BlackPanel));

        // Once Run settles the fades, the panels bob: the text panel sits just under 100 and the
        // name panel between 1 and 99, and 3 s later the text panel is near 0.
        game.Run();
        Assert.Equal(0, Cover(manager.NamePanel));
        Assert.Equal(0, Alpha(manager.BlackPanel));
        Assert.InRange(manager.TextPanel.transform.localPosition.y, 99, 100);
        Assert.InRange(manager.NamePanel.transform.localPosition.y, 1, 99);
        Frames(3);
        Assert.InRange(manager.TextPanel.transform.localPosition.y, 0, 1);
    }

    [Fact]
    public void ClickSpawnsABurstAtTheWorldPointThatGoesASecondLater()
    {
        Enter();
        // The click is given in screen pixels; the burst is logged at its world point one frame
        // later.
        game.Send("click 1068 648");
        game.Frame();
        Assert.Contains("* burst at (1.00, 1.00, -9.00)", Shown);
        // After 0.9 s the burst is still there; only the remaining time under Run removes it.
        Frames(0.9f);
        Assert.DoesNotContain("burst gone", Shown);
        game.Run();
        Assert.Contains("* burst gone", Shown);
    }

    [Fact]
    public void NamePicksTheRouteAndEnablesStart()
    {
        Enter("あーるなな");
        Assert.Equal(5, Played(AudioPlaySE.instance.se, "se_enterpointer"));
        var text = game.nameField.transform.Find("Text").GetComponent<Text>();
        var start = game.manager.StartButton.GetComponent<Button>();
        Assert.Equal(1, Gmanager.instance.flagnum);
        AssertColor(new Color(0, 1, 0), text.color);
        Assert.True(start.interactable);

        // "r7" keeps route 1, "MKTR" gives 2, "BOLT" gives 3, and an unmatched name resets to 0
        // with white text.
        game.Play("r7");
        Assert.Equal(1, Gmanager.instance.flagnum);
        game.Play("MKTR");
        Assert.Equal(2, Gmanager.instance.flagnum);
        AssertColor(new Color(1, 1, 0.5f), text.color);
        game.Play("BOLT");
        Assert.Equal(3, Gmanager.instance.flagnum);
        AssertColor(new Color(1, 0.8f, 0), text.color);
        game.Play("Taro");
        Assert.Equal(0, Gmanager.instance.flagnum);
        AssertColor(new Color(1, 1, 1), text.color);
        Assert.Equal("Taro", Gmanager.instance.playername);

        // An empty name keeps the previous route and colour but disables Start.
        game.Play("BOLT");
        game.Play("");
        Assert.Equal(3, Gmanager.instance.flagnum);
        Assert.False(start.interactable);
        Assert.Contains("name \"\": colour RGBA(1.000, 0.800, 0.000, 1.000), Start disabled", Shown);
    }

    [Fact]
    public void SlidersSetTheVolumesTheSourcesGetScaled()
    {
        Enter("se 0.2", "bgm 0.4");
        var sources = AudioPlaySE.instance;
        // Both sliders are scaled by 0.7: 0.2 gives 0.14 for the se and rain sources, and 0.4
        // gives 0.28 for music.
        Assert.Equal(0.14f, sources.se.volume, 5);
        Assert.Equal(0.14f, sources.rain.volume, 5);
        Assert.Equal(0.28f, sources.bgm.volume, 5);
        Assert.Equal(1, Played(sources.se, "se_enterpointer"));
        Assert.Contains("volumes: se 0.14, loop 0.14, music 0.28", Shown);
    }

    [Fact]
    public void StartFadesToBlackThenLoadsMain()
    {
        // Start with no name entered does nothing: no click sound and the scene stays Title.
        Enter("start");
        Assert.Equal(0, Played(AudioPlaySE.instance.se, "se_click"));
        Assert.Equal("Title", game.scene);

        game.Play("Taro");
        game.Send("start");
        Assert.Equal(1, Played(AudioPlaySE.instance.se, "se_click"));
        // At 0.9 s the AntenPanel is partly opaque and the scene is unchanged; Main loads only
        // after the fade completes.
        Frames(0.9f);
        Assert.Equal("Title", game.scene);
        Assert.InRange(Alpha(game.manager.AntenPanel), 0.5f, 0.999f);
        game.Run();
        Assert.Equal("Main", game.scene);
        Assert.Contains("== Main ==", Shown);
    }

    [Fact]
    public void StoryRunsFromItsFirstEntryWithSpeakerLabels()
    {
        Enter("あーるなな", "start");
        var player = game.player;
        Assert.Equal("bgm_4", AudioPlaySE.instance.bgm.clip.name);
        Assert.True(AudioPlaySE.instance.bgm.isPlaying);
        // The first line has no speaker, and the second line sets the eye and blur materials to 2
        // and 1.
        game.Play("");
        Assert.Equal(".........", LastLine);
        Assert.Equal("", player.text_name.text);
        game.Play("");
        Assert.Equal("目の前が真っ暗だ", player.text_2.text);
        Assert.Equal(2, player.OpenEyePanel.GetComponent<RawImage>().material.GetFloat("BlackScale"));
        Assert.Equal(1, player.GaussianPanel.GetComponent<RawImage>().material.GetFloat("GaussianScale"));

        NextUntil("う...うぅ......");
        // The player's own name is labelled in blue, while the unnamed "???" and later " くるみ"
        // (note the leading space) use green.
        Assert.Equal("あーるなな  :", player.text_name.text);
        AssertColor(new Color(0.3f, 0.8f, 1f), player.text_name.color);
        Assert.Equal("", player.text_2.text);
        NextUntil("あらあら、");
        Assert.Equal("???  :", player.text_name.text);
        AssertColor(new Color(0.5f, 1f, 0.5f), player.text_name.color);
        NextUntil("くるみといいます。");
        Assert.Equal(" くるみ  :", player.text_name.text);
        AssertColor(new Color(0.5f, 1f, 0.5f), player.text_name.color);
    }

    [Fact]
    public void LinesTypeOutAndNextWaitsForTheEnd()
    {
        Enter("Taro", "start");
        NextUntil("目の前が真っ暗だ");
        var player = game.player;
        int typing = Played(AudioPlaySE.instance.se, "se_typing");
        // The first character appears on the first frame. A further 0.04 s adds nothing, and one
        // more frame adds the second character.
        game.Send("");
        game.Frame();
        Assert.Equal("何", player.text_2.text);
        Frames(0.04f);
        Assert.Equal("何", player.text_2.text);
        game.Frame();
        Assert.Equal("何も", player.text_2.text);

        int point = player.point;
        // Pressing Next while a line is typing neither advances point nor completes the line; Run
        // lets it finish typing.
        game.Send("");
        Frames(0.05f);
        Assert.Equal(point, player.point);
        Assert.Equal("何も聞", player.text_2.text);
        game.Run();
        Assert.Equal("何も聞こえない", LastLine);
        Assert.Equal(point, player.point);
        Assert.Equal(typing + 3, Played(AudioPlaySE.instance.se, "se_typing"));
    }

    [Fact]
    public void ChoiceTakesTheFirstClickOnceInAndPlaysItsReplies()
    {
        Enter("Taro", "start");
        NextUntil("さて、何をしましょうか？");
        game.Send("");
        game.Frame();
        Assert.True(game.player.select_panel.activeSelf);
        // Run after "1" leaves the option list printed, ending with option 3.
        game.Send("1");
        game.Run();
        Assert.Equal("3) Jump King", LastLine);

        int shown = Shown.Length;
        // With "3" and "1" sent together only the first is taken, so the Jump King replies follow
        // and the panel closes.
        game.Send("3");
        game.Send("1");
        game.Run();
        for (int i = 0; i < 4; i++) game.Play("");
        Assert.Equal(new[]
        {
            " くるみ  : ジャンプキングですか、いいですね。",
            " くるみ  : ジャンプボタンの押す長さで飛ぶ距離が変化します。",
            " くるみ  : 横移動とジャンプだけで、とても直感的に操作できます。",
            " くるみ  : 私は１面だけクリアしましたよ。",
            " くるみ  : それでは、クリアまでがんばってくださいね。",
        }, Shown.Substring(shown).TrimEnd('\n').Split('\n'));
        Assert.False(game.player.select_panel.activeSelf);
    }

    [Theory]
    [InlineData("Taro", 0, "ルートA：『登山ハラスメント』")]
    [InlineData("あーるなな", 1, "ルートB：『ドッペルゲンガー』")]
    [InlineData("とろ", 2, "ルートC：『生みの親』")]
    [InlineData("BOLT", 3, "ルートD：『創造神』")]
    public void EachRoutePlaysOnlyItsOwnLinesAndEnding(string name, int route, string ending)
    {
        // Exactly one ending title, marked by "：『", is printed per playthrough.
        PlayThrough(name);
        Assert.Single(Shown.Split('\n'), line => line.Contains("：『"));
        Assert.Contains(ending, Shown);
        for (int other = 0; other < RouteLines.Length; other++) Assert.Equal(other == route, Shown.Contains(RouteLines[other]));
    }

    [Fact]
    public void StageEffectsLeaveTheSceneAsTheirCodeSays()
    {
        Enter("Taro", "start");
        var player = game.player;
        var eye = player.OpenEyePanel.GetComponent<RawImage>().material;
        var blur = player.GaussianPanel.GetComponent<RawImage>().material;
        NextUntil("おはようございます、");
        // By "おはようございます、" the eye and blur effects are cleared, the camera is back at z -10 and
        // bgm_1 is playing.
        Assert.Equal((0f, 0f), (eye.GetFloat("BlackScale"), blur.GetFloat("GaussianScale")));
        AssertAt(0, 0, -10, player.Camera.transform.position);
        Assert.Equal(1, Alpha(player.panel_1));
        AssertAt(0, 0, 0, player.panel_1.transform.position);
        Assert.Equal("bgm_1", AudioPlaySE.instance.bgm.clip.name);

        NextUntil("それからしばらくの間、ゲームをして遊んだ");
        Assert.True(player.BlackPanel.activeSelf);
        Assert.Equal(1, Alpha(player.BlackPanel));
        NextUntil("あー！もう無理だー！！");
        Assert.False(player.BlackPanel.activeSelf);

        // The stand sprite swaps from stand_1 to stand_2 and the noise particles turn to a green
        // of 0.6.
        NextUntil("人が苦しんでるのが好きなんです。");
        Assert.True(player.NoisePanel.activeSelf);
        Assert.Equal(0.6f, player.NoisePanel.GetComponent<ParticleSystem>().startColor.g, 3);
        Assert.True(player.stand_2.activeSelf);
        Assert.False(player.stand_1.activeSelf);

        NextUntil("自身の防衛本能が足を動かした");
        Assert.False(player.BlackPanel.activeSelf);
        Assert.Equal(0, player.BlackPanel.transform.localPosition.x);
        Assert.False(player.stand_2.activeSelf);
        Assert.Equal(1, Played(AudioPlaySE.instance.se, "se_dash"));
        NextUntil("必死にドアノブを回すが鍵がかかっていて開かない");
        Assert.Equal(1, Played(AudioPlaySE.instance.se, "se_doorban"));
        NextUntil("あら、言うことを聞いてくれないようですね。");
        // The walking loop plays on the rain source until "ゴンッ...", which stops it, tilts the
        // camera to -70 and restores the eye and blur values.
        Assert.Equal(("se_walk", true), (AudioPlaySE.instance.rain.clip.name, AudioPlaySE.instance.rain.isPlaying));

        NextUntil("ゴンッ...");
        Assert.False(AudioPlaySE.instance.rain.isPlaying);
        Assert.Equal(-70, player.Camera.transform.rotation.eulerAngles.z, 3);
        Assert.Equal((2f, 1f), (eye.GetFloat("BlackScale"), blur.GetFloat("GaussianScale")));
    }

    [Fact]
    public void HeartBeatStopStopsTheHeartbeat()
    {
        Enter("Taro", "start");
        NextUntil("不穏な空気が漂いはじめる");
        var se = AudioPlaySE.instance.se;
        // While the heartbeat runs, 3 s yields two or three beats.
        int beats = Played(se, "se_heart_beat");
        Frames(3);
        Assert.InRange(Played(se, "se_heart_beat") - beats, 2, 3);

        NextUntil("人が苦しんでるのが好きなんです。");
        // After the heartbeat is stopped, no beats play and the panel's BlackScale stays frozen.
        beats = Played(se, "se_heart_beat");
        var panel = game.player.HeartBeatPanel.GetComponent<MeshRenderer>().material;
        float scale = panel.GetFloat("BlackScale");
        Frames(3);
        Assert.Equal(beats, Played(se, "se_heart_beat"));
        Assert.Equal(scale, panel.GetFloat("BlackScale"));
    }

    [Fact]
    public void GameEndBringsBackTitleWithAFreshManagerAndOneAudioPlayer()
    {
        Enter();
        var sounds = AudioPlaySE.instance;
        var first = Gmanager.instance;
        PlayThrough("Taro");
        // The game ends back on Title with a new manager whose name is the default "プレイヤー". The
        // audio player is the same object and PlayerLoop holds one of each.
        Assert.Equal("Title", game.scene);
        Assert.NotSame(first, Gmanager.instance);
        Assert.Same(game.manager, Gmanager.instance);
        Assert.Equal("プレイヤー", Gmanager.instance.playername);
        Assert.Same(sounds, AudioPlaySE.instance);
        Assert.Single(PlayerLoop.objects, go => go.GetComponent<AudioPlaySE>() != null);
        Assert.Single(PlayerLoop.objects, go => go.GetComponent<Gmanager>() != null);

        // A second game under a new name starts the story again from its first line on route 3.
        Enter("BOLT", "start");
        game.Play("");
        Assert.Equal(".........", LastLine);
        Assert.Equal(3, Gmanager.instance.flagnum);
    }
}
