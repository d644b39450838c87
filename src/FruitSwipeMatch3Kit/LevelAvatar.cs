/*
 * Bobs the object up and down once StartFloatingAnimation is called.
 */
using UnityEngine;

namespace FruitSwipeMatch3Kit
{
    public class LevelAvatar : MonoBehaviour
    {
        private bool floating;
        private float runningTime;

        private void Update()
        {
            if (!floating)
            {
                return;
            }
            
            // Shifts y by at most 0.002 per frame along a sine that advances about 2 radians a
            // second; runningTime 0 and delta 0.016 give a rise of about 0.000032.
            var offset = Mathf.Sin(runningTime + Time.deltaTime);
            var p = transform.position;
            p.y += offset * 0.002f;
            transform.position = p;
            runningTime += Time.deltaTime * 2f;
        }

        public void StartFloatingAnimation()
        {
            floating = true;
        }
    }
}
