/*
 * Shows the hero sprite at mainImageId from a list that is shuffled once per run. The list is
 * static, so every instance shares one order and different ids give different heroes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class BaseMenuView : MonoBehaviour
    {
        [SerializeField] private int mainImageId;
        [SerializeField] private List<Sprite> heroes;
        [SerializeField] private Image mainImage;
        
        private static List<Sprite> sortedHeroes;
        
        private void Start()
        {
            if (sortedHeroes == null)
            {
                // Sorting by fresh random Guids gives a random order.
                sortedHeroes = heroes.OrderBy(a => Guid.NewGuid()).ToList();
            }
            mainImage.sprite = sortedHeroes[mainImageId];
        }

        public void HideCanvasGroup(CanvasGroup group)
        {
            group.blocksRaycasts = false;
            StartCoroutine(Utils.FadeCanvasGroup(false, group, 10f));
        }
    }
}
