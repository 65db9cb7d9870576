/*
 * Sizes image RectTransforms inside this RectTransform to draw a horizontal or vertical bar.
 * Setting Value resizes the fill image, and MinCap and MaxCap size optional cap images and bound
 * Value. Setting ProgressBarOrientation anchors the images to the start of the bar, or to the far
 * end for the max cap. OnEnable caches the RectTransforms the setters use. When UpdateAlways is
 * set, Update applies every setter each frame, in edit mode too because of ExecuteAlways.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[ExecuteAlways]
public class UIProgressBar : MonoBehaviour
{
    public enum ProgressBarDirection
    {
        Horizontal,
        Vertical
    }

    [SerializeField]
    private ProgressBarDirection progressBarOrientation;

    public Image ValueTarget
    {
        get
        {
            return valueTarget;
        }
        set
        {
            valueTarget = value;
        }
    }

    public float Value
    {
        get
        {
            return value;
        }
        set
        {
            // Clamped to the range from MinCap to 1 - MaxCap; for example, MinCap 0.1 and MaxCap
            // 0.2 turn an input of 0.95 into 0.8.
            float valToSet = Mathf.Clamp(value, MinCap, 1.0f - MaxCap);
            this.value = valToSet;

            if (progressBarOrientation == ProgressBarDirection.Horizontal)
            {
                // Fill length is the bar length minus barEndMargin, times the value, and thickness
                // is the other size minus BarSideMargin; for example, width 200, margins 2 and
                // value 0.5 give a width of 99 and a height 2 less than the bar's.
                valueCapTargetRect.sizeDelta = new Vector2((rectTransform.rect.size.x - barEndMargin) * valToSet,
                                                              rectTransform.rect.size.y - BarSideMargin);
            }
            else
            {
                valueCapTargetRect.sizeDelta = new Vector2( rectTransform.rect.size.x - BarSideMargin,
                                                           (rectTransform.rect.size.y - barEndMargin) * valToSet);
            }
        }
    }

    public float MinCap
    {
        get
        {
            return minCap;
        }
        set
        {
            // The cap is clamped to 0..1 and stored even without a target image; changing it does
            // not clamp the current Value again, which waits for the next Value set.
            float valToSet = Mathf.Clamp01(value);
            minCap = valToSet;

            if (MinCapTarget == null)
            {
                return;
            }

            if (progressBarOrientation == ProgressBarDirection.Horizontal)
            {
                // Cap images use the full bar length with no end margin; for example, width 200
                // and cap 0.1 give 20.
                minCapTargetRect.sizeDelta = new Vector2( rectTransform.rect.size.x * valToSet,
                                                          rectTransform.rect.size.y - BarSideMargin);
            }
            else
            {
                minCapTargetRect.sizeDelta = new Vector2( rectTransform.rect.size.x - BarSideMargin,
                                                          rectTransform.rect.size.y * valToSet);
            }
        }
    }

    public Image MinCapTarget
    {
        get
        {
            return minCapTarget;
        }
        set
        {
            minCapTarget = value;
        }
    }

    public float MaxCap
    {
        get
        {
            return maxCap;
        }
        set
        {
            float valToSet = Mathf.Clamp01(value);
            maxCap = valToSet;

            if (MaxCapTarget == null)
            {
                return;
            }

            if (progressBarOrientation == ProgressBarDirection.Horizontal)
            {
                // The max cap is sized the same way as the min cap, but its anchors put it at the
                // far end of the bar.
                maxCapTargetRect.sizeDelta = new Vector2(rectTransform.rect.size.x * valToSet,
                                                         rectTransform.rect.size.y - BarSideMargin);
            }
            else
            {
                maxCapTargetRect.sizeDelta = new Vector2(rectTransform.rect.size.x - BarSideMargin,
                                                         rectTransform.rect.size.y * valToSet);
            }
        }
    }

    public Image MaxCapTarget
    {
        get
        {
            return maxCapTarget;
        }
        set
        {
            maxCapTarget = value;
        }
    }

    public float BarSideMargin
    {
        get
        {
            return barSideMargin;
        }
        set
        {
            barSideMargin = value;
        }
    }

    public bool UpdateAlways
    {
        get
        {
            return updateAlways;
        }
        set
        {
            updateAlways = value;
        }
    }

    public ProgressBarDirection ProgressBarOrientation
    {
        get
        {
            return progressBarOrientation;
        }
        set
        {
            progressBarOrientation = value;

            // ValueTarget must be assigned here, while both cap images are optional.
            RectTransform rectValue = ValueTarget.GetComponent<RectTransform>();
            RectTransform rectMin   = MinCapTarget != null ? MinCapTarget.GetComponent<RectTransform>() : null;
            RectTransform rectMax = MaxCapTarget != null ? MaxCapTarget.GetComponent<RectTransform>() : null;

            if (progressBarOrientation == ProgressBarDirection.Horizontal)
            {
                // For a horizontal bar the value and min images anchor and pivot at the left
                // middle, so a larger width grows them to the right; the max image anchors at the
                // right middle and grows to the left. A vertical bar uses the bottom and top in
                // the same way.
                rectValue.anchorMax = new Vector2(0.0f,0.5f);
                rectValue.anchorMin = new Vector2(0.0f,0.5f);
                rectValue.pivot = new Vector2(0.0f, 0.5f);
                // Keeps the offset along the bar and sets the offset across the bar to zero.
                rectValue.anchoredPosition = new Vector2(rectValue.anchoredPosition.x, 0.0f);

                if (rectMin != null)
                {
                    rectMin.anchorMax = new Vector2(0.0f,0.5f);
                    rectMin.anchorMin = new Vector2(0.0f,0.5f);
                    rectMin.pivot = new Vector2(0.0f, 0.5f);
                    // The cap images take the value image's offset along the bar, not their own.
                    rectMin.anchoredPosition = new Vector2(rectValue.anchoredPosition.x, 0.0f);
                }

                if (rectMax != null)
                {
                    rectMax.anchorMax = new Vector2(1.0f,0.5f);
                    rectMax.anchorMin = new Vector2(1.0f,0.5f);
                    rectMax.pivot = new Vector2(1.0f, 0.5f);
                    rectMax.anchoredPosition = new Vector2(rectValue.anchoredPosition.x, 0.0f);
                }
            }
            else
            {
                rectValue.anchorMax = new Vector2(0.5f, 0.0f);
                rectValue.anchorMin = new Vector2(0.5f, 0.0f);
                rectValue.pivot = new Vector2(0.5f, 0.0f);
                rectValue.anchoredPosition = new Vector2(0.0f, rectValue.anchoredPosition.y);

                if (rectMin != null)
                {
                    rectMin.anchorMax = new Vector2(0.5f, 0.0f);
                    rectMin.anchorMin = new Vector2(0.5f, 0.0f);
                    rectMin.pivot = new Vector2(0.5f, 0.0f);
                    rectMin.anchoredPosition = new Vector2(0.0f, rectValue.anchoredPosition.y);
                }

                if (rectMax != null)
                {
                    rectMax.anchorMax = new Vector2(0.5f, 1.0f);
                    rectMax.anchorMin = new Vector2(0.5f, 1.0f);
                    rectMax.pivot = new Vector2(0.5f, 1.0f);
                    rectMax.anchoredPosition = new Vector2(0.0f, rectValue.anchoredPosition.y);
                }
            }
        }
    }

    /// <summary>
    /// Subtracted from the bar's thickness for the value image and both cap images.
    /// </summary>
    [SerializeField]
    private float barSideMargin = 2.0f;

    /// <summary>
    /// Subtracted from the bar's length only for the value image, not for the caps.
    /// </summary>
    [SerializeField]
    private float barEndMargin = 2.0f;

    [Space]
    [SerializeField]
    private Image valueTarget;
    /// <summary>
    /// Stored as given; only the Value setter applies the cap clamp and resizes the image.
    /// </summary>
    [Range(0, 1), SerializeField]
    private float value = 0.0f;

    [SerializeField]
    private float minCap;
    [SerializeField]
    private Image minCapTarget;

    [SerializeField]
    private float maxCap;
    [SerializeField]
    private Image maxCapTarget;

    [Space]
    [SerializeField]
    private bool updateAlways;

    /// <summary>
    /// Cached in OnEnable; the setters for Value, MinCap and MaxCap read these rects, so OnEnable
    /// has to run first.
    /// </summary>
    private RectTransform rectTransform;
    private RectTransform valueCapTargetRect;
    private RectTransform minCapTargetRect;
    private RectTransform maxCapTargetRect;

    private void OnEnable()
    {
        rectTransform = GetComponent<RectTransform>();
        minCapTargetRect = minCapTarget != null ? minCapTarget.GetComponent<RectTransform>() : null;
        maxCapTargetRect = maxCapTarget != null ? maxCapTarget.GetComponent<RectTransform>() : null;
        // valueTarget must be assigned before the component is enabled, as only the cap images are
        // checked for null here.
        valueCapTargetRect = valueTarget.GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Passing each field through its own setter pushes inspector edits into the layout;
        // nothing is applied while no value image is set.
        if (UpdateAlways)
        {
            if (ValueTarget != null)
            {
                Value = value;
                MinCap = minCap;
                MaxCap = maxCap;
                // This also re-anchors all the images every frame.
                ProgressBarOrientation = progressBarOrientation;
            }
        }
    }
}
