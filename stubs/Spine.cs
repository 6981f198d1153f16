// Stand-in for the Spine runtime (Spine.Unity): an animated character whose speed the game sets.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1;
    }
}
