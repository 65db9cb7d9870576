// Stand-in for Book Curl Pro's book: keeps which paper is open and turns papers within the flipping range; draws no pages.
using UnityEngine;

namespace BookCurlPro
{
    public class BookPro : MonoBehaviour
    {
        public int currentPaper;
        public int StartFlippingPaper;
        public int EndFlippingPaper;

        private bool flippingLeft;
        private float flipTimeLeft;

        public void Start()
        {
            flippingLeft = false;
        }

        // A paper turned to the right is counted as soon as the turn starts.
        internal void TurnRight()
        {
            if (flippingLeft || currentPaper + 1 > EndFlippingPaper)
            {
                return;
            }
            currentPaper++;
        }

        // A paper turned back to the left is counted when the turn ends.
        internal void TurnLeft(float seconds)
        {
            if (flippingLeft || currentPaper - 1 < StartFlippingPaper)
            {
                return;
            }
            flippingLeft = true;
            flipTimeLeft = seconds;
        }

        private void Update()
        {
            if (!flippingLeft)
            {
                return;
            }
            flipTimeLeft -= Time.unscaledDeltaTime;
            if (flipTimeLeft <= 0f)
            {
                flippingLeft = false;
                currentPaper--;
            }
        }
    }
}
