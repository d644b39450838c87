/*
 * Persistent object that subscribes tips at Start. It subscribes again, checked about once a
 * second in Update, whenever Utils.GetTimeStamp(true) is more than 60 past
 * PsNoticeReminders.tipTime.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{
public class psnotice : MonoBehaviour
{

    float lastTime;
    float currTime;
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
     
    }

    // Use this for initialization
    void Start ()
    {
        lastTime = Time.time;

        CheckSubscribe();
        
    }

    public void CheckSubscribe()
    {
        PsNoticeReminders.SubscribeTips();
    }

    public void subscribeCoroutine()
    {
        if (Utils.GetTimeStamp(true) - PsNoticeReminders.tipTime > (60)) {
            PsNoticeReminders.SubscribeTips();
        }
    }

    // Update is called once per frame
    void Update () {
        currTime = Time.time;
        if (currTime-lastTime >= 1)
        {
            subscribeCoroutine();
            // Reset to this frame's time rather than lastTime + 1, so a check at 1.02 s makes the
            // next one due at 2.02 s.
            lastTime = currTime;
        }
	}
}
}
