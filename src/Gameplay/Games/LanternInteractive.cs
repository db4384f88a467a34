using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games {
    /// <summary>
    ///Класс содержит логику работы фонаря, который позволяет последовательно включать фонари и проверять на условие окончания 
    /// </summary>
    public class LanternInteractive : MonoBehaviour {
        //массив GameObject фонарей
        public GameObject[] scrollItemList;
        //массив spriteRenderer с лучами
        public SpriteRenderer[] rayList;
        /// <summary>
        /// Invoked once every lantern is inactive or destroyed.
        /// </summary>
        public UnityEvent onCompleteEvent;
        
        // индекс, который будет использоваться для определения текущего активного фонаря
        private short _index = -1;

        /// <summary>
        ///Метод, который переключает состояния фонарей.
        ///Прокручивает список фонарей scrollItemList,
        ///у которых компоненты BoxCollider2D и SpriteRenderer включаются/выключаются.
        ///Если все фонари являются неактивными, то вызывается onCompleteEvent
        /// </summary>
        public void Scroll() {
            GameManager.PlaySound(ChapterOneSound.ПереключениеСостоянийФонаряНаКрыше);
            var isSelectNewItem = false;
            var nullItemCount = 0;
            
            // если индекс больше длины массива scrollitem - 1, то
            if (_index >= scrollItemList.Length - 1) {
                //индекс становится -1
                _index = -1;
            }
            //цикл с параметрами счетчика c и увеличением на 1
            for (var c = 0; c < scrollItemList.Length; c++) {
                // если scrollitem null или неактивен
                if (scrollItemList[c] == null || !scrollItemList[c].activeSelf) {
                    // rayList must be at least as long as scrollItemList, since it is indexed by
                    // the same c.
                    nullItemCount++;
                    // спрайты лучей делаем неактивными
                    rayList[c].enabled = false;
                    // переходим в следующую итерацию
                    continue;
                }
                // если не выбран новый scrollitem и с > index
                if (!isSelectNewItem && c > _index) {
                    // (BoxCollider2D)enabled = true
                    scrollItemList[c].GetComponent<BoxCollider2D>().enabled = true;
                    //SpriteRenderer enabled = true
                    scrollItemList[c].GetComponent<SpriteRenderer>().enabled = true;
                    //выбран новый scrollitem
                    isSelectNewItem = true;
                    // индекс приравниваем к с
                    _index = (short) c;
                    // массив с лучами enabled = true
                    rayList[c].enabled = true;
                    // переходим в следующую итерацию
                    continue; // move on to next it.
                }
                // (BoxCollider2D) enabled = false
                scrollItemList[c].GetComponent<BoxCollider2D>().enabled = false;
                // (SpriteRenderer) enabled = false
                scrollItemList[c].GetComponent<SpriteRenderer>().enabled = false;
                // массив Spriterenderer с лучами enabled = false
                rayList[c].enabled = false;
            }
            // если фонарей не осталось, то запуск события onCompleteEvent и выход из метода
            if (nullItemCount >= scrollItemList.Length) {
                // Return before recursing: with nothing active, the recursive call could never
                // select anything and would never end.
                onCompleteEvent?.Invoke();
                return;
            }
            // если не выбран новый элемент скрола
            if (!isSelectNewItem) {
                // индекс присваиваем -1
                _index = -1;
                //рекурсивно вызываем метод Scroll
                Scroll();
            }
        }
    }
}
