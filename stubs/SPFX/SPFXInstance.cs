// Stand-in for the SPFX particle-effect library: an effect counts as played one second (scaled time) after it is enabled.
using UnityEngine;

namespace SPFX
{
    public class SPFXInstance : MonoBehaviour
    {
        private const float PlayLength = 1f;

        private float playTime;

        public bool PlayEnded
        {
            get { return playTime >= PlayLength; }
        }

        private void OnEnable()
        {
            playTime = 0f;
        }

        private void Update()
        {
            playTime += Time.deltaTime;
        }
    }
}
