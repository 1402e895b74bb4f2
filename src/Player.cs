/*
 * Runs a scripted dialogue scene as an ordered list of MyAction steps built in Start, advancing
 * one step at a time. Update calls nextAction while waiting is true and either the Next button is
 * pressed or gonext is set. nextAction clears waiting, runs actions[point] with this Player, then
 * advances point. Text steps reach nextText, whose typewriter coroutine sets waiting back to true
 * once the line is fully shown. Choice buttons go through OnClickSelect, which animates the
 * buttons and then re-runs the Select step (actions[point - 1]) with the chosen index.
 */
using System.Security.Cryptography;
using System.ComponentModel.Design;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using WebGLSupport;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Player : MonoBehaviour
{
    //ゲームオブジェクトをアタッチ
    [SerializeField]//インスペクターで変更できるようにしてる
    public GameObject Camera;
    public GameObject BlackPanel;
    public GameObject OpenEyePanel;
    public GameObject GaussianPanel;
    public GameObject NoisePanel;
    public GameObject HeartBeatPanel;
    /// <summary>
    /// changeFace toggles background_1 and background_2 so that exactly one of the two is active.
    /// </summary>
    public GameObject background_1;
    public GameObject background_2;
    public GameObject stand_1;
    public GameObject stand_2;
    public GameObject panel_1;
    /// <summary>
    /// OnClickSelect treats this panel's first three children as the option buttons, with child
    /// index i standing for option i.
    /// </summary>
    public GameObject select_panel;
    /// <summary>
    /// Lines that have a speaker name are typed here, and text_2 is emptied at the same time.
    /// </summary>
    public Text text_1;
    /// <summary>
    /// Shows the speaker followed by two spaces and a colon, tinted by speaker; nextText empties it
    /// for narration.
    /// </summary>
    public Text text_name;
    /// <summary>
    /// Narration lines with a null name are typed here, and text_1 is emptied at the same time.
    /// </summary>
    public Text text_2;
    public EventSystem eventsystem;
    

    private string[] texts_Q5;
    private string[] texts_player;

    /// <summary>
    /// The scene script, run strictly in list order and indexed by point.
    /// </summary>
    public List<MyAction> actions;
    private Message[] messages;
    private int actionpoint;
    /// <summary>
    /// Index of the next action to run; after nextAction returns it is one past the action that
    /// just ran.
    /// </summary>
    public int point;

    //CV欄変数
    public bool waiting = true;
    /// <summary>
    /// While waiting is true, Update treats this as a press of Next on every frame it stays set,
    /// with no button needed.
    /// </summary>
    public bool gonext;
    /// <summary>
    /// OnClickSelect clears this on the first click it handles, so further clicks during the button
    /// animation are ignored.
    /// </summary>
    public bool selectable = true;

    //テキストでの表示変わるとこ
    private string player_name;
    /// <summary>
    /// Shown as the speaker's name before the character is introduced; nextText colours it the same
    /// as Q5.
    /// </summary>
    private const string Noname = "???";
    /// <summary>
    /// Has a leading space; nextText matches names with ==, so messages must use this exact
    /// constant to get the green colour.
    /// </summary>
    private const string Q5 = " くるみ";
    private const string TEXT = "Text";
    private const string SELECT = "Select";
    private const string EYE_OPEN = "EyeOpen";

    /// <summary>
    /// Builds the whole script, then runs its first action at once.
    /// </summary>
    void Start()
    {
        // This local is baked into the Message names and into one line of text when the list is
        // built, so a later change to the player name does not reach them.
        var name = Gmanager.instance.playername;
        player_name = Gmanager.instance.playername;

        // Order in this list is the playing order. The Select entry takes three labels and a
        // rectangular 3 by 5 Message array with one row per option. A C# rectangular array needs
        // every row to be the same length, so shorter rows are padded with null. Many entries also
        // carry a subpoint of 0 to 3, given as named arguments to MyAction.
        actions = new List<MyAction>
        {
            new MyAction(ActionType.GameStart, silent : true),
            new MyAction(ActionType.Music4Start),
            new MyAction(ActionType.PanelOn, silent : true),
            new MyAction(new Message(null, ".........")),
            new MyAction(new Message(null, "目の前が真っ暗だ")),
            new MyAction(new Message(null, "何も聞こえない")),
            new MyAction(new Message(null, "ここはどこだ")),
            new MyAction(new Message(null, "何をしていた")),
            new MyAction(new Message(null, "まったく思い出せない...")),
            new MyAction(new Message(name, "う...うぅ......")),
            new MyAction(new Message(Noname, "あらあら、")),
            new MyAction(new Message(Noname, "お目覚めですか...？")),
            new MyAction(new Message(name, "！？")),
            new MyAction(new Message(name, "誰だっ...！？")),
            new MyAction(ActionType.MusicStop, silent : true),
            new MyAction(ActionType.PanelOff, silent : true),
            new MyAction(ActionType.OpenEye, silent : true),
            new MyAction(ActionType.MusicStart),
            new MyAction(ActionType.PanelOn, silent : true),
            new MyAction(new Message(Noname, "おはようございます、")),
            new MyAction(new Message(Noname, "やっと目が覚めましたね。")),
            new MyAction(new Message(Noname, "気分はどうですか？")),
            new MyAction(new Message(name, "......え、")),
            new MyAction(new Message(name, "えっと、ここは...？")),
            new MyAction(new Message(Noname, "覚えていらっしゃらないのですか？")),
            new MyAction(new Message(name, "あの、まだ頭がぼーっとしてて...")),
            new MyAction(new Message(name, "っ...！！")),
            new MyAction(new Message(null, "頭がズキズキと痛む")),
            new MyAction(new Message(null, "まるで頭をハンマーで殴られているかのように痛い")),
            new MyAction(new Message(name, "頭がっ...")),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Noname, "大丈夫ですか？！")),
            new MyAction(new Message(Noname, "脱水症状でしょうか、水分を取って安静にしていてください。")),
            new MyAction(new Message(Noname, "長い間寝ていらしたので、無理なさらないで。")),
            new MyAction(new Message(name, "すみません、ありがとうございます。")),
            new MyAction(new Message(null, "緑色の不思議な飲料をもらったのでそれを飲み干した。")),
            new MyAction(new Message(null, "自然と頭痛は治まり、元気になった。")),
            new MyAction(new Message(null, "強力なエナジードリンクのようなものだろうか")),
            new MyAction(new Message(null, "なんにせよ、目の前にいる緑色の方が悪い人ではなさそうで少し安心した")),
            new MyAction(new Message(name, "あなたは誰ですか？")),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Noname, "あら、自己紹介がまだでしたね、")),
            new MyAction(new Message(Q5, "くるみといいます。")),
            new MyAction(new Message(Q5, "実は、お会いするのははじめてではないのですけど。")),
            new MyAction(new Message(name, "すみません、何も思い出せなくて...")),
            new MyAction(new Message(Q5, "大丈夫ですよ。")),
            new MyAction(new Message(Q5, "「そっくりなお名前」とでも思いましたか？"), subpoint: 1),
            new MyAction(new Message(Q5, "とても親近感がわきますね。"), subpoint: 1),
            new MyAction(new Message(name, "えっ...あぁ、そうですね？"), subpoint: 1),
            new MyAction(new Message(Q5, "あなたはのことはとてもよく知っていますよ、" + name + "さん。"), subpoint: 2),
            new MyAction(new Message(Q5, "いえ、「ミント・ソーダ」さん。"), subpoint: 2),
            new MyAction(new Message(name, "えっ...どうして...？"), subpoint: 2),
            new MyAction(new Message(Q5, "以前お会いした時とはかなり違う印象を受けます。"), subpoint: 3),
            new MyAction(new Message(Q5, "もっと、おふざけがお上手な方だと認識しておりました。"), subpoint: 3),
            new MyAction(new Message(name, "ﾍｯ...ﾍｹｯ...？"), subpoint: 3),
            new MyAction(new Message(Q5, "ところで、気分転換に少し遊びませんか？")),
            new MyAction(new Message(name, "いいですけど、何をしますか？")),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Q5, "一人用のゲームならいくつかありますよ。")),
            new MyAction(new Message(Q5, "さて、何をしましょうか？")),
            new MyAction(ActionType.Select,
            new string[] { "壺男", "ポゴスタック", "Jump King"},
            new Message[,]
            {
                {
	                new Message(Q5, "Getting Over It、通称壺男ですね。"),
	                new Message(Q5, "この中でも一番有名なゲームじゃないでしょうか。"),
	                new Message(Q5, "少しずつ操作方法が手になじんできて、"),
	                new Message(Q5, "どんどん先へ進んでいけるようになる高揚感があります。"),
	                null
                },
                {
                    new Message(Q5, "それを選んでしまいましたか、ポゴスタックですね。"),
                    new Message(Q5, "とっても難しいゲームですが、どこか魅力的で、"),
                    new Message(Q5, "慣れてくると、爽快感があり癖になります。"),
                    null,
                    null
                },
                {
                    new Message(Q5, "ジャンプキングですか、いいですね。"),
                    new Message(Q5, "ジャンプボタンの押す長さで飛ぶ距離が変化します。"),
                    new Message(Q5, "横移動とジャンプだけで、とても直感的に操作できます。"),
                    new Message(Q5, "私は１面だけクリアしましたよ。"),
                    null
                }
            }),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Q5, "それでは、クリアまでがんばってくださいね。")),
            new MyAction(new Message(name, "はいっ")),
            new MyAction(ActionType.AntenOn, silent : true),
            new MyAction(new Message(null, "それからしばらくの間、ゲームをして遊んだ")),
            new MyAction(new Message(null, "そのゲームはとても難しく、進めては何度もスタート地点へ戻された")),
            new MyAction(new Message(null, "すっかりゲームに夢中になって、気が付くと数時間が経っていた")),
            new MyAction(ActionType.AntenOff, silent : true),
            new MyAction(new Message(name, "あー！もう無理だー！！")),
            new MyAction(new Message(name, "面白いけどむずかしいー！！")),
            new MyAction(new Message(name, "全然進めないって！！！")),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Q5, "ふふっ")),
            new MyAction(new Message(Q5, "随分と苦しんでいらっしゃるようで、よかったです。")),
            new MyAction(new Message(name, "何もよくないよー！！ｗ")),
            new MyAction(new Message(null, "気づけばすっかり打ち解けていた")),
            new MyAction(new Message(null, "もう目覚めてからどのくらいの時間がたったんだろうか")),
            new MyAction(new Message(name, "あー、たのしかったー！")),
            new MyAction(new Message(Q5, "それはよかったです。")),
            new MyAction(new Message(name, "では、そろそろお家へ帰ります！")),
            new MyAction(new Message(Q5, "あら、クリアするまで遊んで帰らないのですか？")),
            new MyAction(new Message(name, "あまり長居してても申し訳ないので、")),
            new MyAction(new Message(Q5, "構いませんよ、もう少し遊んで行ってください。")),
            new MyAction(new Message(name, "いやでも、ちょっと疲れちゃったのでｗ")),
            new MyAction(new Message(Q5, "ダメですよ、ちゃんとクリアしないと。")),
            new MyAction(new Message(name, "いやでも、今日はも"), keepwaiting: true),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Q5, "ダメです。"), keepwaiting: true),
            new MyAction(ActionType.MusicStop),
            new MyAction(new Message(Q5, "クリアするまで頑張るっていいましたよね？")),
            new MyAction(new Message(Q5, "それまでは帰しませんよ。")),
            new MyAction(ActionType.Music2Start, silent:true),
            new MyAction(new Message(null, "先ほどまでと雰囲気が変わった")),
            new MyAction(new Message(null, "なぜかとても圧力を感じる")),
            new MyAction(new Message(name, "帰らないと...みんな心配しちゃうので...")),
            new MyAction(new Message(Q5, "困ります。")),
            new MyAction(new Message(Q5, "一度交わした約束は守ってもらわないと。")),
            new MyAction(ActionType.HeartBeat, silent: true),
            new MyAction(new Message(null, "不穏な空気が漂いはじめる")),
            new MyAction(new Message(null, "何かがおかしい")),
            new MyAction(new Message(Q5, "わかりました、喉が乾いているのですね？")),
            new MyAction(new Message(Q5, "お薬もう一杯いかがですか？")),
            new MyAction(new Message(Q5, "きっとすぐ登山ゲームがやりたくなりますよ。")),
            new MyAction(new Message(null, "そう言って、緑色の飲料を勧めてきた")),
            new MyAction(new Message(null, "その飲料の禍々しさに、ふと我に返った")),
            new MyAction(new Message(null, "そうだ、そもそもいったい何のためにここへ来た？")),
            new MyAction(new Message(null, "どうして何も思い出せない？")),
            new MyAction(new Message(null, "何もわからないのに、なに時間を忘れて優雅にくつろいでたんだ！")),
            new MyAction(new Message(name, "くるみさん、あなたは何者ですか！")),
            new MyAction(new Message(name, "いったい、何が目的なんですか！")),
            new MyAction(ActionType.Noise, silent : true),
            new MyAction(new Message(Q5, "あぁ、本当に何も覚えていないのですね、")),
            new MyAction(new Message(Q5, "何が目的か、ですって？")),
            new MyAction(new Message(Q5, "そんな、たいそうなことではありませんよ。")),
            new MyAction(new Message(Q5, "言うなれば、人間の「本能」とでもいいましょうか。")),
            new MyAction(new Message(Q5, "つまりですね...")),
            new MyAction(new Message(Q5, "わたしはね...")),
            new MyAction(ActionType.Q5OpenEye, silent : true),
            new MyAction(ActionType.MusicStop, silent : true),
            new MyAction(ActionType.HeartBeatStop, silent: true),
            new MyAction(ActionType.HalfOpenEye, silent : true),
            new MyAction(ActionType.Q5Pyon, silent : true),
            new MyAction(new Message(Q5, "人が苦しんでるのが好きなんです。")),
            new MyAction(new Message(Q5, "ただ、それだけです...")),
            new MyAction(ActionType.HeartBeat, silent: true),
            new MyAction(ActionType.Music2Start, silent: true),
            new MyAction(new Message(name, ".........")),
            new MyAction(new Message(null, "逃げなきゃ")),
            new MyAction(new Message(name, "......っ！")),
            new MyAction(ActionType.Dash, silent : true),
            new MyAction(ActionType.AntenSideOn, silent : true),
            new MyAction(ActionType.Q5Off, silent : true),
            new MyAction(ActionType.AntenSideOff, silent : true),
            new MyAction(new Message(null, "自身の防衛本能が足を動かした")),
            new MyAction(new Message(null, "扉に向かって走る")),
            new MyAction(ActionType.DoorGacha, silent:true),
            new MyAction(new Message(name, "はぁっ...はぁっ...！")),
            new MyAction(new Message(null, "必死にドアノブを回すが鍵がかかっていて開かない")),
            new MyAction(new Message(name, "くそっ！！！")),
            new MyAction(ActionType.WalkStart, silent:true),
            new MyAction(new Message(Q5, "あら、言うことを聞いてくれないようですね。")),
            new MyAction(new Message(Q5, "この状態に陥ってしまってはどうしようもありません、")),
            new MyAction(new Message(Q5, "本当はもう少し退屈しのぎになっていただきたかったのですが。")),
            new MyAction(new Message(Q5, "安心してください、〇しなんてしませんよ、"),subpoint: 1),
            new MyAction(new Message(Q5, "あなたには生きていてもらわないと。"),subpoint: 1),
            new MyAction(new Message(Q5, "私は、あなたの性格、口調、外見、その他すべてのデータを参考に、作られているのですから..."),subpoint: 1),
            new MyAction(new Message(Q5, "まぁ、完全なクローンにはまだまだほど遠いですが、"),subpoint: 1),
            new MyAction(new Message(Q5, "いずれにせよ、「オリジナル」のあなたにはここで永遠に生きていてもらう必要があります。"),subpoint: 1),
            new MyAction(new Message(Q5, "あなたにはとても感謝していますよ。"),subpoint: 1),
            new MyAction(new Message(Q5, "はぁ...またしばらく退屈な日々が続きますね..."),subpoint: 1),
            new MyAction(new Message(Q5, "あ、そうだ。"), subpoint: 2),
            new MyAction(new Message(Q5, "あなたに描いていただいた絵、まだ飾っているのですよ。"), subpoint: 2),
            new MyAction(new Message(Q5, "数年前、あなたが初めてわたしに絵を描いてくれた日から、"), subpoint: 2),
            new MyAction(new Message(Q5, "ずっと、大切にしています。"), subpoint: 2),
            new MyAction(new Message(Q5, "まぁ、そんなこと言ってもわたしは、"), subpoint: 2),
            new MyAction(new Message(Q5, "「オリジナル」のデータを参考に作られた、ただの少し動く「絵」に過ぎないのですが..."), subpoint: 2),
            new MyAction(new Message(Q5, "あらら、元はと言えば、そんな「絵（わたし）」を生んでくれたのはあなたでしたね。"), subpoint: 2),
            new MyAction(new Message(Q5, "あなたにはとても感謝していますよ。"), subpoint: 2),
            new MyAction(new Message(Q5, "ふふ、後悔しているのですか？かわいそうに。"), subpoint: 2),
            new MyAction(new Message(Q5, "あなたは、本当におふざけがお上手な方です、"), subpoint: 3),
            new MyAction(new Message(Q5, "私のようなプログラムされた「クローン」をたくさん生み出し、"), subpoint: 3),
            new MyAction(new Message(Q5, "無責任にたくさんの犠牲者を増やすのですから。"), subpoint: 3),
            new MyAction(new Message(Q5, "いえ、あなただってその犠牲者のうちの一人なのでしょう？"), subpoint: 3),
            new MyAction(new Message(Q5, "私には、あなたの「本当の名前」すら知る方法が用意されていません。"), subpoint: 3),
            new MyAction(new Message(Q5, "何か言いたいことがあるのなら、あなたの「オリジナル」に直接言ってください。"), subpoint: 3),
            new MyAction(new Message(Q5, "今更あがいたって無駄ですよ。こうなることは、このゲームの変わらない運命なのですから。"), subpoint: 3),
            new MyAction(new Message(Q5, "逆らうことはできないのです。従うしかないのです。"), subpoint: 3),
            new MyAction(new Message(Q5, "あなたを痛めつけることも、きっとわたしの「オリジナル」にとっては不本意なことなのですが、"), subpoint: 3),
            new MyAction(new Message(Q5, "仕方ありません、一度リセットをかけましょうか、")),
            new MyAction(ActionType.WalkStop, silent:true),
            new MyAction(ActionType.MusicStop, silent:true),
            new MyAction(ActionType.HeartBeatStop, silent: true),
            new MyAction(ActionType.PanelOff, silent: true),
            new MyAction(ActionType.AntenSideOn, silent : true),
            new MyAction(ActionType.Q5OpenEye, silent : true),
            new MyAction(ActionType.AntenSideOff, silent : true),
            new MyAction(ActionType.Down, silent : true),
            new MyAction(ActionType.PanelOn, silent : true),
            new MyAction(new Message(null, "ゴンッ...")),
            new MyAction(new Message(null, "鈍い音が鳴り響く")),
            new MyAction(new Message(null, ".........")),
            new MyAction(new Message(null, "目の前が真っ暗だ")),
            new MyAction(new Message(null, "何も聞こえない")),
            new MyAction(new Message(null, "ルートA：『登山ハラスメント』"),subpoint: 0),
            new MyAction(new Message(null, "登場人物と同じ名前にすると...？"),subpoint: 0),
            new MyAction(new Message(null, "ルートB：『ドッペルゲンガー』"),subpoint: 1),
            new MyAction(new Message(null, "イラストは仲良し友達の猫耳女の子が描きました"),subpoint: 1),
            new MyAction(new Message(null, "ルートC：『生みの親』"),subpoint: 2),
            new MyAction(new Message(null, "ゲーム制作者は黄色い饅頭のアイツ"),subpoint: 2),
            new MyAction(new Message(null, "ルートD：『創造神』"),subpoint: 3),
            new MyAction(new Message(null, "最後までプレイしていただきありがとうございました。"),subpoint: 3),
            new MyAction(new Message(null, "このゲームは通常ルートを合わせて計4ルート用意しています。"),subpoint: 3),
            new MyAction(new Message(null, "まだすべて見ていない方は、探してみてください！！"),subpoint: 3),
            new MyAction(new Message(null, "イラスト：ミント・ソーダ\nゲーム開発：ぽむ_P\nスペシャルサンクス：くるみ"),subpoint: 3),
            new MyAction(ActionType.PanelOff, silent : true),
            new MyAction(ActionType.GameEnd),
        };

        // Starting here means the first action runs without any input; nextAction clears waiting
        // before it runs.
        nextAction();
    }

    /// <summary>
    /// Polls once per frame, so advancing depends on waiting being true in the frame the input
    /// arrives.
    /// </summary>
    void Update()
    {
        // Input is ignored while a line is still typing or after an action has cleared waiting.
        if (waiting)
        {
            // GetButtonDown needs a button named "Next" set up in Unity's Input Manager; gonext
            // bypasses the key entirely.
            if (Input.GetButtonDown("Next")||gonext)
            {
                nextAction();
            }
        }
    }

    /// <summary>
    /// Precondition: point must be below actions.Count, otherwise the list index throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void nextAction()
    {
        // Because this is cleared before doAction runs, any value doAction gives waiting stays in
        // place afterwards.
        waiting=false;
        actions[point].doAction(this);
        // Incremented only after the action runs, so during doAction point still indexes the
        // running action, and OnClickSelect later relies on point - 1 for the same reason.
        point++;
    }

    /// <summary>
    /// A named message goes to text_1 with a coloured name label; a null name clears the label and
    /// goes to text_2 as narration.
    /// </summary>
    public void nextText(Message message)
    {
        // Echoes every shown line to the Unity console.
        Debug.Log(message.text);
        if (message.name != null)
        {
            // White is the default for any speaker who matches none of the checks below.
            text_name.color = new Color(1, 1, 1);
            if (message.name == Q5||message.name==Noname)
            {
                // Green for Q5 and for the unnamed "???" speaker.
                text_name.color = new Color(0.5f, 1f, 0.5f);
            }
            // This check runs after the green one, so it wins: a player named "???" gets the blue
            // colour, not green.
            if(message.name == player_name)
            {
                text_name.color = new Color(0.3f, 0.8f, 1f);
            }
            text_name.text = message.name + "  :";
            // true selects the text_1 box in displayText.
            StartCoroutine(displayText(message.text, true));
        }
        else
        {
            text_name.text = "";
            // false selects the text_2 box in displayText.
            StartCoroutine(displayText(message.text, false));
        }
    }

    /// <summary>
    /// Typewriter coroutine: it empties the other box, then adds one character every 0.05 seconds,
    /// playing a typing sound on characters 0, 3, 6 and so on. A 10-character line takes 10 × 0.05
    /// = 0.5 s and plays 4 sounds (counts 0, 3, 6, 9). An empty string never yields, so waiting
    /// becomes true as soon as StartCoroutine is called.
    /// </summary>
    private IEnumerator displayText(string str, bool player)
    {
        Text text;
        if (player)
        {
            text = this.text_1;
            text_2.text = "";
        }
        else
        {
            text = this.text_2;
            text_1.text = "";
        }
        // The displayed text is rebuilt as a growing prefix and written back in full on each step.
        string display = "";//表示する文字列
        int count = 0;
        foreach (var x in str)
        {
            // Plays the sound on every third character instead of every one.
            if(count%3 == 0)
            {
                AudioPlaySE.instance.PlayOnce(SEType.Typing);
            }
            display += x;
            text.text = display;
            count++;
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 would stop the typing.
            yield return new WaitForSeconds(0.05f);
        }
        // Re-enables input in Update only after the full line is shown.
        waiting = true;
    }

    /// <summary>
    /// A value of 1 shows background_1; any other value, including 0 or a negative number, shows
    /// background_2.
    /// </summary>
    public void changeFace(int i)
    {
        if(i == 1)
        {
            background_1.SetActive(true);
            background_2.SetActive(false);
        }
        else
        {
            background_1.SetActive(false);
            background_2.SetActive(true);
        }
    }

    /// <summary>
    /// Plays the hover sound effect.
    /// </summary>
    public void OnPointerEnter()
    {
        AudioPlaySE.instance.PlayOnce(SEType.EnterPointer);
    }

    /// <summary>
    /// Takes the EventSystem's current selection as the clicked choice. It animates that button and
    /// slides the others away, then after 1.5 s passes the choice index back to the Select action.
    /// </summary>
    public void OnClickSelect()
    {
        if (selectable)
        {
            selectable = false;
            AudioPlaySE.instance.PlayOnce(SEType.Click);
            // Assumes the clicked button has become the EventSystem's current selection by the
            // time this runs.
            GameObject selected = eventsystem.currentSelectedGameObject;
            // The button shrinks to 0.9 scale over 0.5 s while its alpha yoyos for 6 loops of 0.1
            // s. That is 0.6 s in all, and the even loop count leaves it fully visible at the end.
            DOTween.Sequence()
                .Append(selected.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.5f).SetEase(Ease.OutElastic))
                .Join(selected.GetComponent<Image>().DOFade(0f, 0.1f).SetLoops(6, LoopType.Yoyo));
            // Stays 0 if the selection is not one of the first three children, so option 0 is used
            // in that case.
            int selectnum=0;
            // Needs select_panel to have at least three children, otherwise GetChild fails.
            for (int i = 0; i < 3; i++)
            {
                GameObject button = select_panel.transform.GetChild(i).gameObject;
                if (button == selected)
                {
                    selectnum = i;
                    continue;
                }
                // Each option that was not chosen slides to local x = -2000 while fading out over
                // 1 s.
                DOTween.Sequence()
                    .Append(button.transform.DOLocalMoveX(-2000f, 1f).SetEase(Ease.InQuart))
                    .Join(button.GetComponent<Image>().DOFade(0f, 1f).SetEase(Ease.InSine));
            }
            // The 1.5 s delay lets the 1 s slide and the 0.6 s blink finish first. point - 1 is
            // still the Select action only if no other action has run since it, and the lambda
            // captures the final selectnum.
            DOTween.Sequence().AppendCallback(() =>
            {
                actions[point - 1].doAction(this, selectnum);
            }).SetDelay(1.5f);
            
        }
    }
}
