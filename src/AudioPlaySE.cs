/*
 * Keeps one persistent audio object that plays one-shot sound effects and looping effects or music
 * for the whole game. The first instance to wake claims the static instance, keeps its own
 * AudioSource for effects and adds two looping sources, one for music and one shared by rain and
 * walking; later copies destroy themselves. Callers pass an SEType to PlayOnce, PlayStart or
 * PlayStop, and Update reapplies the static SEVolume and BGMVolume every frame.
 */
using UnityEngine;

public class AudioPlaySE : MonoBehaviour
{
    /// <summary>
    /// Static levels shared across scenes, written by Gmanager's slider handlers and read by
    /// Update.
    /// </summary>
    public static float SEVolume = 0.5f, BGMVolume = 0.5f;

    public static AudioPlaySE instance = null;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // se reuses an AudioSource that must already sit on this GameObject, while the music
            // and rain sources are created here.
            se = GetComponent<AudioSource>();
            bgm = gameObject.AddComponent<AudioSource>();
            bgm.loop = true;
            rain = gameObject.AddComponent<AudioSource>();
            rain.loop = true;
            // Later copies, such as one in a scene loaded again, reach the else branch and are
            // destroyed, so only the first survives.
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    private void Update()
    {
        // Every frame the effect and rain sources get 70 percent of SEVolume and music 70 percent
        // of BGMVolume, so a level of 0.5 becomes 0.35.
        se.volume = SEVolume * 0.7f;
        rain.volume = SEVolume * 0.7f;
        bgm.volume = BGMVolume * 0.7f;
    }

    //単発のSE
    public void PlayOnce(SEType type)
    {
        // Update rescales the source on its next run, so this full SEVolume level lasts only until
        // then.
        se.volume = SEVolume;
        switch (type)
        {
            case SEType.Shot: se.PlayOneShot(se_shot); break;
            
            case SEType.Damage: se.PlayOneShot(se_damage); break;
            case SEType.EnemyAttack: se.PlayOneShot(se_enemyattack); break;
            case SEType.Dash: se.PlayOneShot(se_dash); break;
               
            case SEType.GetItem: se.PlayOneShot(se_item); break;
            case SEType.EnterPointer: se.PlayOneShot(se_enterpointer); break;
            case SEType.Click: se.PlayOneShot(se_click); break;
            case SEType.Buy: se.PlayOneShot(se_buy); break;
            case SEType.Talk: se.PlayOneShot(se_talk); break;
            case SEType.Sleep: se.PlayOneShot(se_buy); break;
            case SEType.Work: se.PlayOneShot(se_buy); break;
            case SEType.HeartBeat: se.PlayOneShot(se_heart_beat); break;
            case SEType.Typing: se.PlayOneShot(se_typing); break;
            case SEType.Punch: se.PlayOneShot(se_punch); break;
            case SEType.DoorGacha: se.PlayOneShot(se_doorgacha); break;
            case SEType.DoorBan: se.PlayOneShot(se_doorban); break;
        }
    }

    //ループのSE
    public void PlayStart(SEType type)
    {
        // Walk shares the rain source with Rain, so starting one replaces the other's clip.
        if (type == SEType.Charge) { se.clip = se_charge; se.Play(); }
        if (type == SEType.Rain) { rain.clip = se_rain; rain.Play(); }
        if (type == SEType.Walk) { rain.clip = se_walk; rain.Play(); }

        if(type == SEType.Bgm1) { bgm.clip = bgm_1; bgm.Play(); }
        if (type == SEType.Bgm2) { bgm.clip = bgm_2; bgm.Play(); }
        if (type == SEType.Bgm3) { bgm.clip = bgm_3; bgm.Play(); }
        if (type == SEType.Bgm4) { bgm.clip = bgm_4; bgm.Play(); }

    }
    public void PlayStop(SEType type)
    {
        // Because Rain and Walk use the same source, stopping either one stops whichever loop is
        // playing there.
        if (type == SEType.Charge) se.Stop();
        if (type == SEType.Rain) rain.Stop();
        if (type == SEType.Walk) rain.Stop();
        if (type == SEType.Bgm1) bgm.Stop();

    }
    
    public AudioSource se;
    public AudioSource bgm;
    public AudioSource rain;
    public AudioClip se_charge, se_shot,
          se_damage, se_enemyattack, se_dog1, se_dog2, se_dog3,
          se_item, se_enterpointer, se_click, se_buy, se_talk, se_heart_beat, se_typing, se_punch, se_rain, se_dash, se_walk,
          se_doorgacha, se_doorban;

    public AudioClip bgm_1, bgm_2, bgm_3, bgm_4;
}
