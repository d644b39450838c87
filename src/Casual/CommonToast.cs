/*
 * Toast message that destroys itself once the current state on Animator layer 0 passes 90 percent
 * of its normalized time, or when the app resumes from pause. Start must fetch the Animator before
 * Update reads it.
 */
using Casual;
using UnityEngine;
using UnityEngine.UI;

namespace Casual
{

    public class CommonToast : MonoBehaviour
    {
        [SerializeField]
        public Text content;

	    Animator animator;
	
	    bool isClose;

        void Awake()
        {

        }

        void Start()
        {
            animator = GetComponent<Animator>();
            isClose = false;
        }

        void Update()
        {
            var info = animator.GetCurrentAnimatorStateInfo(0);
            Debug.Log(info);
            Debug.Log(info.normalizedTime);
            // isClose keeps Close from being called again on later frames before the object is
            // actually removed.
            if (info.normalizedTime > 0.9f && !isClose)
            {
                Close();
                Debug.Log("Toast Close");
                isClose = true;
            }
        }

        public void SetText(string text)
        {
            content.text = text;
        }

        public void Close()
        {
            Destroy(gameObject);
        }

        private void OnApplicationPause(bool focus)
        {
            // Unity passes true when the app pauses; only the resume call, with false, closes the
            // toast.
            if (focus)
            {
                Debug.Log("进入后台");
            }else
            {
                Debug.Log("进入前台");
                Close();
            }
        }
    }
}
