// The start: does Unity's part for the game in src/. It builds the scenes "Title" and "Main" from code, with
// blank placeholder art and sound, runs frames on the stand-in's fixed clock, turns typed lines into the
// input and UI events that Unity would send, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the Title and Main scenes through SceneManager's builders, drives PlayerLoop one frame at
/// a time, and turns typed lines into input and handler calls on Gmanager and Player. It also
/// writes music changes, bursts and the current line or choices to screen.
/// </summary>
public class Game
{
    /// <summary>
    /// PlayerLoop.deltaTime is 0.01 s, so 6000 frames is 60 seconds of game time.
    /// </summary>
    const int MinuteOfFrames = 6000;
    readonly TextWriter screen;
    readonly GameObject particle;
    /// <summary>
    /// Copies of the particle template that are still on screen; while any remain, Waiting is
    /// false.
    /// </summary>
    readonly List<GameObject> bursts = new List<GameObject>();
    /// <summary>
    /// The clip last reported, so a change of music is printed only once.
    /// </summary>
    AudioClip music;
    /// <summary>
    /// The Player.point last printed; BuildMain resets it to -1 so the first wait on Main always
    /// prints.
    /// </summary>
    int shownPoint;

    public string scene;
    public Gmanager manager;
    public GameObject nameField;
    public Slider seSlider, bgmSlider;
    public Player player;

    public Game(TextWriter screen)
    {
        this.screen = screen;
        // A fresh player, as entering play mode reloads the scripts.
        PlayerLoop.Reset();
        // Reset removes objects but leaves statics, so instances from an earlier Game are cleared
        // here.
        Gmanager.instance = null;
        AudioPlaySE.instance = null;
        // The burst is a prefab: an asset outside the scenes, which Instantiate copies.
        particle = new GameObject("particle");
        particle.AddComponent<ParticleSystem>();
        particle.SetActive(false);
        // Marked kept, so SceneManager.Apply skips it and the template survives the change from
        // Title to Main.
        Object.DontDestroyOnLoad(particle);
        SceneManager.builders["Title"] = BuildTitle;
        SceneManager.builders["Main"] = BuildMain;
        // Only sets the pending scene; Title is built at the end of the first Frame, which
        // Program's first Run provides.
        SceneManager.LoadScene("Title");
    }

