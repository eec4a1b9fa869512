/*
 * Maps named UI and card effect slots to AudioClips and plays them through the shared
 * ATSoundManager instance. Because the class is Serializable, an instance can sit as a field on a
 * Unity component, and the inspector can then fill commonAudioSource and the clip fields. A caller
 * passes an ESoundEffect, GetAudioClip picks the matching field, and the result goes to
 * ATSoundManager.PlaySound along with either commonAudioSource or a source the caller supplies.
 * The private helpers put commonAudioSource in place of a null source before delegating.
 */
using UnityEngine;

[System.Serializable]
public class PlaySoundManager
{
    /// <summary>
    /// Default source for the overloads that take no source. When it is busy, ATSoundManager plays
    /// the effect on a temporary object instead of cutting it off.
    /// </summary>
    public AudioSource commonAudioSource;

#pragma warning disable 0649

    //Sound clips go here
    public AudioClip card_battle_vs;
    /// <summary>
    /// Each clip field is filled in the inspector; a field left empty makes its effect silent.
    /// </summary>
    public AudioClip generic_swipe;
    public AudioClip generic_tap_held;
    public AudioClip packs_card_to_inventory;
    public AudioClip store_card_flip;
    public AudioClip level_Up;
    public AudioClip tab_tap;
    public AudioClip button_tap;
    public AudioClip claim_Reward;
    public AudioClip trade_card_select;
    public AudioClip leftmenu_Popup;
    public AudioClip generic_popup;
    public AudioClip generic_tab_2;
    public AudioClip card_Popup;
    public AudioClip trade_card_deSelect;
    public AudioClip achievementClaim;
    public AudioClip coins_Purchase;
    public AudioClip pack_Purchase;
    public AudioClip screen_Transition;
    public AudioClip box_Opening;
    public AudioClip special_Card;
    public AudioClip casebreakerLive;
    public AudioClip claim_Coins;
    public AudioClip swipe_Tutorials;
    public AudioClip filter_Open;
    public AudioClip filter_Close;
    public AudioClip trade_SlideUp;
    public AudioClip vip_Transition;
    public AudioClip home_launch;
    public AudioClip swipe_cards_album;
    public AudioClip baseCard_highlight;
    public AudioClip insertCard_highlight;
    public AudioClip user_highlight;
    public AudioClip card_add_to_player;

    public AudioClip card_movement;

    public AudioClip card_scroll;
    public AudioClip user_scroll;

    // Epic Sounds
    public AudioClip cards_reveal;
    public AudioClip cards_travel;
    public AudioClip caseBreaker_open;
    public AudioClip caseBreaker_completed;
    public AudioClip comboClip;
    public AudioClip bounceEffect;

    public AudioClip tap_Box;
    public AudioClip tap_Pack;

    //customized effect
    public AudioClip cardCollect;
    public AudioClip cardFall;
    public AudioClip cardLevitate;
    public AudioClip cardToSlot;
    public AudioClip cardCaptureError;

#pragma warning restore 0649

    /// <summary>
    /// Cached reference to the shared manager; it is the same object that ATSoundManager.Instance
    /// returns in the public methods.
    /// </summary>
    ATSoundManager soundManager;

    /// <summary>
    /// Reading Instance here creates the shared manager if it does not exist yet.
    /// </summary>
    public PlaySoundManager()
    {
        soundManager = ATSoundManager.Instance;
    }

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="effect">Effect.</param>
	public void PlaySound(ESoundEffect effect)
    {
        // Unassigned clip fields and unmapped effects both give null, which ATSoundManager treats
        // as a silent no-op. The effect is heard only while the Sound preference is 1.
        var clip = GetAudioClip(effect);
        ATSoundManager.Instance.PlaySound(commonAudioSource, clip);
    }

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="audioSource">Audio source.</param>
    /// <param name="effect">Effect.</param>
	public void PlaySound(AudioSource audioSource, ESoundEffect effect)
    {
        // A null audioSource is passed on as is, so ATSoundManager creates a temporary object for
        // it rather than using commonAudioSource; the private helpers below substitute the shared
        // source instead.
        var clip = GetAudioClip(effect);
        ATSoundManager.Instance.PlaySound(audioSource, clip);
    }

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="clip">Audio clip.</param>
    public void PlaySound(AudioClip clip)
    {
        // Plays any clip on the shared source, without going through the effect mapping.
        ATSoundManager.Instance.PlaySound(commonAudioSource, clip);
    }

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="audioSource">Audio source.</param>
    /// <param name="clip">Audio clip.</param>
    public void PlaySound(AudioSource audioSource, AudioClip clip)
    {
        // With two arguments, C# picks this public method over the private four-parameter one,
        // because overload resolution prefers candidates that need no default values.
        ATSoundManager.Instance.PlaySound(audioSource, clip);
    }

