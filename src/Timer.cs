using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Generic timer, time unit = secs
/// </summary>
public class Timer : MonoBehaviour
{
    /// <summary>
    /// currenttime counts down to zero or below; totaltime keeps the starting duration.
    /// </summary>
    public float currenttime, totaltime;      //current time holds the value of seconds left
    public UnityEvent m_MyEvent;                      // used to trigger event/function on timer reset
    private bool pause;                 // used to control pause and resume
    private bool runOnBackGround;
    private System.DateTime pauseTime;
    System.TimeSpan t;
    private void Start()
    {
    }

    //use this function to start timer
    public void Starttimer(float duration, UnityAction trigger, bool _runinbackground)
    {
        // Restarting resets both times, but listeners keep adding up, so the same trigger given
        // twice fires twice.
        totaltime = currenttime = duration;
        if (m_MyEvent == null)
        {
            m_MyEvent = new UnityEvent();
        }

        if (trigger != null)
        {
            m_MyEvent.AddListener(trigger);
        }

        runOnBackGround = _runinbackground;
    }

    /// <summary>
    /// this function pause the timer between the time is elapsed
    /// </summary>
    public void Pausetime()
    {
        pause = true;
    }
    /// <summary>
    /// this function is used to play/resume the paused timer
    /// </summary>
    public void Resumetime()
    {
        pause = false;
    }
    /// <summary>
    /// For getting FormatedString
    /// </summary>
    /// <returns></returns>
    public string GetFormatedText()
    {
        // Hours show only from one hour up: 3725 s gives "01:02:05" and 125 s gives "02:05". Whole
        // days are dropped.
        t = System.TimeSpan.FromSeconds(currenttime);

        string answer;
        if (t.Hours > 0)
        {
            answer = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }
        else
        {
            answer = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }

        return answer;
    }

    private void Update()
    {
        // A zero or negative duration fires on the first frame. At zero the event fires even while
        // paused, then the timer destroys itself.
        if (currenttime > 0)
        {
            if (pause)
            {
                return;
            };
            currenttime -= Time.deltaTime;      //this decrease the seconds after every frame
        }
        else if (m_MyEvent != null)    //invoke registered function/action when currentTime reaches 0 and m_MyEvent is not empty
        {
            m_MyEvent.Invoke();     // invoke the registered function
            DestroyTime();
        }
    }

    public void DestroyTime()
    {
        if (m_MyEvent != null)
        {
            m_MyEvent.RemoveAllListeners();
            m_MyEvent = null;
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// This function create the timer
    /// </summary>
    /// <param name="duration">to how much seconds you need to keep/decrease the timer</param>
    /// <param name="trigger">a event or action which trigger when timer is finished, here you can pass the function as obj</param>
    /// <returns></returns>

    public static Timer Createtimer(float duration, UnityAction trigger, string temp = "", bool _runonBackground = false)
    {
        // Each timer gets its own object that survives scene loads; its name becomes temp, which
        // is empty by default.
        GameObject gameObject = new GameObject("timer");    //create a new timergameobject for isolation
        Timer timer = gameObject.AddComponent<Timer>();     //add the timer component to it
        DontDestroyOnLoad(gameObject);
        gameObject.name = temp;
        timer.Starttimer(duration, trigger, _runonBackground);
        return timer;           //return the timer so that we can control the time
    }

    public int GetRemainingTime()
    {
        // Returns whole seconds elapsed, not seconds left: total 60 and current 45.7 gives 14.
        int val = (int)Mathf.Abs(currenttime - totaltime);
        return val;
    }

    public void DecreaseTime(float timeinhours)
    {
        // The argument is in hours: 0.5 takes off 1800 s.
        currenttime -= (timeinhours * 60 * 60);
    }

    /// <summary>
    /// Update does not run while the app is paused, so when runOnBackGround is set the wall-clock
    /// time spent away is subtracted on resume. The Pausetime flag is not checked here.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (runOnBackGround)
        {
            if (pauseStatus)
            {
                pauseTime = System.DateTime.Now;
            }
            else if (pauseTime != default(System.DateTime))
            {
                System.TimeSpan result = System.DateTime.Now - pauseTime;
                currenttime -= (float)result.TotalSeconds;
                pauseTime = default(System.DateTime);
            }
        }
    }
}
