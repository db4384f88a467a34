/*
 * Reveals a set of images one after another. It shows the panel, makes every image transparent,
 * fades each one in over 1 s with 1 s between starts, then waits 2 s, runs the callback and hides
 * the panel. Three images take 5 s in total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class IllustrationItem : MonoBehaviour
    {
        [SerializeField] private List<Image> images;
        [SerializeField] private CanvasGroup panel;
        
        public void PlayIllustrationAnimation(Action action)
        {
            StartCoroutine(IllustrationAnimation(action));
        }
        
        private IEnumerator IllustrationAnimation(Action action)
        {
            panel.alpha = 1;
            var color = Color.white;
            color.a = 0f;
            images.ForEach(image => image.color = color);
            for (int imageNumber = 0; imageNumber < images.Count; imageNumber++)
            {
                StartCoroutine(Utils.FadeFromTo(0f, 1f, images[imageNumber], 1f));
                yield return new WaitForSeconds(1f);
            }
            yield return new WaitForSeconds(2f);
            // The callback runs before the panel is hidden.
            action?.Invoke();
            panel.alpha = 0;
        }
    }
}