    /// <summary>
    /// Plays the sound.
    /// </summary>
    /// <param name="audioSource">Audio source.</param>
    /// <param name="audioClip">Audio clip.</param>
    /// <param name="isLoop">If set to <c>true</c> loop.</param>
    /// <param name="delay">Delay.</param>
    private AudioSource PlaySound(AudioSource audioSource, AudioClip audioClip, bool isLoop = false, float delay = 0)
    {
        // Substitutes the shared source for null. The returned source may still be a temporary
        // one, created because the source was busy or a loop was requested.
        if (audioSource == null)
        {
            audioSource = commonAudioSource;
        }

        return soundManager.PlaySound(audioSource, audioClip, isLoop, delay);
    }

    /// <summary>
    /// Key-based playback; keys name assets under the Sounds folder inside Resources, cached or not
    /// according to cacheClip.
    /// </summary>
    private void PlaySound(AudioSource audioSource, string key, bool cacheClip = false, bool isLoop = false)
    {
        if (audioSource == null)
        {
            audioSource = commonAudioSource;
        }

        soundManager.PlaySound(audioSource, key, cacheClip, isLoop);
    }

    /// <summary>
    /// Delay variant of the key-based helper; the delay reaches AudioSource.PlayDelayed.
    /// </summary>
    private void PlaySound(AudioSource audioSource, string key, float delay, bool cacheClip = false, bool isLoop = false)
    {
        if (audioSource == null)
        {
            audioSource = commonAudioSource;
        }

        soundManager.PlaySound(audioSource, key, delay, cacheClip, isLoop);
    }

    /// <summary>
    /// Since commonAudioSource replaces null, music started here loops on the shared effect source
    /// unless another source is given, and that source then enters the music tracking lists.
    /// </summary>
    private void PlayMusic(AudioSource audioSource, string key, bool cacheClip = false)
    {
        if (audioSource == null)
        {
            audioSource = commonAudioSource;
        }

        soundManager.PlayMusic(audioSource, key, cacheClip);
    }

    /// <summary>
    /// Same null substitution for a clip already in hand; the clip is not cached or looked up by
    /// key.
    /// </summary>
    private void PlayMusic(AudioSource audioSource, AudioClip audioClip)
    {
        if (audioSource == null)
        {
            audioSource = commonAudioSource;
        }

        soundManager.PlayMusic(audioSource, audioClip);
    }

