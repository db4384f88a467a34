using UnityEngine;

namespace Gameplay.Button
{
    /// <summary>
    /// Adds a TextMesh whose colour follows the button state. When IsScaledText is set, the text
    /// also grows to 1.1 scale while hovered and shrinks back afterwards. Update acts as a small
    /// state machine: hovering sets _isScaling, and while growing or shrinking it steps _t by 0.1
    /// per frame and lerps the scale. A step ends once _t passes 1, about 11 frames, so the speed
    /// depends on frame rate. After that, the next frame reacts to the current hover.
    /// </summary>
    public class ButtonText : ButtonEvent
    {
        public Color IdleColor = Color.blue;
        public Color SelectColor = Color.white;
        public Color PushColor = Color.black;
        public TextMesh Text;
        public bool IsScaledText;

        private bool _isOn;
        private bool _isScaled;
        private bool _isScaling;
        private float _t;

        private void Update()
        {
            if (!IsScaledText)
            {
                return;
            }

            if (_isScaling && !_isScaled)
            {
                float a = Mathf.Lerp(1f, 1.1f, _t);
                Text.transform.localScale = new Vector3(a, a, 1);

                if (_t > 1f)
                {
                    _isScaled = true;
                    _t = 0f;
                }

                _t += 0.1f;
                return;
            }
            else if (!_isScaling && _isScaled)
            {
                float a = Mathf.Lerp(1.1f, 1f, _t);
                Text.transform.localScale = new Vector3(a, a, 1);

                if (_t > 1f)
                {
                    _isScaled = false;
                    _t = 0f;
                }

                _t += 0.1f;
                return;
            }

            if (_isOn && !_isScaled && !_isScaling)
                _isScaling = true;
            if (!_isOn && _isScaled)
                _isScaling = false;
        }

        /// <summary>
        /// This hides the base OnEnable, so base.OnEnable must be called to keep the sprite reset.
        /// </summary>
        private void OnEnable()
        {
            base.OnEnable();
            Text.color = IdleColor;
            Text.transform.localScale = new Vector3(1, 1, 1);
        }

        private void OnMouseEnter()
        {
            // Calls base so the sprite swap and hover sound still happen.
            base.OnMouseEnter();
            _isOn = true;
            if (!IsPushed)
                Text.color = SelectColor;
        }

        private void OnMouseExit()
        {
            base.OnMouseExit();
            _isOn = false;
            if (!IsPushed)
                Text.color = IdleColor;
        }
        
        /// <summary>
        /// Pushed takes priority over hovered, and hovered over idle.
        /// </summary>
        protected override void OnMouseDownUp()
        {
            base.OnMouseDownUp();
            if (IsPushed)
                Text.color = PushColor;
            else if (_isOn)
                Text.color = SelectColor;
            else
                Text.color = IdleColor;
        }
    }
}
