// Stand-in for Book Curl Pro's automatic page flipper: turns the BookPro on the same GameObject one paper at a time.
using UnityEngine;

namespace BookCurlPro
{
    public class AutoFlip : MonoBehaviour
    {
        [SerializeField] private float pageFlipTime = 0.5f;

        public void FlipRightPage()
        {
            GetComponent<BookPro>().TurnRight();
        }

        public void FlipLeftPage()
        {
            GetComponent<BookPro>().TurnLeft(pageFlipTime);
        }
    }
}