    /// <summary>
    /// Switch from enum value to clip field. Values without a case fall to default and return null.
    /// Most cases read the field of the same name, but cardError reads cardCaptureError and
    /// caseBreakerLive reads casebreakerLive.
    /// </summary>
    AudioClip GetAudioClip(ESoundEffect clipType)
    {
        AudioClip selectedClip = null;

        switch (clipType)
        {
            case ESoundEffect.card_battle_vs:
                selectedClip = card_battle_vs;
                break;

            case ESoundEffect.generic_swipe:
                selectedClip = generic_swipe;
                break;

            case ESoundEffect.generic_tap_held:
                selectedClip = generic_tap_held;
                break;

            case ESoundEffect.packs_card_to_inventory:
                selectedClip = packs_card_to_inventory;
                break;

            case ESoundEffect.store_card_flip:
                selectedClip = store_card_flip;
                break;

            case ESoundEffect.level_Up:
                selectedClip = level_Up;
                break;

            case ESoundEffect.button_tap:
                selectedClip = button_tap;
                break;

            case ESoundEffect.claim_Reward:
                selectedClip = claim_Reward;
                break;

            case ESoundEffect.tab_tap:
                selectedClip = tab_tap;
                break;

            case ESoundEffect.trade_card_select:
                selectedClip = trade_card_select;
                break;


            case ESoundEffect.home_launch:
                selectedClip = home_launch;
                break;

            case ESoundEffect.swipe_cards_album:
                selectedClip = swipe_cards_album;
                break;

            case ESoundEffect.leftmenu_Popup:
                selectedClip = leftmenu_Popup;
                break;

            case ESoundEffect.generic_tab_2:
                selectedClip = generic_tab_2;
                break;


            case ESoundEffect.generic_popup:
                selectedClip = generic_popup;
                break;

            case ESoundEffect.card_Popup:
                selectedClip = card_Popup;
                break;

            case ESoundEffect.pack_Purchase:
                selectedClip = pack_Purchase;
                break;

            case ESoundEffect.coins_Purchase:
                selectedClip = coins_Purchase;
                break;

            case ESoundEffect.screen_Transition:
                selectedClip = screen_Transition;
                break;

            case ESoundEffect.box_Opening:
                selectedClip = box_Opening;
                break;

            case ESoundEffect.trade_card_deSelect:
                selectedClip = trade_card_deSelect;
                break;

            case ESoundEffect.special_Card:
                selectedClip = special_Card;
                break;

            case ESoundEffect.caseBreakerLive:
                selectedClip = casebreakerLive;
                break;

            case ESoundEffect.baseCard_highlight:
                selectedClip = baseCard_highlight;
                break;

            case ESoundEffect.insertCard_highlight:
                selectedClip = insertCard_highlight;
                break;

            case ESoundEffect.user_highlight:
                selectedClip = user_highlight;
                break;

            case ESoundEffect.card_scroll:
                selectedClip = card_scroll;
                break;

            case ESoundEffect.user_scroll:
                selectedClip = user_scroll;
                break;

            case ESoundEffect.cards_reveal:
                selectedClip = cards_reveal;
                break;

            case ESoundEffect.cards_travel:
                selectedClip = cards_travel;
                break;

            case ESoundEffect.caseBreaker_open:
                selectedClip = caseBreaker_open;
                break;

            case ESoundEffect.caseBreaker_completed:
                selectedClip = caseBreaker_completed;
                break;

            case ESoundEffect.bounceEffect:
                selectedClip = bounceEffect;
                break;

            case ESoundEffect.card_add_to_player:
                selectedClip = card_add_to_player;
                break;

            case ESoundEffect.card_movement:
                selectedClip = card_movement;
                break;

            case ESoundEffect.claim_Coins:
                selectedClip = claim_Coins;
                break;

            case ESoundEffect.tap_Box:
                selectedClip = tap_Box;
                break;

            case ESoundEffect.tap_Pack:
                selectedClip = tap_Pack;
                break;

            case ESoundEffect.swipe_Tutorials:
                selectedClip = swipe_Tutorials;
                break;

            case ESoundEffect.filter_Open:
                selectedClip = filter_Open;
                break;

            case ESoundEffect.filter_Close:
                selectedClip = filter_Close;
                break;

            case ESoundEffect.trade_SlideUp:
                selectedClip = trade_SlideUp;
                break;

            case ESoundEffect.vip_Transition:
                selectedClip = vip_Transition;
                break;

            case ESoundEffect.achievementClaim:
                selectedClip = achievementClaim;
                break;


            case ESoundEffect.cardCollect:
                selectedClip = cardCollect;
                break;

            case ESoundEffect.cardFall:
                selectedClip = cardCollect;
                break;

            case ESoundEffect.cardLevitate:
                selectedClip = cardLevitate;
                break;

            case ESoundEffect.cardToSlot:
                selectedClip = cardToSlot;
                break;

            case ESoundEffect.cardError:
                selectedClip = cardCaptureError;
                break;
            case ESoundEffect.comboClip:
                selectedClip = comboClip;
                break;

            default:
                break;
        }

        return selectedClip;
    }
}
