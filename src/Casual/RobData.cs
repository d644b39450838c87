/*
 * Holds robbing-related state in one lazily created shared instance: counters, three lists of
 * sufferersData entries and a success flag whose setter notifies static subscribers. Callers
 * register with Subscribe before robStatus is assigned to hear its changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Casual
{
    public class RobData
    {
        private static RobData _instance;
        /// <summary>
        /// Static, so callbacks are kept apart from any instance and shared by all.
        /// </summary>
        private static System.Action onRobStatus;
        private bool success;
        public int robTimes { get; set; }
        public int refreshTime { get; set; }
        public int successTimes { get; set; }
        /// <summary>
        /// Every assignment fires the callbacks, even when the new value equals the old one.
        /// </summary>
        public bool robStatus
        {
            get
            {
                return success;
            }
            set
            {
                success = value;
                OnRobStatusChange();
            }
        }

        public List<sufferersData> sufferersArray = new List<sufferersData>();

        public List<sufferersData> robRecord = new List<sufferersData>();

        public List<sufferersData> robedRecord = new List<sufferersData>();


        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static RobData GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RobData();
            }

            return _instance;
        }

        public static void Subscribe(System.Action callback)
        {
            onRobStatus += callback;
        }
        public static void Unsubscribe(System.Action callback)
        {
            if (onRobStatus != null)
            {
                onRobStatus -= callback;
            }
        }
        private void OnRobStatusChange()
        {
            onRobStatus?.Invoke();
        }
    }
}
