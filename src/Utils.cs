/*
 * Holds the game's progress in static fields and converts it to and from a GameSettings.SaveData
 * object. CreateSaveData packs the current fields, LoadSaveData replaces them from a loaded
 * object, and ClearAllData resets them for a new game. Between those calls, the Get/Set helpers
 * read and extend the key, item, state and update lists, and SetBool raises the state-change event
 * to notify listeners. The item helpers instantiate item prefabs with their collect text, restore
 * their progress from ItemSaveData, toggle their components and place them in inventory slots. The
 * remaining methods are coroutines that interpolate color, alpha, volume, position, rotation,
 * scale or camera size over time, then snap to the exact target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Gameplay.Inventory;
using Gameplay.Logic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// ReSharper disable once CheckNamespace
public static class Utils
{
    /// <summary>
    /// Время анимации элемента в инвентарь
    /// </summary>
    public const float TimeToItemFly = 1.0f;
    
    /// <summary>
    /// Номер пазла
    /// </summary>
    public static byte PuzzleNum;

    /// <summary>
    /// SteamFlag is a compile-time constant false, so any condition tested against it is fixed when
    /// the code is built.
    /// </summary>
    public const bool
        SteamFlag = false; // Переменная, хранящая флаг - работает ли игра в Steam (споявлением Steam API)
    // или в обычном режиме (без SteamAPI)
    /// <summary>
    /// Тип курсора - системный(стандартный Win) или кастомный
    /// </summary>
    public static bool IsSystemCursor;

    /// <summary>
    /// Maps the operating system language to a code: English gives "ENG", Russian and Ukrainian
    /// both give "RU", and every other language falls back to "ENG".
    /// </summary>
    public static string GetSystemLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return "ENG";

            case SystemLanguage.Russian:
                return "RU";

            case SystemLanguage.Ukrainian:
                return "RU";

            default:
                return "ENG";
        }
    }

    /// <summary>
    /// Время на авто закрытие подэкрана и перехода на шлейку, отсчитывается с момента показа подэкрана
    /// </summary>
    public static float SubAutoCloseTime = 1.50f;

    /// <summary>
    /// Z координата страницы подэкрана(для лупы и тп)
    /// </summary>
    public static float SubscreenZ = -26f;
    /// <summary>
    /// Номер текущей игровой сцены
    /// </summary>
    public static byte SceneNo = 1; //Начальная сцена - 1

    /// <summary>
    /// Номер текущей локации
    /// </summary>
    public static byte LocationNo = 1; //Первая локация в главе - 1

    /// <summary>
    /// Количество оставшихся подсказок
    /// </summary>
    public static short HintNo = 4; //Всего 3 подсказки.

    /// <summary>
    /// Значение звука
    /// </summary>
    public static float SoundVolume = 0.75f;

    /// <summary>
    /// Значение громкости музыки
    /// </summary>
    public static float MusicVolume = 0.75f;

    /// <summary>
    /// Сохраняемые массивы ачивок
    /// </summary>
    public static bool[] AchievementsSaveData = new bool[20];

    /// <summary>
    /// Сохраняемый массив для иллюстраций
    /// </summary>
    public static bool[] IllustrationsSaveData = new bool[9];
    
    /// <summary>
    /// Сохраняемый массив итогов пазлов
    /// </summary>
    public static bool[] FinishedPuzzleSaveData = new bool[12];

    /// <summary>
    /// Сохраняемые значения взятых/использованных предметов и количества способов сбора/клинков
    /// </summary>
    public static Dictionary<string, ushort> ItemSaveData = new Dictionary<string, ushort>();
    
    /// <summary>
    /// Сохраняемые значения ключей
    /// </summary>
    public static Dictionary<int, int> EventsStateData = new Dictionary<int, int>();

    /// <summary>
    /// Сохраняемый список ключей
    /// </summary>
    private static List<string> _keySaveData = new List<string>();

    /// <summary>
    /// Сохраняемый список ключей, которые обновили предметы
    /// </summary>
    private static List<string> _itemUpdateSaveData = new List<string>();
    
    /// <summary>
    /// Сохраняемые состояния спрайтов
    /// </summary>
    private static Dictionary<int, List<ushort>> _stateSaveData = new Dictionary<int, List<ushort>>();

    /// <summary>
    /// Сохраняемый список айдишников вещей-одноразовок
    /// </summary>
    private static List<int> _itemAutoSaveData = new List<int>();

    /// <summary>
    /// Создание класса сохранения и заполнение его данными
    /// </summary>
    /// <returns></returns>
    public static GameSettings.SaveData CreateSaveData()
    {
        // The saved index is clamped to at least 0 before it goes into the save, so a task index
        // of -1 is stored as 0.
        if (GameManager.AnnaCurrentTask < 0)
        {
            //не может быть отрицательным, он ищется как позиция в масиве второй главы
            GameManager.AnnaCurrentTask = 0;
        }

        // The lists, dictionaries and arrays are passed by reference, so the returned object
        // shares them with Utils and sees later changes until it is written out. Scene, location,
        // hints, volumes, cursor and puzzle number are copied as values at this moment.
        return new GameSettings.SaveData()
        {
            sceneNo = SceneNo, locationNo = LocationNo, hintNum = HintNo, soundVolume = SoundVolume,
            musicVolume = MusicVolume,
            systemCursor = IsSystemCursor,
            annaCurrentTaskIndex = GameManager.AnnaCurrentTask,
            puzzleNum = PuzzleNum,
            // Количество пазлов
            achievementsSaveData = AchievementsSaveData,
            illustrationsSaveData = IllustrationsSaveData,
            finishedPuzzleSaveData = FinishedPuzzleSaveData,
            EventsStateDate = EventsStateData,
            ItemSaveData = ItemSaveData,
            keySaveData = _keySaveData, itemUpdateSaveData = _itemUpdateSaveData,
            StateSaveData = _stateSaveData, itemAutoSaveData = _itemAutoSaveData
        };
    }

    /// <summary>
    /// Загрузка всего сейва 
    /// </summary>
    /// <param name="saveData">Класс с сохранем</param>
    public static void LoadSaveData(GameSettings.SaveData saveData)
    {
        // Every field except the hint count is taken from saveData unchanged. The collections
        // become the very instances held by saveData, replacing the current ones rather than
        // merging into them.
        SceneNo = saveData.sceneNo;
        LocationNo = saveData.locationNo;
        // The hint count is capped at 5: a stored 7 becomes 5, and a stored 3 stays 3. Values of 5
        // or less pass through unchanged.
        HintNo = saveData.hintNum > 5 ? (short) 5 : saveData.hintNum;
        PuzzleNum = saveData.puzzleNum;
        AchievementsSaveData = saveData.achievementsSaveData;
        IllustrationsSaveData = saveData.illustrationsSaveData;
        FinishedPuzzleSaveData = saveData.finishedPuzzleSaveData;
        EventsStateData = saveData.EventsStateDate;
        ItemSaveData = saveData.ItemSaveData;
        _keySaveData = saveData.keySaveData;
        _itemUpdateSaveData = saveData.itemUpdateSaveData;
        _stateSaveData = saveData.StateSaveData;
        _itemAutoSaveData = saveData.itemAutoSaveData;
    }

    /// <summary>
    /// Проверка ключа
    /// </summary>
    /// <param name="key">Ключ</param>
    /// <returns>выполнен или нет</returns>
    public static bool GetBool(string key)
    {
        // A key counts as done exactly when it is present in the list. List.Contains compares
        // strings ordinally, so case matters.
        return _keySaveData.Contains(key);
    }

    /// <summary>
    /// Установить ключ
    /// </summary>
    /// <param name="key">Ключ</param>
    /// <param name="flag">True/False - установить ключ/убрать ключ</param>
    public static void SetBool(string key, bool flag = true)
    {
        // Adding or removing a key raises the state-change event through EventManager. Setting a
        // key that already exists with flag true only logs a warning and raises nothing.
        if (_keySaveData.Contains(key))
        {
            if (!flag)
            {
                _keySaveData.Remove(key);
                EventManager.TriggerEvent(MyEventType.StateСhange.ToString());
                return;
            }

            Debug.LogWarning(new WarningException("Key : " + key + " already exist in save data!"));
            return;
        }

        // A new key is appended and listeners are notified. Each key stays in the list at most
        // once, because the branch above returns for keys that are already present.
        _keySaveData.Add(key);
        EventManager.TriggerEvent(MyEventType.StateСhange.ToString());
    }

    /// <summary>
    /// Проверка предмета
    /// </summary>
    /// <param name="key">id предмета</param>
    /// <returns>да/нет</returns>
    public static bool GetItemSaveData(int key)
    {
        // Reports whether SetItemSaveData has recorded this item id.
        return _itemAutoSaveData.Contains(key);
    }

    /// <summary>
    /// УСТАНОВИТЬ предмет
    /// </summary>
    /// <param name="key">id предмета</param>
    public static void SetItemSaveData(int key)
    {
        // The id is added only when absent, so each id appears once in the list and a repeated id
        // is ignored without any log.
        if (!_itemAutoSaveData.Contains(key))
        {
            _itemAutoSaveData.Add(key);
            return;
        }
    }

    /// <summary>
    /// Проверка ключа, который обновил предметы
    /// </summary>
    /// <param name="key">Ключ</param>
    /// <returns>да/нет</returns>
    public static bool GetUpdateItemSaveData(string key)
    {
        // True once SetItemUpdateSaveData has recorded this key.
        return _itemUpdateSaveData.Contains(key);
    }

    /// <summary>
    /// Инфомация о том, что все предметы обновлены (слешпавн и тд)
    /// </summary>
    /// <param name="key">Ключ события</param>
    public static void SetItemUpdateSaveData(string key)
    {
        // A repeated key is logged and skipped, so the list holds each key once.
        if (_itemUpdateSaveData.Contains(key))
        {
            Debug.Log("Key : " + key + " already exist in item update save data!");
            return;
        }

        _itemUpdateSaveData.Add(key);
    }

    /// <summary>
    /// Проверка состояния предмета
    /// </summary>
    /// <param name="key">id предмета</param>
    /// <returns>список состояний</returns>
    public static List<ushort> GetStateSaveData(int key)
    {
        // Returns the recorded states for the id, or null when nothing was ever stored for it, so
        // callers must check for null.
        return _stateSaveData.TryGetValue(key, out List<ushort> statesList) ? statesList : null;
    }

    /// <summary>
    /// Установка состояний предмета
    /// </summary>
    /// <param name="key">id предмета</param>
    /// <param name="state">состояние предмета</param>
    public static void SetStateSaveData(int key, ushort state)
    {
        // Each state is kept at most once per id. A new state is appended to the existing list. A
        // repeated state is reported through Debug.LogException without being thrown. The first
        // state for an id creates the list.
        if (_stateSaveData.ContainsKey(key))
        {
            if (!_stateSaveData[key].Contains(state))
            {
                _stateSaveData[key].Add(state);
                return;
            }
            Debug.LogException(new Exception("State : " + key + " already exist in state save data!"));
            return;
        }

        // The first state for an id creates a list with room for 10 entries before it needs to
        // grow.
        var list = new List<ushort>(10) {state};
        _stateSaveData.Add(key, list);
    }

    /// <summary>
    /// Включит/выключить рендерер
    /// </summary>
    /// <param name="renderer"></param>
    public static void FlipVisibility(SpriteRenderer renderer)
    {
        if (renderer == null)
                return;

        // Only an alpha of exactly 0 counts as hidden; any other alpha, even 0.01, is treated as
        // visible and made fully transparent. Both branches also reset the RGB tint to white.
        if (renderer.color.a == 0)
            Visible(renderer);
        else
            Invisible(renderer);
    }


    /// <summary>
    /// Изменить значение 
    /// </summary>
    /// <param name="renderer"></param>
    public static void Visible(SpriteRenderer renderer)
    {
        // Sets opaque white, which discards any tint or partial alpha the renderer had.
        renderer.color = Color.white;
    }
    
    /// <summary>
    /// Keeps RGB at white and drops only alpha to 0, so FlipVisibility reads the renderer back as
    /// hidden.
    /// </summary>
    public static void Invisible(SpriteRenderer renderer)
    {
        renderer.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Включит/выключить рендерер
    /// </summary>
    /// <param name="renderer"></param>
    public static void FlipRenderer(SpriteRenderer renderer)
    {
        if (renderer == null)
            return;
        
        // Toggles the renderer component itself and leaves its color untouched, unlike
        // FlipVisibility, which changes alpha.
        renderer.enabled = !renderer.enabled;
    }

    /// <summary>
    /// Активация, отключение предмета в зависимости от его места.
    /// </summary>
    /// <param name="item">Предмет</param>
    /// <param name="isActive">Флаг активности</param>
    /// <param name="activeType">Предмет в инвентаре или на карте/локации</param>
    public static void Activate(GameObject item, bool isActive, ActivationType activeType)
    {
        switch (activeType)
        {
            // Turns the item object and its collect-text object on or off together. The text is a
            // separate object, so it needs its own SetActive call.
            case ActivationType.Inventory:
                item.SetActive(isActive);
                item.GetComponent<Item>().CollectItemText.SetActive(isActive);
                break;
            // Leaves the object active and instead switches its sorting layer and its collider,
            // panel, cursor and Item scripts. While isActive is false, the item draws on the
            // OnCursorItem layer and its input components are disabled.
            case ActivationType.OnCursor:
                var sortLayer = "Item";
                //при перемещении в инвентарь или обратно устанавливает верное z, фиксит баги с открывалками
                if (!isActive)
                {
                    // Deactivating moves the sprite and its text to the OnCursorItem layer and
                    // resets local scale to 1 on x and y.
                    sortLayer = "OnCursorItem";
                    item.transform.localScale = Vector2.one;
                }

                item.GetComponent<SpriteRenderer>().sortingLayerName = sortLayer;
                item.GetComponent<BoxCollider2D>().enabled = isActive;
                item.GetComponent<InventoryPanelBase>().enabled = isActive;
                item.GetComponent<SetCursorType>().enabled = isActive;
                // The text's MeshRenderer gets the same sorting layer as the item sprite, so the
                // two always share a layer.
                item.GetComponent<Item>().CollectItemText.GetComponent<MeshRenderer>().sortingLayerName = sortLayer;
                item.GetComponent<Item>().CollectItemText.SetActive(isActive);
                item.GetComponent<Item>().enabled = isActive;
                break;
        }
    }

    /// <summary>
    /// Спавн созбираемых предметов и настройкa состояния.
    /// </summary>
    /// <param name="gObj">Item</param>
    /// <param name="load">Вызывать при загрузке</param>
    public static GameObject CreateItem(GameObject gObj, bool load = false)
    {
        // Each call instantiates both the item and a new collect-text object loaded from
        // Resources, then links the text to the Item component. The text is created at the scene
        // root, not under the item; PutItemInSlot reparents it later.
        var item = Object.Instantiate(gObj);
        //т.к. к префабам приписывается приписка clone(2), убираем её, возможно на обработку событий это не влияет, но в hierarchy оно выглядит мерзко.
        item.name = gObj.name;
        GameObject collectItemText = Object.Instantiate(Resources.Load("CollectItemText") as GameObject);
        Item itemComp = item.GetComponent<Item>();
        itemComp.CollectItemText = collectItemText;
        itemComp.ItemInfo = collectItemText.GetComponent<Collectible>();

        // With load set, ItemSaveData must already hold an entry under the prefab's name, or the
        // indexer throws KeyNotFoundException.
        if (load)
        {
            var st = (short) ItemSaveData[gObj.name];
            //при загрузке берем выделение из файла сохранений и устанавливаем положение в цикле состояний вещи
            //в add item state включает и выключает визуалку предмета в зависимости от значения.
            itemComp.StartValue = st;
            // An item whose stored progress has reached EndValue starts collected. With EndValue
            // 2, a stored 2 or 3 marks it collected and a stored 1 does not.
            if (itemComp.EndValue <= st)
            {
                itemComp.IsCollected = true;
            }
        }

        return item;
    }

    /// <summary>
    /// Спавн предметов без подключения скриптов ежа
    /// </summary>
    /// <param name="gObj">Предмет</param>
    /// <param name="position">Позиция</param>
    /// <returns></returns>
    public static GameObject CreateSimpleItem(GameObject gObj, Vector2 position)
    {
        // Makes a display-only copy at the given world position with its collider, cursor and Item
        // scripts turned off. No collect text is created for it.
        GameObject item = Object.Instantiate(gObj);
        item.transform.position = position;
        item.GetComponent<BoxCollider2D>().enabled = false;
        item.GetComponent<SetCursorType>().enabled = false;
        item.GetComponent<Item>().enabled = false;
        return item;
    }

    /// <summary>
    /// Положить предмет в слоту и вернуть, если в момент перемещения преветов в инвентарь включается текст.
    /// </summary>
    /// <param name="item">Предмет</param>
    /// <param name="slot">Слот в который следует положить предмет</param>
    public static void PutItemInSlot(GameObject item, InventorySlot slot)
    {
        // Position is set before SetParent, and SetParent keeps world position by default, so the
        // item stays exactly on the slot.
        item.transform.position = slot.transform.position;
        item.transform.SetParent(slot.transform);
        // The collect text is a separate object, so it is parented to the slot as well and placed
        // 0.68 units below the slot center in local space.
        item.GetComponent<Item>().CollectItemText.transform.SetParent(slot.transform);
        item.GetComponent<Item>().CollectItemText.transform.localPosition = new Vector2(0, -0.68f);
        // Only an inactive item is passed to Activate, and it is passed with the Inventory type.
        if (!item.activeSelf)
        {
            Activate(item, true, ActivationType.Inventory);
        }

        // The slot is marked occupied and records the item's name.
        slot.IsOccupied = true;
        slot.ItemName = item.name;
    }

    /// <summary>
    /// Анимация движения предмета
    /// </summary>
    /// <param name="animObj">Объект анимации</param>
    /// <param name="startPosition">Начало анимации</param>
    /// <param name="endPosition">Конец анимации</param>
    /// <param name="time">Время смешения от startPosition до endPosition</param>
    /// <param name="animType">Тип анимации (Lerp или SmoothStep)</param>
    /// <param name="isReverseAnim">Направление анимации(с startPosition на endPosition или на оборот)</param>
    /// <param name="isScale">Использовать увеличение/уменьшение объекта анимации?</param>
    public static void SubAnimation(GameObject animObj, Vector2 startPosition, Vector2 endPosition, float time, bool animType = true, bool isReverseAnim = false, bool isScale = true)
    {
        // Computes a single frame of the fly animation. Here time is a progress fraction, not
        // seconds, so the caller must advance it every frame. SmoothStep and Vector2.Lerp both
        // clamp it to 0..1. Scale grows from 0 to 1 forward and shrinks from 1 to 0 in reverse.
        var startScale = 0f;
        var endScale = 1f;

        // Reverse swaps the endpoints and the scale range. The same fraction then runs the path
        // backwards: at time 0.25 in reverse, the object sits where a forward run would be at
        // 0.75.
        if (isReverseAnim)
        {
            startScale = 1f;
            endScale = 0f;
            var tmp = startPosition;
            startPosition = endPosition;
            endPosition = tmp;
        }
        
        // animType true eases with SmoothStep and false uses linear Lerp. At time 0.5 both give
        // the midpoint, but SmoothStep moves more slowly near the ends.
        if (animType)
        {
            if (isScale)
            {
                animObj.transform.localScale = new Vector2(Mathf.SmoothStep(startScale, endScale, time),
                    Mathf.SmoothStep(startScale, endScale, time));
            }
            
            // z is read back from the object's current position, so only x and y are animated.
            animObj.transform.position = new Vector3(Mathf.SmoothStep(startPosition.x, endPosition.x, time),
                Mathf.SmoothStep(startPosition.y, endPosition.y, time),
                animObj.transform.position.z);
            return;
        }
        
        animObj.transform.position = new Vector3(Vector2.Lerp(startPosition, endPosition, time).x,
            Vector2.Lerp(startPosition, endPosition, time).y,
            animObj.transform.position.z);

        if(!isScale)
            return;
        
        // In the Lerp branch the positions were already swapped above, but the scale range is
        // chosen here from the flag. At time 0.25 in reverse the scale is 0.75.
        if (isReverseAnim)
        {
            animObj.transform.localScale = Vector2.Lerp(Vector2.one, Vector2.zero, time);
            return;
        }

        animObj.transform.localScale = Vector2.Lerp(Vector2.zero, Vector2.one, time);
    }

    /// <summary>
    /// Проверка попадания по объекту
    /// </summary>
    /// <param name="name">Имя объекта</param>
    /// <param name="raycastOffset">Смещение для райкаста</param>
    /// <returns>Да/нет</returns>
    public static bool Hit(string name, Vector2 raycastOffset)
    {
        // Casts a zero-length ray at the mouse position in world space, shifted by raycastOffset,
        // which finds a collider under that point. The hit counts only when that collider's
        // GameObject name equals name exactly, and Camera.main must exist.
        var hit = Physics2D.Raycast((Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition) + raycastOffset,
            Vector2.zero);
        return hit.collider != null && hit.collider.name.Equals(name);
    }

    /// <summary>
    /// Очистка всех данных об игре
    /// </summary>
    public static void ClearAllData()
    {
        // Resets progress for a new game; sound volume, music volume and the cursor type are kept.
        SceneNo = 1;
        LocationNo = 1;
        HintNo = 4; //Всего 3 подсказки. Добавлена 4-я при первом открытии жезла в офисе Anna.
        GameManager.AnnaCurrentTask = 0;
        // The lists and dictionaries are cleared in place, so a SaveData built earlier by
        // CreateSaveData, which shares them, is emptied too. The arrays are instead replaced by
        // new all-false arrays of 20, 9 and 12 entries.
        _keySaveData.Clear();
        _itemUpdateSaveData.Clear();
        _stateSaveData.Clear();
        _itemAutoSaveData.Clear();
        ItemSaveData.Clear();
        EventsStateData.Clear();
        AchievementsSaveData = new bool[20];
        IllustrationsSaveData = new bool[9];
        FinishedPuzzleSaveData = new bool[12];
        PuzzleNum = 0;
    }
    /// <summary>
    /// Сменить от одного цвета к другому (SpriteRenderer)
    /// </summary>
    /// <param name="spriteRenderers">Массив целей</param>
    /// <param name="to">Конечное значение цвета</param>
    /// <param name="duration">Кол-во кадров</param>
    /// <returns></returns>
    public static IEnumerator FadeFromTo(SpriteRenderer[] spriteRenderers, Color to, float duration = 0.25f)
    {
        var t = 0f;
        // The start color is read from the first renderer only and applied to all of them, so
        // renderers with other colors jump to it on the first frame. The array must hold at least
        // one renderer.
        var from = spriteRenderers[0].color;
        while (t <= 1f)
        {
            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.color = Color.Lerp(from, to, t);    
            }
            
            // Progress uses unscaled time, so the fade still runs while Time.timeScale is 0. With
            // duration 0.25 at 60 fps, t rises about 0.067 per frame and the loop takes about 16
            // frames. A duration of 0 makes t infinite after the first frame.
            t += Time.unscaledDeltaTime / duration;
            yield return null;
        }

        // The last t applied in the loop can fall just short of 1, so the exact target color is
        // set afterwards.
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.color = to;
        }
    }

    /// <summary>
    /// Single-renderer form of the fade above; the start color is read from this renderer.
    /// </summary>
    public static IEnumerator FadeFromTo(SpriteRenderer spriteRenderer, Color to, float duration = 0.25f)
    {
        float t = 0;
        var from = spriteRenderer.color;
        while (t <= 1f)
        {
            spriteRenderer.color = Color.Lerp(from, to, t);
            t += Time.unscaledDeltaTime / duration;
            yield return null;
        }

        spriteRenderer.color = to;
    }

    /// <summary>
    /// Смена цвета с учетами анимаций (при использовании отрицательных значений кадра)
    /// </summary>
    /// <param name="slot">Слот Spine</param>
    /// <param name="to">Цвет к которому нужно привести</param>
    /// <param name="duration">Время смены цвета</param>
    /// <returns></returns>
 public static IEnumerator FadeFromTo(Slot slot, Color to, float duration = 0.25f)
    {
        var t = 0f;
        // Starts from the slot's current color and writes each step back with SetColor, also in
        // unscaled time.
        var from = slot.GetColor();
        while (t <= 1f)
        {
            slot.SetColor(Color.Lerp(from, to, t));
            t += Time.unscaledDeltaTime / duration;
            yield return null;
        }

        slot.SetColor(to);
    }
    
     /// <summary>
     /// плавно меняет прозрачность тени на просвет
     /// </summary>
     /// <param name="fadeInFlag">У кого прозрачность выше? True - нуль для уменьшения прозрачности</param>
     /// <param name="group">Слой прозрачной навигационной подложки</param>
     /// <param name="speed">Скорость появления</param>
     /// <returns></returns>
    public static IEnumerator FadeCanvasGroup(bool fadeInFlag, CanvasGroup group, float speed = 10f)
    {
        float t = 0;

        float from, to;
        // fadeInFlag true goes from alpha 0 to 1 and false from 1 to 0. The start value is fixed
        // rather than read from the group, so a half-faded group jumps on the first frame.
        if (fadeInFlag)
        {
            from = 0;
            to = 1;
        }
        else
        {
            from = 1;
            to = 0;
        }

        while (t <= 1f)
        {
            group.alpha = Mathf.Lerp(from, to, t);
            // speed multiplies unscaled time instead of dividing a duration: speed 10 finishes in
            // about 0.1 seconds and speed 2 in about 0.5.
            t += Time.unscaledDeltaTime * speed;
            yield return null;
        }

        group.alpha = to;
    }

    /// <summary>
    /// Смена прозрачности у SpriteRenderer, Text (Text(UGUI), TextMesh, Image(UGUI))
    /// </summary>
    /// <param name="from">минимальный уровень прозрачности</param>
    /// <param name="to">максимальный уровень прозрачности</param>
    /// <param name="obj">Сам объект(SpriteRenderer, Text, Image)</param>
    /// <param name="duration">длительнось анимации</param>
    /// <param name="delay">длительность задержки перед анимацией</param>
    /// <param name="onFinishAction">Действие, выполняемое после анимации</param>
    /// <returns>Само действие</returns>
    public static IEnumerator FadeFromTo(float from, float to, Object obj, float duration = 0.5f, float delay = 0f,
        UnityAction onFinishAction = null)
    {
        // The delay uses WaitForSeconds, which counts scaled time, while the fade itself counts
        // unscaled time. While Time.timeScale is 0, the delay does not end.
        yield return new WaitForSeconds(delay);
        var t = 0f;
        while (t <= 1f)
        {
            // The object's type picks the branch. A SpriteRenderer is forced to white with only
            // alpha animated, while TextMesh, Text and Image keep their RGB. For any other type
            // nothing changes, but the loop still runs its full duration and onFinishAction still
            // fires.
            if (obj is SpriteRenderer spriteRenderer)
                spriteRenderer.color = new Color(1, 1, 1, Mathf.Lerp(from, to, t));
            else if (obj is TextMesh textMesh)
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b,
                    Mathf.Lerp(from, to, t));
            else if (obj is Text textUgui)
                textUgui.color = new Color(textUgui.color.r, textUgui.color.g, textUgui.color.b,
                    Mathf.Lerp(from, to, t));
            else if (obj is Image imageUGui)
                imageUGui.color = new Color(imageUGui.color.r, imageUGui.color.g, imageUGui.color.b,
                    Mathf.Lerp(from, to, t));

            t += Time.unscaledDeltaTime / duration;
            yield return null;
        }

        // The final pass applies the exact target alpha with the same per-type rules.
        if (obj is SpriteRenderer renderer)
            renderer.color = new Color(1, 1, 1, to);
        else if (obj is TextMesh meshOfText)
        {
            Color c = meshOfText.color;
            c = new Color(c.r, c.g, c.b, to);
            meshOfText.color = c;
        }
        else if (obj is Text textUgui)
        {
            Color c = textUgui.color;
            c = new Color(c.r, c.g, c.b, to);
            textUgui.color = c;
        }
        else if (obj is Image imageUGui)
            imageUGui.color = new Color(imageUGui.color.r, imageUGui.color.g, imageUGui.color.b, to);

        // The callback runs once, after the final alpha has been set.
        if (onFinishAction != null) onFinishAction();
    }


    /// <summary>
    /// Смена прозрачности у массива TextMesh
    /// </summary>
    /// <param name="from">минимальный уровень прозрачности</param>
    /// <param name="to">максимальный уровень прозрачности</param>
    /// <param name="duration">длительнось анимации</param>
    /// <param name="meshList">массив вызываемых объектов</param>
    /// <remarks>данный метод был создан для смены прозпачности или удаления игрового сообщения, отсутствующего в данный момент</remarks>
    /// <returns>Само действие</returns>
    public static IEnumerator FadeFromTo(float from, float to, float duration,
        TextMesh[] meshList)
    {
        // Fades every TextMesh in the array using scaled time, unlike the unscaled fades above, so
        // it pauses while Time.timeScale is 0. Each mesh keeps its RGB.
        var t = 0f;
        while (t <= 1f)
        {
            foreach (var mesh in meshList)
            {
                mesh.color = new Color(mesh.color.r, mesh.color.g, mesh.color.b, Mathf.Lerp(from, to, t));
            }

            t += Time.deltaTime / duration;
            yield return null;
        }

        foreach (var mesh in meshList)
        {
            mesh.color = new Color(mesh.color.r, mesh.color.g, mesh.color.b, to);
        }
    }

    /// <summary>
    /// Смена прозрачности у SkeletonAnimation
    /// </summary>
    /// <param name="from">минимальный уровень прозрачности</param>
    /// <param name="to">максимальный уровень прозрачности</param>
    /// <param name="animation">Сам объект</param>
    /// <returns>Сам метод</returns>
    public static IEnumerator FadeFromTo(float from, float to, SkeletonAnimation animation)
    {
        // There is no duration parameter: t advances by four times the scaled frame time, so the
        // fade lasts about 0.25 seconds. The skeleton color is forced to white and only alpha
        // changes.
        var t = 0f;
        while (t <= 1f)
        {
            animation.skeleton.SetColor(new Color(1, 1, 1, Mathf.Lerp(from, to, t)));
            t += Time.deltaTime * 4;
            yield return null;
        }

        animation.skeleton.SetColor(new Color(1, 1, 1, to));
    }
    
    /// <summary>
    /// Включение/выключение звука
    /// </summary>
    /// <param name="audioSource">Источник звука</param>
    /// <param name="from">От какого значения по <param name="to">От какого значения по<paramref name="duration">Время изменения</paramref></param></param>
    public static IEnumerator FadeFromTo(AudioSource audioSource, float from, float to, float duration = .25f)
    {
        // from is applied on the first frame whatever the source's current volume is. Going from 0
        // to 1 over the default 0.25 seconds, the volume reaches 0.5 after about 0.125 seconds of
        // unscaled time.
        var t = 0f;
        while (t <= 1f)
        {
            audioSource.volume = Mathf.Lerp(from, to, t);
            t += Time.unscaledDeltaTime / duration;
            yield return null;
        }

        audioSource.volume = to;
    }

    /// <summary>
    /// Шаг вращения
    /// </summary>
    /// <param name="rotatingTransform">трансформ объекта, который необходимо повернуть</param>
    /// <param name="from">угол, с которого начинается поворот</param>
    /// <param name="to">угол, которым закончится поворот объекта</param>
    /// <param name="duration">Длительность анимации</param>
    /// <returns>Сам метод</returns>
    public static IEnumerator RotateFromTo(Transform rotatingTransform, float from, float to, float duration = 1f)
    {
        // Only the z angle is animated, and x and y rotation are set to 0 on every frame. Angles
        // in degrees are eased with SmoothStep, so 0 to 90 passes 45 halfway through.
        var t = 0f;
        while (t <= 1f)
        {
            var angle = Quaternion.Euler(0, 0, Mathf.SmoothStep(from, to, t));
            rotatingTransform.localRotation = angle;
            t += Time.deltaTime / duration;
            yield return null;
        }

        rotatingTransform.localRotation = Quaternion.Euler(0, 0, to);
    }

    /// <summary>
    /// Движение, с преобразованием SmoothStep(from, to, t);
    /// </summary>
    /// <param name="from">с какого места начать смещение</param>
    /// <param name="to">конечная точка смещения</param>
    /// <param name="transform">трансформ объекта, передвигающегося по экрану</param>
    /// <param name="duration">длительность анимации передвижения</param>
    /// <param name="onCompleteAction">Действие, выполняемое после анимации</param>
    /// <returns>Само действие</returns>
    public static IEnumerator MoveFromTo(Vector3 from, Vector3 to, Transform transform, float duration = 1.0f, UnityAction onCompleteAction = null)
    {
        // Eases x and y with the private SmoothStep helper while z stays at from.z. The final
        // assignment then applies to, including its z. Timing uses scaled time.
        var t = 0f;
        while (t <= 1f)
        {
            transform.localPosition = SmoothStep(from, to, t);
            t += Time.deltaTime / duration;
            yield return null;
        }

        transform.localPosition = to;
        if (onCompleteAction != null) onCompleteAction();
    }
    
    /// <summary>
    /// Движение, с преобразованием Lerp(from, to, t);
    /// </summary>
    /// <param name="from">с какого места начать смещение</param>
    /// <param name="to">конечная точка смещения</param>
    /// <param name="transform">трансформ объекта, передвигающегося по экрану</param>
    /// <param name="duration">длительность анимации передвижения</param>
    /// <param name="onCompleteAction">Действие, выполняемое после анимации</param>
    /// <returns>Само действие</returns>
    public static IEnumerator MoveFromToLerp(Vector3 from, Vector3 to, Transform transform, float duration = 1.0f, UnityAction onCompleteAction = null)
    {
        // Linear form of MoveFromTo that also interpolates z; both act on local position in scaled
        // time.
        var t = 0f;
        while (t <= 1f)
        {
            transform.localPosition = Vector3.Lerp(from, to, t);
            t += Time.deltaTime / duration;
            yield return null;
        }

        transform.localPosition = to;
        if (onCompleteAction != null) onCompleteAction();
    }

    /// <summary>
    /// Сдвиг Gameobject по Y оси, используется к примеру при анимации появления диалогового окна
    /// </summary>
    /// <param name="to">Цель смещения</param>
    /// <param name="transform">Объект трансформирования</param>
    /// <param name="delay">Задержка перед запуском кода после вызова функции, используется в случае, если одновременно
    /// запускаются 2 перемещения объекта по Y</param>
    /// <param name="duration">Продолжительность анимации</param>
    /// <param name="from">Начало смещения</param>
    /// <remarks>Из-за точности вычислений может не дойти до конечной точки совсем не много, точнее после сдвига принудительно установлена верная точка.</remarks>
    /// <returns>Само действие</returns>
    public static IEnumerator MoveGObjAlongY(float to, Transform transform, float delay = 0f,
        float duration = 0.5f, float from = 0f)
    {
        // The delay counts scaled time. x and z are captured after it ends and stay fixed while
        // only local y moves.
        yield return new WaitForSeconds(delay);
        var t = 0f;
        var position = transform.localPosition;
        // A from of exactly 0 means start at the current local y, so an explicit start of 0 is
        // read the same way. With current y 3, from 0 and to 5, y moves from 3 to 5.
        if (from.CompareTo(0f) == 0) from = position.y;

        while (t <= 1f)
        {
            transform.localPosition = new Vector3(position.x, Mathf.SmoothStep(from, to, t), position.z);
            t += Time.deltaTime / duration;
            yield return null;
        }

        transform.localPosition = new Vector3(position.x, to, position.z);
    }

    /// <summary>
    /// Движение по Безье
    /// </summary>
    /// <param name="from">начало траектории движения объекта</param>
    /// <param name="center">выпуклость траектории, в виде точки</param>
    /// <param name="to">конец траектории - конечная точка</param>
    /// <param name="transform">Transform объекта</param>
    /// <param name="delay">задержка перед стартом анимации</param>
    /// <param name="startAction">Действие, выполняемое в начале анимации</param>
    /// <param name="endAction">Действие, выполняемое в конце анимации</param>
    /// <returns>сам метод</returns>
    public static IEnumerator BezierFromTo(Vector2 from, Vector2 center, Vector3 to, Transform transform, float delay = 0f, UnityAction startAction = null, UnityAction endAction = null)
    {
        yield return new WaitForSeconds(delay);
        // startAction fires once the delay has ended, just before the first step.
        if (startAction != null) startAction(); // запустить действие после начала анимации
        var t = 0f;
        while (t <= 1f)
        {
            // Bezier returns a Vector2, so local z is 0 during the flight; the final assignment
            // sets to with its own z.
            transform.localPosition = Bezier(from, center, to, t);
            // t advances by the raw scaled frame time with no duration factor, so the curve always
            // takes about one second.
            t += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = to;
        if (endAction != null) endAction(); //завершить действие
    }


    /// <summary>
    /// Смена камеры на указанное значения
    /// </summary>
    /// <param name="to">Цель</param>
    /// <param name="camera">Камера, которую нужно изменить</param>
    /// <param name="duration">Время изменения камеры</param>
    /// <returns></returns>
    public static IEnumerator CameraSizeTo(Camera camera, float to, float duration = 1f)
    {
        // The start size is read from the camera, then orthographicSize is eased with SmoothStep
        // in scaled time. The change is visible only on an orthographic camera.
        var from = camera.orthographicSize;
        var t = 0f;
        while (t <= 1f)
        {
            camera.orthographicSize = Mathf.SmoothStep(from, to, t);
            t += Time.deltaTime / duration;
            yield return null;
        }

        camera.orthographicSize = to;
    }


    /// <summary>
    /// для метода ежа, преобразование Vector3 используется в скриптах о локациях
    /// </summary>
    /// <param name="from">начальное положение</param>
    /// <param name="to">конечное положение</param>
    /// <param name="t">доля времени с множителем Smooth</param>
    /// <returns>положение объекта</returns>
    private static Vector3 SmoothStep(Vector3 from, Vector3 to, float t)
    {
        // Eases x and y only; z is always copied from from and never interpolated.
        return new Vector3(Mathf.SmoothStep(from.x, to.x, t), Mathf.SmoothStep(from.y, to.y, t), from.z);
    }

    /// <summary>
    /// для метода ежа, используется только в скриптах о локациях
    /// </summary>
    /// <param name="from">начало кривой Безье(точка)</param>
    /// <param name="center">вершина кривой Безье(точка)</param>
    /// <param name="to">конец кривой Безье</param>
    /// <param name="t">время проведения анимации</param>
    /// <returns>Само положение объекта(3D)</returns>
    private static Vector2 Bezier(Vector2 from, Vector2 center, Vector2 to, float t)
    {
        // Quadratic Bezier on each axis. At t 0.5 the weights are 0.25, 0.5 and 0.25, so from
        // (0,0), center (1,2) and to (2,0) give (1,1).
        var x = (1 - t) * (1 - t) * from.x + 2 * t * (1 - t) * center.x + t * t * to.x;
        var y = (1 - t) * (1 - t) * from.y + 2 * t * (1 - t) * center.y + t * t * to.y;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Метод задержки "покадровый"
    /// </summary>
    /// <param name="time">Время задержки</param>
    /// <param name="action">Действие на конец задержки</param>
    /// <param name="unscaledTime">Использовать ли независимое от тайм скейла время</param>
    /// <returns>Таймер и действие на конец времени</returns>
    public static IEnumerator DelayedAction(float time, UnityAction action, bool unscaledTime = true)
    {
        var t = 0f;

        // The loop continues while t <= time, so the action runs on the first frame after more
        // than time seconds have passed; a time of 0 still waits one frame. unscaledTime decides
        // whether a Time.timeScale of 0 stops the count.
        while (t <= time)
        {
            if (unscaledTime)
            {
                t += Time.unscaledDeltaTime;    
            }
            else
            {
                t += Time.deltaTime;   
            }
            
            
            yield return null;
        }

        action.Invoke();
    }

    /// <summary>
    /// Чтобы реализовать эффект увеличения - используем lerp процедуру и начинаем с Lerp(0.1f, 1f, i);
    /// Чтобы реализовать эффект уменьшения - используем lerp процедуру и начинаем с Lerp(1f, 0.1f, i);
    /// </summary>
    /// <param name="from">начало масштаба</param>
    /// <param name="to">конец масштаба</param>
    /// <param name="transform">трансформ транслируемого объекта</param>
    /// <param name="duration">длительность анимации</param>
    /// <param name="delay">длительность задержки перед началом анимации</param>
    /// <returns>Само действие</returns>
    public static IEnumerator ScaleFromTo(float from, float to, Transform transform, float duration = 0.25f,
        float delay = 0f)
    {
        // The delay counts scaled time. Scale is applied uniformly to x and y, and z is forced to
        // 1.
        yield return new WaitForSeconds(delay);
        var t = 0f;
        while (t <= 1f)
        {
            var scale = Mathf.SmoothStep(from, to, t);
            // A null or destroyed transform is skipped on each frame instead of throwing, so the
            // coroutine can outlive its target and still finish.
            if (transform != null)
            {
                transform.localScale = new Vector3(scale, scale, 1);    
            }
            
            t += Time.deltaTime / duration;
            yield return null;
        }

        if (transform != null)
        {
            transform.localScale = new Vector3(to, to, 1);    
        }
    }
    
    /// <summary>
    /// Сохраняет данные о существовании предмета или его флагах
    /// </summary>
    /// <param name="itemName">Имя обьекта в сцене</param>
    public static void SaveItemData(string itemName)
    {
        // The first save of a name stores 0, because index is 0 when TryGetValue fails, and each
        // later save adds 1: three calls store 0, then 1, then 2. CreateItem reads this count back
        // as StartValue on load.
        if (ItemSaveData.TryGetValue(itemName, out var index))
        {
            ItemSaveData[itemName] = (ushort)(index + 1);
            return;
        }

        ItemSaveData.Add(itemName, index);
    }
}
