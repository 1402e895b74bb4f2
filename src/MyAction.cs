/*
 * Holds one step of a scripted story sequence and plays it against a Player when `doAction` is
 * called. The action kind is chosen by `type`, set through the constructors together with the
 * message, flag number or choice data that kind needs. Most kinds run DOTween animations, sounds
 * or panel toggles, then set `player.waiting` to true, either at once or when the tween completes.
 * Every call ends by copying `gonext` onto the player. A `Select` action is played in two calls:
 * `doAction(player)` shows the buttons, and `doAction(player, i)` splices the chosen branch into
 * `player.actions`.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class MyAction : MonoBehaviour
{
    public EventSystem eventsystem;
    public ActionType type;
    /// <summary>
    /// Text shown for `Message` and `FlagMessage`, and stored by the `(ActionType, Message)`
    /// constructor.
    /// </summary>
    public Message message;
    /// <summary>
    /// For `FlagMessage`, the message is shown only when `Gmanager.instance.flagnum` equals this
    /// value.
    /// </summary>
    public int flagnum;
    /// <summary>
    /// Only `selects.Length` is read here; it sets how many buttons of `select_panel` are animated.
    /// </summary>
    public string[] selects;
    /// <summary>
    /// Row i holds the messages for choice i, read left to right until a null or the end of the
    /// row.
    /// </summary>
    public Message[,] messages;
    /// <summary>
    /// Copied to `player.gonext` at the end of every `doAction(player)` call; set by the `silent`
    /// and `keepwaiting` constructors, and set permanently to true the first time a `FlagMessage`
    /// is skipped.
    /// </summary>
    private bool gonext;

    /// <summary>
    /// Static so that a later `HeartBeatStop` action, a different instance, can reach and kill the
    /// loop started by `HeartBeat`.
    /// </summary>
    static Sequence heartbeat;

    public MyAction(ActionType type)
    {
        this.type = type;
    }
    public MyAction(ActionType type, bool silent)
    {
        this.type = type;
        this.gonext = silent;
    }
    public MyAction(Message message)
    {
        this.type = ActionType.Message;
        this.message = message;
    }
    /// <summary>
    /// Builds a `FlagMessage`; `subpoint` becomes `flagnum`, the flag value required for the
    /// message to show.
    /// </summary>
    public MyAction(Message message,int subpoint)
    {
        this.type = ActionType.FlagMessage;
        this.message = message;
        this.flagnum = subpoint;
    }
    public MyAction(Message message, bool keepwaiting)
    {
        this.type = ActionType.Message;
        this.message = message;
        this.gonext = keepwaiting;
    }
    public MyAction(ActionType type, Message message)
    {
        this.type = type;
        this.message = message;
    }
    public MyAction(ActionType type, string[] selects, Message[,] messages)
    {
        this.type = type;
        this.selects = selects;
        this.messages = messages;

    }

    /// <summary>
    /// Each `if` tests a different value of `type`, so at most one block runs, except that `End`
    /// and `GameStart` share a block.
    /// </summary>
    public void doAction(Player player)
    {
        if(type == ActionType.End || type == ActionType.GameStart)
        {
            // Sets up the start of the story: the eye overlay is left closed at the values OpenEye
            // starts from, BlackScale 2 and GaussianScale 1.
            player.OpenEyePanel.GetComponent<RawImage>().material.SetFloat("BlackScale", 2);
            player.GaussianPanel.GetComponent<RawImage>().material.SetFloat("GaussianScale", 1);
            player.waiting = true;
        }
        if (this.type == ActionType.GameEnd)
        {
            Gmanager.instance.Init();
            SceneManager.LoadScene("Title");
        }
        if (this.type == ActionType.Message)
        {
            player.nextText(this.message);
        }
        if (this.type == ActionType.FlagMessage)
        {
            // On a mismatch nothing is shown; the step is marked done and `gonext` goes to the
            // player, so the sequence can move past it.
            if (Gmanager.instance.flagnum == this.flagnum)
            {
                player.nextText(this.message);
            }
            else
            {
                player.waiting = true;
                gonext = true;
            }
        }
        if (this.type == ActionType.PanelOn)
        {
            player.text_1.text = "";
            player.text_2.text = "";
            player.text_name.text = "";

            // `vec` is read before the offset, so the slide-in ends at the panel's resting
            // position, 400 units above where it starts.
            var vec = player.panel_1.transform.position;
            player.panel_1.transform.position = new Vector3(vec.x, vec.y - 400, vec.z);
            player.panel_1.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            player.panel_1.SetActive(true);

            DOTween.Sequence()
                .Append(player.panel_1.transform.DOMove(vec, 1).SetEase(Ease.OutQuart))
                .Join(player.panel_1.GetComponent<Image>().DOFade(1, 1).SetEase(Ease.OutSine))
                .OnComplete(() =>
                {
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.PanelOff)
        {
            player.text_1.text = "";
            player.text_2.text = "";
            player.text_name.text = "";

            var vec = player.panel_1.transform.position;
            player.panel_1.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            player.panel_1.SetActive(true);

            // The panel slides 400 units down while fading out over 1 s; completion puts it back
            // at `vec`, fully opaque, and inactive, so the next `PanelOn` starts from the same
            // place.
            DOTween.Sequence()
                .Append(player.panel_1.transform.DOMove(vec + new Vector3(0, -400, 0), 1).SetEase(Ease.InQuart))
                .Join(player.panel_1.GetComponent<Image>().DOFade(0, 1).SetEase(Ease.OutSine))
                .OnComplete(() =>
                {
                    player.panel_1.transform.position = vec;
                    player.panel_1.GetComponent<Image>().color = new Color(1, 1, 1, 1); ;
                    player.panel_1.SetActive(false);
                    player.waiting = true;
                })
                ;
        }
        if (this.type == ActionType.OpenEye)
        {
            // All four targets are computed from the camera position when this line runs, so the
            // camera sways to +(0.1, 0.2), then (0, -0.2), then (-0.1, 0.2), and back to the
            // start, 1.5 s per leg and 6 s in all.
            DOTween.Sequence()
                .Append(player.Camera.transform.DOMove(player.Camera.transform.position + new Vector3(0.1f, 0.2f, 0), 1.5f).SetEase(Ease.InOutSine))
                .Append(player.Camera.transform.DOMove(player.Camera.transform.position + new Vector3(0, -0.2f, 0), 1.5f).SetEase(Ease.InOutSine))
                .Append(player.Camera.transform.DOMove(player.Camera.transform.position + new Vector3(-0.1f, 0.2f, 0), 1.5f).SetEase(Ease.InOutSine))
                .Append(player.Camera.transform.DOMove(player.Camera.transform.position, 1.5f).SetEase(Ease.InOutSine));

            float scale = 2;
            float gaussian = 1;
            // `scale` and `gaussian` are locals shared by the tweens and the `OnUpdate` closure,
            // which pushes them into the materials each frame. Timeline: BlackScale 2→1.2 over 3
            // s, four 0.1 s yoyo loops toward 2, then 1 and Gaussian 0.5 over 2 s, then both to 0
            // over 1 s, about 6.4 s before `waiting` is set.
            DOTween.Sequence()
                .Append(DOTween.To(() => scale, num => scale = num, 1.2f, 3).SetEase(Ease.OutCubic))
                .Append(DOTween.To(() => scale, num => scale = num, 2, 0.1f).SetLoops(4, LoopType.Yoyo))
                .Append(DOTween.To(() => scale, num => scale = num, 1, 2).SetEase(Ease.InOutCubic)).Join(DOTween.To(() => gaussian, num => gaussian = num, 0.5f, 2).SetEase(Ease.InOutSine))
                .Append(DOTween.To(() => scale, num => scale = num, 0, 1).SetEase(Ease.InCubic)).Join(DOTween.To(() => gaussian, num => gaussian = num, 0, 1).SetEase(Ease.InOutSine))
                .AppendInterval(0)
                .OnUpdate(() =>
                {
                    player.OpenEyePanel.GetComponent<RawImage>().material.SetFloat("BlackScale", scale);
                    player.GaussianPanel.GetComponent<RawImage>().material.SetFloat("GaussianScale", gaussian);
                })
                .OnComplete(() =>
                {
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.HalfOpenEye)
        {
            // Both 5 s tweens run on their own, and `waiting` is set at once, so the story can go
            // on while the eye half-opens to BlackScale 1 and GaussianScale 0.3.
            float scale = 0;
            float gaussian = 0;
            DOTween.To(() => scale, num => scale = num, 1, 5).SetEase(Ease.InSine)
                .OnUpdate(() =>
                {
                    player.OpenEyePanel.GetComponent<RawImage>().material.SetFloat("BlackScale", scale);
                })
                ;
            DOTween.To(() => gaussian, num => gaussian = num, 0.3f, 5).SetEase(Ease.InSine)
                .OnUpdate(() =>
                {
                    player.GaussianPanel.GetComponent<RawImage>().material.SetFloat("GaussianScale", gaussian);
                })
                ;
            player.waiting = true;
        }
        if (this.type == ActionType.AntenOn)
        {
            // The panel is activated and made transparent before the 1 s fade to opaque black, so
            // it never flashes at its old alpha.
            player.BlackPanel.SetActive(true);
            player.BlackPanel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            player.BlackPanel.GetComponent<Image>().DOFade(1, 1)
                .OnComplete(() =>
                {
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.AntenOff)
        {
            player.BlackPanel.GetComponent<Image>().color = new Color(0, 0, 0, 1);
            player.BlackPanel.GetComponent<Image>().DOFade(0, 1)
                .OnComplete(() =>
                {
                    // Deactivated only after the fade reaches zero, so the fade stays visible.
                    player.BlackPanel.SetActive(false);
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.AntenSideOn)
        {
            player.BlackPanel.SetActive(true);
            player.BlackPanel.GetComponent<Image>().color = new Color(0, 0, 0, 1);
            // The zero-length move snaps the black panel to local X 2000, then it slides to 0 in
            // 0.5 s as a wipe in from the right.
            DOTween.Sequence()
                .Append(player.BlackPanel.transform.DOLocalMoveX(2000,0))
                .Append(player.BlackPanel.transform.DOLocalMoveX(0, 0.5f))
                .OnComplete(() =>
                {
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.AntenSideOff)
        {
            player.BlackPanel.SetActive(true);
            player.BlackPanel.GetComponent<Image>().color = new Color(0, 0, 0, 1);
            DOTween.Sequence()
                .Append(player.BlackPanel.transform.DOLocalMoveX(0, 0))
                .Append(player.BlackPanel.transform.DOLocalMoveX(-2000, 0.5f))
                .OnComplete(() =>
                {
                    player.BlackPanel.SetActive(false);
                    // Resets local X to 0 after the panel leaves at -2000, so a later fade-based
                    // `AntenOn` covers the screen.
                    player.BlackPanel.transform.DOLocalMoveX(0, 0);
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.Q5Pyon)
        {
            var vec = player.stand_1.transform.position;
            // Each stand hops 0.2 up and back in 0.2 s; the sequence plays twice as a yoyo, and
            // `waiting` is set without waiting for the hop.
            DOTween.Sequence()
                .Append(player.stand_1.transform.DOMove(vec + new Vector3(0, 0.2f, 0), 0.1f).SetEase(Ease.InSine))
                .Append(player.stand_1.transform.DOMove(vec + new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutSine))
                .SetLoops(2, LoopType.Yoyo)
                ;
            var vec2 = player.stand_2.transform.position;
            DOTween.Sequence()
                .Append(player.stand_2.transform.DOMove(vec2 + new Vector3(0, 0.2f, 0), 0.1f).SetEase(Ease.InSine))
                .Append(player.stand_2.transform.DOMove(vec2 + new Vector3(0, 0, 0), 0.1f).SetEase(Ease.OutSine))
                .SetLoops(2, LoopType.Yoyo)
                ;
            player.waiting = true;
        }
        if (this.type == ActionType.Q5Off)
        {
            player.stand_2.SetActive(false);
            player.stand_1.SetActive(false);
            player.waiting = true;
        }
        if (this.type == ActionType.Q5OpenEye)
        {
            // Shows `stand_2` and hides `stand_1`; `Q5CloseEye` does the reverse, and `Q5Off`
            // hides both.
            player.stand_2.SetActive(true);
            player.stand_1.SetActive(false);
            player.waiting = true;
        }
        if (this.type == ActionType.Q5CloseEye)
        {
            player.stand_1.SetActive(true);
            player.stand_2.SetActive(false);
            player.waiting = true;
        }
        if (this.type == ActionType.Select)
        {
            // Clicks are blocked until every button has arrived. `select_panel` needs at least
            // `selects.Length` children, taken in child order.
            player.selectable = false;
            GameObject[] bts = new GameObject[selects.Length];
            for(int i = 0 ; i < selects.Length ;i++)
            {
                bts[i] = player.select_panel.transform.GetChild(i).gameObject;
                bts[i].transform.DOLocalMoveX(2000, 0);
                bts[i].GetComponent<Image>().DOFade(0, 0);
            }
            player.select_panel.SetActive(true);
            
            
            for (int i = 0; i < selects.Length; i++)
            {
                // Buttons start off to the right at alpha 0 and slide in over 1 s, each delayed
                // 0.2 s more than the one before.
                DOTween.Sequence()
                    .Append(bts[i].transform.DOLocalMoveX(0, 1).SetEase(Ease.OutQuart))
                    .Join(bts[i].GetComponent<Image>().DOFade(1, 1).SetEase(Ease.OutSine))
                    .SetDelay(i*0.2f)
                    ;
            }
            // Enables input once the last button has landed: with 3 choices the last starts at 0.4
            // s and lands at 1.4 s, and input opens at 3 × 0.2 + 1 = 1.6 s. `waiting` is not set;
            // the step ends through `doAction(player, i)`.
            DOTween.Sequence()
                .AppendCallback(() => { player.selectable = true; })
                .SetDelay(selects.Length * 0.2f + 1)
                ;
        }
        if (this.type == ActionType.MusicStart)
        {
            AudioPlaySE.instance.PlayStart(SEType.Bgm1);
            player.waiting = true;
        }
        if (this.type == ActionType.Music2Start)
        {
            AudioPlaySE.instance.PlayStart(SEType.Bgm2);
            player.waiting = true;
        }
        if (this.type == ActionType.Music4Start)
        {
            AudioPlaySE.instance.PlayStart(SEType.Bgm4);
            player.waiting = true;
        }
        if (this.type == ActionType.MusicStop)
        {
            AudioPlaySE.instance.PlayStop(SEType.Bgm1);
            AudioPlaySE.instance.PlayStop(SEType.Bgm2);
            player.waiting = true;
        }
        if (this.type == ActionType.Noise)
        {
            player.NoisePanel.SetActive(true);
            float scale = 0;
            // Over 5 s the particle start colour keeps a fixed hue and full saturation while its
            // HSV value rises from 0 to 60 / 100 = 0.6.
            DOTween.To(() => scale, num => scale = num, 60, 5).SetEase(Ease.InSine)
                .OnUpdate(() =>
                {
                    player.NoisePanel.GetComponent<ParticleSystem>().startColor = Color.HSVToRGB(120f / 350f, 1f, scale / 100);
                })
                ;
            player.waiting = true;
        }
        if (this.type == ActionType.HeartBeat)
        {
            player.HeartBeatPanel.SetActive(true);
            float scale = 0.5f;

            player.HeartBeatPanel.GetComponent<MeshRenderer>().material.SetFloat("BlackScale", scale);
            // One loop: a heartbeat sound, BlackScale 0.5→0.7 in 0.5 s, back to 0.5 in 0.5 s, then
            // a 0.5 s pause, giving a 1.5 s beat that repeats until `HeartBeatStop` kills it.
            heartbeat = DOTween.Sequence()
                .AppendCallback(() => { AudioPlaySE.instance.PlayOnce(SEType.HeartBeat); })
                .Append(DOTween.To(() => scale, num => scale = num, 0.7f, 0.5f).SetEase(Ease.OutQuart))
                .AppendInterval(0)
                .Append(DOTween.To(() => scale, num => scale = num, 0.5f, 0.5f).SetEase(Ease.OutQuart))
                .AppendInterval(0.5f)
                .SetLoops(-1, LoopType.Restart)
                .OnUpdate(() =>
                {
                    player.HeartBeatPanel.GetComponent<MeshRenderer>().material.SetFloat("BlackScale", scale);
                })
                ;
            player.waiting = true;
        }
        if (this.type == ActionType.HeartBeatStop)
        {
            heartbeat.Kill();
            player.waiting = true;
        }
        if (this.type == ActionType.Down)
        {
            AudioPlaySE.instance.PlayOnce(SEType.Punch);
            // The 1 s camera shake runs while, after 0.5 s, the camera rolls to -70° on Z over 0.5
            // s; then a 0.1 s yoyo to -69° and back gives a small bounce.
            DOTween.Sequence()
                .Append(player.Camera.transform.DOShakeRotation(1f, 5f, 10, 10f))
                .Join(player.Camera.transform.DORotate(new Vector3(0, 0, -70), 0.5f).SetEase(Ease.InQuart).SetDelay(0.5f))
                .Append(player.Camera.transform.DORotate(new Vector3(0, 0, -69), 0.1f).SetLoops(2, LoopType.Yoyo));
            float scale = 0;
            float gaussian = 0;
            // The overlay closes: Gaussian 0→1 in 1 s and BlackScale 0→2 in 4 s. The 4 s sequence
            // sets `waiting` only when both are done.
            DOTween.Sequence()
                .Append(DOTween.To(() => gaussian, num => gaussian = num, 1, 1).SetEase(Ease.OutCubic))
                .Join(DOTween.To(() => scale, num => scale = num, 2, 4).SetEase(Ease.OutCubic))
                .OnUpdate(() =>
                {
                    player.OpenEyePanel.GetComponent<RawImage>().material.SetFloat("BlackScale", scale);
                    player.GaussianPanel.GetComponent<RawImage>().material.SetFloat("GaussianScale", gaussian);
                })
                .OnComplete(() =>
                {
                    player.waiting = true;
                });
        }
        if (this.type == ActionType.Dash)
        {
            AudioPlaySE.instance.PlayOnce(SEType.Dash);
            player.waiting = true;
        }
        if (this.type == ActionType.WalkStart)
        {
            AudioPlaySE.instance.PlayStart(SEType.Walk);
            player.waiting = true;
        }
        if (this.type == ActionType.WalkStop)
        {
            AudioPlaySE.instance.PlayStop(SEType.Walk);
            player.waiting = true;
        }
        if (this.type == ActionType.DoorGacha)
        {
            AudioPlaySE.instance.PlayOnce(SEType.DoorGacha);
            // The second door sound is delayed 1 s by the sequence, but `waiting` is set at once,
            // so the story does not wait for it.
            DOTween.Sequence()
            .AppendCallback(() => { AudioPlaySE.instance.PlayOnce(SEType.DoorBan); })
            .SetDelay(1)
            ;
            player.waiting = true;
        }
        // Runs for every type, so a skipped `FlagMessage` or a constructor flag reaches the player
        // even when no branch matched.
        player.gonext = gonext;
    }
    /// <summary>
    /// Second half of a `Select`: `i` is the chosen index and must be a valid row of `messages`.
    /// The panel is hidden for any type, but only a `Select` inserts the branch.
    /// </summary>
    public void doAction(Player player,int i)
    {
        player.select_panel.SetActive(false);
        if(type == ActionType.Select)
        {
            // Inserts in order at `player.point`, `point + 1`, and so on, ahead of what was there.
            // For example, with `point` 5 and row i = [a, b, null], a goes to 5 and b to 6. Each
            // becomes a plain `Message` action with `gonext` false. `nextAction` then resumes the
            // sequence.
            for (int j = 0; j < messages.GetLength(1) && messages[i, j] != null; j++)
            {
                player.actions.Insert(player.point+j, new MyAction(messages[i, j]));
            }
            player.nextAction();
        }
    }
}
