/*
 * On a full click, raises the EventManager event named by TriggeredType's enum name.
 */
using Gameplay.Logic;

namespace Gameplay.Button
{
    public class ButtonTrigger : ButtonSprite
    {
        public MyEventType TriggeredType;

        public void OnMouseUpAsButton()
        {
            EventManager.TriggerEvent(TriggeredType.ToString());
        }
    }
}
