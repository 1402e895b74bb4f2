/*
 * Runs the title screen: it starts the third music track, fades in and floats the panels, spawns a
 * short-lived particle at each mouse click, reads the player's name and loads the "Main" scene
 * when Start is clicked. Name edits enable the start button only for a non-empty name, and set
 * flagnum and recolour the text when the name is in one of three special lists. Slider handlers
 * write AudioPlaySE's static volumes, which its Update then applies. Like AudioPlaySE it keeps one
 * instance across scenes, and Init releases it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Gmanager : MonoBehaviour
{
    public static Gmanager instance = null;
    public EventSystem eventsystem;

    public GameObject StartButton, TextPanel, NamePanel, BlackPanel, AntenPanel, particle;

    public string playername = "プレイヤー";

    /// <summary>
    /// 0 for an ordinary name, or 1, 2 or 3 when the name is in Q5name, Kspsname or Wattname; set
    /// in OnEndEdit.
    /// </summary>
    public int flagnum;

    /// <summary>
    /// Entries are compared with the upper-cased name, so Latin spellings match in any case, for
    /// example "r7" becomes "R7".
    /// </summary>
    static readonly public List<string> Q5name = new List<string>
    {
        "あーるなな", "R7", "あーるせぶん",
        "あるなな","あなな","あー","あーる","あーるーー－"
    };
    static readonly public List<string> Kspsname = new List<string> {
        "もくとろ", "モクトロ", "とろ", "トロ", "もく", "モク", "もくとろん", "モクトロン", "とろろん", "トロロン", "MKTR"        
    };
    static readonly public List<string> Wattname = new List<string> {
        "ぼると", "ボルト", "ぼるとわら", "ボルトワラ", "BOLT",
        "ぼるとW","ボルトW","ぼるとWW","ボルトWWW", "BOLTW"
    };

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Clearing instance before destroying lets the next Gmanager that wakes become the instance
    /// instead of destroying itself.
    /// </summary>
    public void Init()
    {
        instance = null;
        Destroy(this.gameObject);
    }

    private void Start()
    {
        // Relies on AudioPlaySE.instance already being set by its Awake when this Start runs.
        AudioPlaySE.instance.PlayStart(SEType.Bgm3);

        // The black covers fade out with delays of 0, 1 and 2 seconds, so the panels appear one
        // after another.
        TextPanel.transform.Find("BlackPanel").GetComponent<Image>().DOFade(0, 1f).SetEase(Ease.OutCirc);
        NamePanel.transform.Find("BlackPanel").GetComponent<Image>().DOFade(0, 1f).SetEase(Ease.OutCirc).SetDelay(1);
        BlackPanel.GetComponent<Image>().DOFade(0, 1f).SetEase(Ease.OutCirc).SetDelay(2);

        // Infinite yoyo loops make each panel move to local y 100 and back, three seconds each
        // way.
        TextPanel.transform.DOLocalMoveY(100, 3f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        NamePanel.transform.DOLocalMoveY(100, 3f).SetEase(Ease.InOutQuad).SetDelay(1).SetLoops(-1, LoopType.Yoyo);
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // マウス位置座標を取得する
            Vector3 mousePosition = Input.mousePosition;
            // スクリーン座標をワールド座標に変換する
            mousePosition.z = 1f;

            Vector3 objPosition = Camera.main.ScreenToWorldPoint(mousePosition);
            GameObject g = null;
            // Both callbacks capture the local g, so the particle spawned by the first is
            // destroyed by the second one second later.
            DG.Tweening.DOTween.Sequence()
                .AppendCallback(() => g = Instantiate(particle, objPosition, Quaternion.identity))
                .AppendInterval(1)
                .AppendCallback(() => Destroy(g));
        }
    }

    public void OnEndEdit()
    {
        // Reads the Text child of the selected object, so this must run while the name field is
        // still selected.
        Text t = eventsystem.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>();
        playername = t.text;
        // An empty name disables the start button and leaves flagnum and the text colour as they
        // were.
        if(playername != "")
        {
            StartButton.GetComponent<Button>().interactable = true;

            flagnum = 0;
            t.color = new(1, 1, 1);
            // The checks run in order and a later match overwrites an earlier one; for example
            // "boltw" upper-cases to "BOLTW", which sets flagnum to 3 with an orange tint.
            if (Q5name.Contains(playername.ToUpper()))
            {
                flagnum = 1;
                t.color = new(0, 1, 0);
            }
            if (Kspsname.Contains(playername.ToUpper()))
            {
                flagnum = 2;
                t.color = new(1, 1, 0.5f);
            }
            if (Wattname.Contains(playername.ToUpper()))
            {
                flagnum = 3;
                t.color = new(1, 0.8f, 0);
            }
        }
        else
        {
            StartButton.GetComponent<Button>().interactable = false;
        }
    }
    
    public void OnInputNameValueChanged()
    {
        AudioPlaySE.instance.PlayOnce(SEType.EnterPointer);
    }
    public void OnSliderSEValueChanged() //値が変更された時
    {
        // Takes the value from the currently selected object, which must be the slider being
        // moved.
        AudioPlaySE.SEVolume = eventsystem.currentSelectedGameObject.GetComponent<Slider>().value;
    }
    public void OnSECheck()
    {
        AudioPlaySE.instance.PlayOnce(SEType.EnterPointer);
    }
    public void OnSliderBGMValueChanged() //値が変更された時
    {
        AudioPlaySE.BGMVolume = eventsystem.currentSelectedGameObject.GetComponent<Slider>().value;
    }
   
    public void OnClickStart()
    {
        AudioPlaySE.instance.PlayOnce(SEType.Click);

        // The scene loads only when the fade to opaque finishes, one second after the click.
        AntenPanel.GetComponent<Image>().DOFade(1, 1f).SetEase(Ease.OutCirc).OnComplete(() => SceneManager.LoadScene("Main"));
    }
}
/// <summary>
/// Plain holder pairing a speaker name with one line of text.
/// </summary>
public class Message
{
    public string name;
    public string text;

    public Message(string name, string text)
    {
        this.name = name;
        this.text = text;
    }
}