    void BuildTitle()
    {
        // Set by the builder, so Waiting and Send switch scenes only once Apply has built the new
        // one.
        scene = "Title";
        screen.WriteLine("== Title ==");
        Make("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var audio = Make("AudioPlaySE");
        audio.AddComponent<AudioSource>();
        var sounds = audio.AddComponent<AudioPlaySE>();
        // Gives each public AudioClip field an empty clip named after the field, so Frame can
        // print that name.
        foreach (var field in typeof(AudioPlaySE).GetFields())
        {
            if (field.FieldType == typeof(AudioClip)) field.SetValue(sounds, new AudioClip { name = field.Name });
        }
        manager = Make("Gmanager").AddComponent<Gmanager>();
        manager.eventsystem = Make("EventSystem").AddComponent<EventSystem>();
        manager.StartButton = Make("StartButton");
        // Send's "start" calls OnClickStart only while this is true.
        manager.StartButton.AddComponent<Button>().interactable = false;
        manager.TextPanel = Make("TextPanel");
        MakeImage("BlackPanel", new Color(0, 0, 0), manager.TextPanel);
        manager.NamePanel = Make("NamePanel");
        MakeImage("BlackPanel", new Color(0, 0, 0), manager.NamePanel);
        // On Title, Waiting needs this panel's alpha at 0; it starts at 1, so Title does not wait
        // until something fades it.
        manager.BlackPanel = MakeImage("BlackPanel", new Color(0, 0, 0)).gameObject;
        manager.AntenPanel = MakeImage("AntenPanel", new Color(0, 0, 0, 0)).gameObject;
        manager.particle = particle;
        // Send finds this field's child by the name "Text", so that name must match.
        nameField = Make("InputName", manager.NamePanel);
        Make("Text", nameField).AddComponent<Text>();
        seSlider = Make("SESlider").AddComponent<Slider>();
        seSlider.value = 0.5f;
        bgmSlider = Make("BGMSlider").AddComponent<Slider>();
        bgmSlider.value = 0.5f;
    }

    void BuildMain()
    {
        scene = "Main";
        shownPoint = -1;
        screen.WriteLine("== Main ==");
        player = Make("Player").AddComponent<Player>();
        player.Camera = Make("Main Camera");
        player.Camera.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        player.background_1 = Make("background_1");
        player.background_2 = Make("background_2", active: false);
        player.stand_1 = Make("stand_1");
        player.stand_2 = Make("stand_2", active: false);
        player.OpenEyePanel = Make("OpenEyePanel");
        player.OpenEyePanel.AddComponent<RawImage>().material = new Material();
        player.GaussianPanel = Make("GaussianPanel");
        player.GaussianPanel.AddComponent<RawImage>().material = new Material();
        player.NoisePanel = Make("NoisePanel", active: false);
        player.NoisePanel.AddComponent<ParticleSystem>();
        player.HeartBeatPanel = Make("HeartBeatPanel", active: false);
        player.HeartBeatPanel.AddComponent<MeshRenderer>().material = new Material();
        player.BlackPanel = MakeImage("BlackPanel", new Color(0, 0, 0)).gameObject;
        player.BlackPanel.SetActive(false);
        player.panel_1 = MakeImage("panel_1", new Color(1, 1, 1)).gameObject;
        player.panel_1.SetActive(false);
        player.text_name = Make("text_name", player.panel_1).AddComponent<Text>();
        player.text_1 = Make("text_1", player.panel_1).AddComponent<Text>();
        player.text_2 = Make("text_2", player.panel_1).AddComponent<Text>();
        player.eventsystem = Make("EventSystem").AddComponent<EventSystem>();
        player.select_panel = Make("select_panel", active: false);
        // The three images become children 0 to 2 in creation order; Send maps "1" to "3" onto
        // them.
        for (int i = 1; i <= 3; i++)
        {
            MakeImage("select_" + i, new Color(1, 1, 1), player.select_panel);
        }
    }

    /// <summary>
    /// Every new GameObject registers itself in PlayerLoop.objects; SetParent keeps the world
    /// position.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static Image MakeImage(string name, Color color, GameObject parent = null)
    {
        var image = Make(name, parent).AddComponent<Image>();
        image.color = color;
        return image;
    }

    /// <summary>
    /// The game waits for the player once no burst is on screen and: on Title, the last cover has faded out
    /// and no fade to Main is under way; on Main, Player waits for Next, or the choice buttons are in.
    /// </summary>
    public bool Waiting
    {
        get
        {
            if (bursts.Count > 0) return false;
            if (scene == "Title")
            {
                // Exact comparison: a fade that stops just short of 0 keeps Title from waiting.
                return manager.BlackPanel.GetComponent<Image>().color.a == 0 && manager.AntenPanel.GetComponent<Image>().color.a == 0;
            }
            // && binds tighter than ||: Player waits at Next without gonext, or the choice panel
            // is shown and selectable.
            return player.actions != null && (player.waiting && !player.gonext || player.select_panel.activeSelf && player.selectable);
        }
    }

    public void Frame()
    {
        PlayerLoop.Frame();
        var bgm = AudioPlaySE.instance?.bgm;
        // A clip counts only while bgm is playing; a stopped source reads as null.
        var playing = bgm != null && bgm.isPlaying ? bgm.clip : null;
        if (playing != music) screen.WriteLine(playing == null ? "♪ (music stops)" : "♪ " + playing.name);
        music = playing;
        foreach (var go in PlayerLoop.objects)
        {
            // Instantiate names a copy after its source plus "(Clone)", so "particle(Clone)"
            // matches only copies of the template.
            if (go.name == "particle(Clone)" && !bursts.Contains(go))
            {
                bursts.Add(go);
                screen.WriteLine("* burst at " + go.transform.position);
            }
        }
        // Iterates over a copy because entries are removed; destroyed is set by Destroy or by a
        // scene load.
        foreach (var go in bursts.ToArray())
        {
            if (!go.destroyed) continue;
            bursts.Remove(go);
            screen.WriteLine("* burst gone");
        }
    }

    /// <summary>Runs frames until the game waits for the player, a minute of game time at most, then shows
    /// what Main waits on, once a wait.</summary>
    public void Run()
    {
        int frames = 0;
        // Runs at least one frame, even if already waiting; with ++frames it stops after 6000
        // frames at most.
        do Frame(); while (!Waiting && ++frames < MinuteOfFrames);
        // Prints only on Main, while waiting, and once for each point.
        if (scene != "Main" || player.point == shownPoint || !Waiting) return;
        shownPoint = player.point;
        if (player.select_panel.activeSelf)
        {
            // point is used as one-based here: point 3 reads actions[2].
            var selects = player.actions[player.point - 1].selects;
            // Numbered from 1 to match the "1" to "3" that Send accepts.
            for (int i = 0; i < selects.Length; i++) screen.WriteLine($"{i + 1}) {selects[i]}");
        }
        else if (player.text_name.text != "") screen.WriteLine(player.text_name.text + " " + player.text_1.text);
        else if (player.text_2.text != "") screen.WriteLine(player.text_2.text);
    }

    public void Play(string line)
    {
        // Input set here is seen by Run's first frame and cleared at that frame's end.
        var report = Send(line);
        Run();
        // Invoked after Run, so the report shows the state after the frames.
        report?.Invoke();
    }

    /// <summary>Turns a typed line into what Unity would send; returns what to print once frames have run.</summary>
    public Action Send(string line)
    {
        var words = line.Split(' ');
        // "click x y" works in either scene; for example "click 960 540" maps to the camera's own
        // x and y through ScreenToWorldPoint.
        if (words.Length == 3 && words[0] == "click" && TryNumber(words[1], out var x) && TryNumber(words[2], out var y))
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.mouseDown = true;
            return null;
        }
        // On Main every other line ends here: an empty line presses Next while no choice is shown,
        // and other text is ignored.
        if (scene == "Main")
        {
            if (!player.select_panel.activeSelf)
            {
                if (line == "") Input.buttonsDown.Add("Next");
            }
            else if (line == "1" || line == "2" || line == "3")
            {
                // For example '2' - '1' = 1, the second choice image.
                var button = player.select_panel.transform.GetChild(line[0] - '1').gameObject;
                // Hover, select, then click, in that order, so the click handler finds the chosen
                // button selected.
                player.OnPointerEnter();
                player.eventsystem.SetSelectedGameObject(button);
                player.OnClickSelect();
            }
            return null;
        }
        // Title only, for example "se 0.8"; a value that does not parse falls through to the name
        // entry below.
        if (words.Length == 2 && (words[0] == "se" || words[0] == "bgm") && TryNumber(words[1], out var volume))
        {
            var slider = words[0] == "se" ? seSlider : bgmSlider;
            // Selected first, so currentSelectedGameObject is the slider when the handlers run.
            manager.eventsystem.SetSelectedGameObject(slider.gameObject);
            slider.value = volume;
            if (slider == seSlider)
            {
                manager.OnSliderSEValueChanged();
                manager.OnSECheck();
            }
            else manager.OnSliderBGMValueChanged();
            // Captured now; the report reads the volumes after the frames have run.
            var sources = AudioPlaySE.instance;
            return () => screen.WriteLine(string.Format(CultureInfo.InvariantCulture, "volumes: se {0:F2}, loop {1:F2}, music {2:F2}",
                sources.se.volume, sources.rain.volume, sources.bgm.volume));
        }
        if (line == "start")
        {
            if (manager.StartButton.GetComponent<Button>().interactable) manager.OnClickStart();
            return null;
        }
        // Any other Title line is taken as a typed name: "Ann" sets "A", "An", "Ann" with three
        // change calls; an empty line makes none.
        var text = nameField.transform.Find("Text").GetComponent<Text>();
        text.text = "";
        foreach (var character in line)
        {
            text.text += character;
            manager.OnInputNameValueChanged();
        }
        manager.eventsystem.SetSelectedGameObject(nameField);
        manager.OnEndEdit();
        return () => screen.WriteLine($"name \"{text.text}\": colour {text.color}, Start {(manager.StartButton.GetComponent<Button>().interactable ? "enabled" : "disabled")}");
    }

    /// <summary>
    /// Invariant culture with NumberStyles.Float: "0.5" and "-1e-1" parse, "1,5" does not.
    /// </summary>
    static bool TryNumber(string word, out float value) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
}
