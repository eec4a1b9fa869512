/*
 * Pulses the alpha of an Image and/or a Text on the same GameObject between min and min + value,
 * keeping their RGB; Start caches whichever components exist and Update rewrites alpha every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorTween : MonoBehaviour
{
    public float value = .5f;
    public float min = .4f;
    public float speed = 1f;
    Image m;
    Text t;
    private Color c;
    private float temp;
    
        // Use this for initialization
        void Start()
    {
        if (GetComponent<Image>())
        {
            m = GetComponent<Image>();
        }

        if (GetComponent<Text>())
        {
            t = GetComponent<Text>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m != null)
        {
            c = m.color;
            // PingPong over Time.time runs 0 to value and back; with the defaults alpha swings 0.4
            // to 0.9, a full cycle taking 2·value/speed = 1 s.
            c.a = min + Mathf.PingPong(Time.time * speed, value);
            m.color = c;
        }

        if (t != null)
        {
            c = t.color;
            c.a = min + Mathf.PingPong(Time.time * speed, value);
            t.color = c;
        }
    }
}
