/*
 * Gives items hover feedback: they grow from 0.8 to full size while hovered, shrink back after,
 * and show one shared name label once fully enlarged. Update is a small state machine in which
 * _isScaling is raised and then cleared by Wait after 0.25, while _time drives the Lerp. The label
 * and its active flag are static, so only one label exists for all items.
 */
using System.Collections;
using Gameplay.GameText;
using UnityEngine;

namespace Gameplay.Inventory
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class ItemBase : MonoBehaviour
    {
        public int NameId;

        private Vector2 _startScale;

        private const float Speed = 4;
        private float _time;
        protected bool IsMouseOver;

        private bool _isScaled;
        private bool _isScaling;

        // shared item label for all items
        private static ItemLabel _itemLabel;
        private static bool _isItemLabelActive;
        

        private void OnEnable()
        {
            // A re-enabled item starts small with no stale hover or scaling state.
            _isScaling = false;
            IsMouseOver = false;
            _isScaled = false;
            _time = 0;
            transform.localScale = new Vector2(0.8f, 0.8f); // item default size
        }

        public virtual void Start()
        {
            _startScale = new Vector2(0.8f, 0.8f);
        }

        protected virtual void Update()
        {
            // The label appears only once the item is fully enlarged, and the static flag keeps it
            // from being repositioned every frame until HideLabel clears it.
            if (IsMouseOver && _isScaled && !_isItemLabelActive)
            {
                ShowLabel();
                _isItemLabelActive = true;
            }

            if (IsMouseOver && !_isScaling && !_isScaled)
            {
                _isScaling = true;
                StartCoroutine(Wait(0.25f));
            }
            else if (!IsMouseOver && !_isScaling && _isScaled)
            {
                _isScaling = true;
                StartCoroutine(Wait(0.25f));
            }
            else if (_isScaling && !_isScaled)
            {
                // _time grows by four times the frame time, so the Lerp reaches full size in about
                // 0.25, matching the Wait started alongside it.
                _time += Time.deltaTime * Speed;
                transform.localScale = Vector2.Lerp(_startScale, Vector2.one, _time);
                if (_time >= 1)
                {
                    _isScaled = true;
                    _time = 0;
                }
            }
            else if (_isScaling && _isScaled)
            {
                _time += Time.deltaTime * Speed;
                transform.localScale = Vector2.Lerp(Vector2.one, _startScale, _time);
                if (_time >= 1)
                {
                    _isScaled = false;
                    _time = 0;
                }
            }
        }

        public virtual void OnMouseExit()
        {
            IsMouseOver = false;
            HideLabel();
        }

        public virtual void OnMouseEnter()
        {
            IsMouseOver = true;
            GameManager.PlayUISound(UISound.ItemHighlight);
        }

        public IEnumerator Wait(float t)
        {
            yield return new WaitForSeconds(t);
            _isScaling = false;
        }

        /// <summary>
        /// The label is created once from the inventory's ItemLabel prefab, then placed 1 unit
        /// above whichever item is hovered and given that item's NameId.
        /// </summary>
        private void ShowLabel()
        {
            if (!_itemLabel)
                _itemLabel = Instantiate(GameManager.Inventory.ItemLabel);
            
            _itemLabel.transform.localPosition = new Vector2(transform.position.x, transform.position.y + 1f);
            _itemLabel.Init(NameId);
            if (!_itemLabel.gameObject.activeSelf) _itemLabel.gameObject.SetActive(true);
        }

        private void HideLabel()
        {
            if (!_itemLabel) return;
            // Clearing the shared flag lets the next hovered item show the label again.
            _itemLabel.gameObject.SetActive(false);
            _isItemLabelActive = false;
        }
    }
}
