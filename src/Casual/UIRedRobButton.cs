/*
 * Entry button for the rob feature; it is hidden when NativeDataManager's mode flag is set or when
 * the RedData balance is not positive. Clicking requests the rob list with a flag that a
 * PlayerPrefs timestamp limits to once per day.
 */
using UnityEngine;

namespace Casual
{
    public class UIRedRobButton : MonoBehaviour
    {
        // Start is called before the first frame update
        public void Start()
        {
            if (NativeDataManager.GetInstance().getIsInReview())
            {
                gameObject.SetActive(false);
                return;
            }
            setVisible();
        }

        public void setVisible()
        {
            if (RedData.GetInstance().GetRedNum() > 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void OpenRedRobMain()
        {
            bool firstFlag = false;
            System.DateTime now = System.DateTime.Now;
            long curTimestamp = ToUnixSeconds(now);
            string lastTimeString = PlayerPrefs.GetString("CasualRobUpdateTime");
            // No stored time means first use: the time is stamped but the flag stays false. With a
            // stored time, the flag is set and the stamp renewed only once more than a day has
            // passed; for example, a stamp at 10:00 lets the flag be set from 10:00:01 the next
            // day.
            if (lastTimeString != "")
            {
                System.DateTime dt = System.DateTime.Parse(lastTimeString);
                long update_time = ToUnixSeconds(dt.AddDays(1));
                if (curTimestamp > update_time)
                {
                    PlayerPrefs.SetString("CasualRobUpdateTime", now.ToString());
                    firstFlag = true;
                }
            }
            else
            {
                PlayerPrefs.SetString("CasualRobUpdateTime", now.ToString());
                firstFlag = false;
            }
            
            RobRequest.ReqRobList(true, firstFlag);
        }

        private static long ToUnixSeconds(System.DateTime time)
        {
            // 621355968000000000 is the Unix epoch in .NET ticks, and there are 10,000,000 ticks
            // per second, so this returns whole seconds since the epoch in UTC.
            return (time.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
        }
    }
}
