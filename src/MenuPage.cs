/*
 * Menu page whose objects slide and rotate between bottom and top poses as a scroll progress
 * changes. A tap in tweens them to their selected poses over one second and fades in the page's UI
 * canvas. A tap out tweens them back to the pose of the last scroll progress and fades the canvas
 * out. Scroll updates are ignored from tap-in until that fade-out ends, so they do not fight the
 * tweens.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class MenuPage : MonoBehaviour
{
    [Serializable]
    public class MoveObject
    {
        public Transform target;
        public Vector3 positionWhenTop;
        public Vector3 positionWhenBottom;
        public Vector3 positionWhenSelected;
        public bool move=true;
        public bool rotate;
        public Vector3 rotationWhenTop;
        public Vector3 rotationWhenBottom;
        public Vector3 rotationWhenSelected;
    }

    public MoveObject[] moveObject;
    private bool isSelected = false;

    public RectTransform uiCanvas;

    private void Start()
    {
        if (uiCanvas)
        {
            uiCanvas.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    /// <summary>
    /// Last scroll value applied, used by onTapOut to return objects to the pose they left.
    /// </summary>
    float lastProgress = 0;
    public void updateScrollPosition(float progress)
    {
        if (isSelected == false)
        {
            foreach (MoveObject obj in moveObject)
            {
                if(obj.move)
                obj.target.transform.localPosition = Vector3.Lerp(obj.positionWhenBottom, obj.positionWhenTop, progress);

                if(obj.rotate)
                obj.target.transform.localEulerAngles = Vector3.Lerp(obj.rotationWhenBottom, obj.rotationWhenTop, progress);
            }
            lastProgress = progress;
        }
    }

    public virtual void onTapIn()
    {
        // Sends a custom analytics event named after this page's GameObject.
        Analytics.CustomEvent("menu_in", new Dictionary<string, object>() { { "name", gameObject.name } });

        isSelected = true;
        foreach (MoveObject obj in moveObject)
        {
            if(obj.move)
            obj.target.transform.DOLocalMove(obj.positionWhenSelected, 1);

            if(obj.rotate)
            obj.target.transform.DOLocalRotate(obj.rotationWhenSelected, 1);
        }

        // Needs uiCanvas with a CanvasGroup; its alpha goes from the current value to 1 over one
        // second.
        DOTween.To(()=> uiCanvas.GetComponent<CanvasGroup>().alpha, val => uiCanvas.GetComponent<CanvasGroup>().alpha = val, 1, 1);
    }

    public virtual void onTapOut()
    {
        foreach (MoveObject obj in moveObject)
        {
            if (obj.move)
                obj.target.transform.DOLocalMove(Vector3.Lerp(obj.positionWhenBottom, obj.positionWhenTop, lastProgress), 1);

            if (obj.rotate)
                obj.target.transform.DOLocalRotate(Vector3.Lerp(obj.rotationWhenBottom, obj.rotationWhenTop, lastProgress), 1);
        }

        // isSelected clears only when the fade ends, about one second later, so scroll updates
        // resume after the return tweens.
        DOTween.To(() => uiCanvas.GetComponent<CanvasGroup>().alpha, val => uiCanvas.GetComponent<CanvasGroup>().alpha = val, 0, 1).OnComplete(()=> {
            isSelected = false;
        });
    }

    private void Update()
    {
        if (uiCanvas)
        {
            // Keeps the canvas height and matches its width to the screen's aspect: with a height
            // of 1080 on a 1920x1080 screen the width becomes 1920.
            uiCanvas.sizeDelta = new Vector2(uiCanvas.sizeDelta.y / Screen.height * Screen.width, uiCanvas.sizeDelta.y);
        }
    }
}
