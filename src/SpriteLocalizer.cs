/*
 * Sets sprites per language from Resources/UI/Icons/LocalizedImage/<key>_<language>. It subscribes
 * in Awake and refreshes on enable and after every language load.
 */
using UnityEngine;

public class SpriteLocalizer : MonoBehaviour, ILocalizable
{
    public SpriteRenderer[] TargetSprite;
    public string[] TargetKeys = new string[1];

    public bool SelfTarget = true;

    void Awake()
    {
        LocalizationManager.Instance.Subscribe(this);

        if (SelfTarget)
        {
            TargetSprite = new SpriteRenderer[1];
            TargetSprite[0] = GetComponent<SpriteRenderer>();
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        LocalizationManager.Instance.UnSubscribe(this);
    }

	public void Refresh()
    {
        // Renderers and keys pair by index. If the lengths differ, nothing is changed.
        if(TargetSprite.Length != TargetKeys.Length)
        {
            return;
        }

        for(int i=0; i<TargetSprite.Length; ++i)
        {
            // If no resource exists, Resources.Load returns null, which clears the sprite.
            TargetSprite[i].sprite = Resources.Load<Sprite>("UI/Icons/LocalizedImage/" + TargetKeys[i] + "_" + LocalizationManager.Instance.GetCurrentLanguage());            
        }
    }
}
