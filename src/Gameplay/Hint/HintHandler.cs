/*
 * Answers a HintClick by finding the next thing the player can act on and playing particle effects
 * on it. Start scans each location and its subscreens once and caches the MagicBook, UseItem,
 * GetItem and HintOption components that are not done yet. Hint searches in a fixed order: the
 * open subscreen, then the current location, then its subscreens, and finally its transitions.
 * When more than one transition is enabled, ChekTransitions walks breadth-first through linked
 * locations. FindHintObject writes its findings into the shared _fxPositionList, where
 * Vector2.zero marks an empty slot: slot 0 is the target and slots 1-3 are inventory items.
 * Callers read that list right after each search, because every call clears it. PlayVfx then plays
 * particle i at each non-zero slot i.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Games;
using Gameplay.Logic;
using UnityEngine;

namespace Gameplay.Hint
{
    public class HintHandler : MonoBehaviour
    {
        public GameObject fxPrefab;
        
        /// <summary>
        /// Four particle instances paired by index with _fxPositionList; both arrays must keep the
        /// same length.
        /// </summary>
        private readonly ParticleSystem[] _fxList = new ParticleSystem[4];
        private readonly Vector2[] _fxPositionList = new Vector2[4];

        [System.Serializable]
        public class HintInfo
        {
            public GameObject location;
            public Transform[] transitions;
            
            public SubScreen[] subScreens;

            public List<MagicBook> MagicBookList { get; }
            public List<UseItem> UseItemList { get; set; }
            public List<GetItem> GetItemList { get; set; }
            public List<HintOption> HintOptionList { get; set; }
            public Dictionary<string, List<MagicBook>> SubMagicBookList { get; set; }
            public Dictionary<string, List<UseItem>> SubUseItemList { get; set; }
            public Dictionary<string, List<GetItem>> SubGetItemList { get; set; }
            public Dictionary<string, List<HintOption>> SubHintOptionList { get; set; }

            public HintInfo()
            {
                MagicBookList = new List<MagicBook>(8);
                UseItemList = new List<UseItem>(10);
                GetItemList = new List<GetItem>(20);
                HintOptionList = new List<HintOption>(10);
                SubMagicBookList = new Dictionary<string, List<MagicBook>>(5);
                SubUseItemList = new Dictionary<string, List<UseItem>>(5);
                SubGetItemList = new Dictionary<string, List<GetItem>>(5);
                SubHintOptionList = new Dictionary<string, List<HintOption>>(5);
            }
        }

        public List<HintInfo> hintInfoList;

        private void Awake()
        {
            // Particle 0 stays on the prefab's layer for the target, while particles 1-3 mark
            // inventory items and are moved to layer 17 and the "OnCursorItem" sorting layer.
            for(var i = 0; i < _fxList.Length; i++)
            {
                var go = Instantiate(fxPrefab);
                _fxList[i] = go.GetComponent<ParticleSystem>();

                if (i <= 0) continue;
                {
                    _fxList[i].gameObject.layer = 17;
                    _fxList[i].GetComponent<ParticleSystemRenderer>().sortingLayerName = "OnCursorItem";
                    
                    // Unity returns the root first in GetComponentsInChildren, so index 1 is the
                    // first descendant, which is moved to the same layer.
                    go.GetComponentsInChildren<Transform>()[1].gameObject.layer = 17;
                }
            }
            
            foreach (var info in hintInfoList)
            {
                // Each subscreen prefab that has a StateControl is initialised here in Awake,
                // before Start scans the prefabs with CheckIfDone.
                foreach (var sub in info.subScreens)
                {
                    StateControl stateControl = sub.SubscreenPrefab.GetComponent<StateControl>();
                    if (stateControl != null)
                    {
                        stateControl.Initialize();
                    }
                }
            }
        }
        
        private void Start()
        {
            foreach (var info in hintInfoList)
            {
                // Main Screens
                // MagicBook
                foreach (var e in info.location.GetComponentsInChildren<MagicBook>(true))
                {
                    // Main-screen objects on layer 11 or already done are never cached. The
                    // subscreen scans below filter only on CheckIfDone. Objects finished after
                    // Start stay cached and are screened later by ReadyToHint or null checks.
                    if (e.gameObject.layer == 11 || e.CheckIfDone())
                        continue;
                    info.MagicBookList.Add(e);
                }
                
                // UseItem
                foreach (var e in info.location.GetComponentsInChildren<UseItem>(true))
                {
                    if (e.gameObject.layer == 11 || e.CheckIfDone())
                        continue;
                    info.UseItemList.Add(e);
                }
                
                // GetItem
                foreach (var e in info.location.GetComponentsInChildren<GetItem>(true))
                {
                    if (e.gameObject.layer == 11 || e.CheckIfDone())
                        continue;
                    info.GetItemList.Add(e);
                }
                
                // HintOption
                foreach (var e in info.location.GetComponentsInChildren<HintOption>(true))
                {
                    if (e.gameObject.layer == 11 || e.CheckIfDone())
                        continue;
                    info.HintOptionList.Add(e);
                }
                
                // Subscreens
                foreach (var sub in info.subScreens)
                {
                    // MagicBook
                    var subScreen = sub.SubscreenPrefab;
                    foreach (var e in subScreen.GetComponentsInChildren<MagicBook>(true))
                    {
                        if (e.CheckIfDone())
                            continue;
                        
                        if (info.SubMagicBookList == null)
                        {
                            info.SubMagicBookList = new Dictionary<string, List<MagicBook>>();
                        }
                        // All components under one subscreen prefab share a list keyed by that
                        // prefab's name, which FindHintObject later looks up.
                        AddToDictionary(info.SubMagicBookList, subScreen.name, e);
                    }
                    
                    // UseItem
                    foreach (var e in subScreen.GetComponentsInChildren<UseItem>(true))
                    {
                        if (e.CheckIfDone())
                            continue;
                        if (info.SubUseItemList == null)
                        {
                            info.SubUseItemList = new Dictionary<string, List<UseItem>>();
                        }
                        AddToDictionary(info.SubUseItemList, subScreen.name, e);
                    }
                    
                    // GetItem
                    foreach (var e in subScreen.GetComponentsInChildren<GetItem>(true))
                    {
                        if (e.CheckIfDone())
                            continue;
                        if (info.SubGetItemList == null)
                        {
                            info.SubGetItemList = new Dictionary<string, List<GetItem>>();
                        }
                        AddToDictionary(info.SubGetItemList, subScreen.name, e);
                    }
                    
                    // Hint option
                    foreach (var e in subScreen.GetComponentsInChildren<HintOption>(true))
                    {
                        if (e.CheckIfDone())
                            continue;
                        if (info.SubHintOptionList == null)
                        {
                            info.SubHintOptionList = new Dictionary<string, List<HintOption>>();
                        }
                        AddToDictionary(info.SubHintOptionList, subScreen.name, e);
                    }
                }
            }
        }

        private void OnEnable()
        {
            EventManager.StartListening(MyEventType.HintClick.ToString(), Hint);
        }

        private void OnDisable()
        {
            EventManager.StopListening(MyEventType.HintClick.ToString(), Hint);
        }
        
        private void Hint()
        {
            // Records in the save data that a hint has been used, writing only the first time.
            if (!Utils.GetBool(SaveKey.HintUsed.ToString()))
                Utils.SetBool(SaveKey.HintUsed.ToString(), true);

            // LocationNo is 1-based, so location 1 maps to hintInfoList[0].
            var hintInfo = hintInfoList[Utils.LocationNo - 1];
            var currSubScreen = SubScreen.GetCurrentSubScreen();

            // Check if there is a current subscreen and if its still in the game
            if (currSubScreen != null && currSubScreen.activeSelf)
            {
                var ag = currSubScreen.gameObject.GetComponent<AbstractGame>();

                // Clicking while a mini-game in the open subscreen is running gives no hint at
                // all.
                if (ag != null && ag.IsActive)
                {
                    return;
                }
                
                // currLocFlag is true here, so a GetItem, UseItem or MagicBook found in the open
                // subscreen can raise HintDone. If nothing is found, the subscreen is closed and
                // the search moves to the main location.
                FindHintObject(hintInfo, true, currSubScreen.name);
                if (_fxPositionList[0] != Vector2.zero)
                {
                    PlayVfx();
                    return;
                }
                else
                {
                    SubScreen.CloseSubScreen();
                }
            }

            FindHintObject(hintInfo);
            if (_fxPositionList[0] != Vector2.zero)
            {
                PlayVfx();
                return;
            }
            else
            {
                foreach (var sub in hintInfo.subScreens)
                {
                    // Only subscreens that are visible and clickable are considered. A running
                    // mini-game, or a subscreen holding a hint, is marked at its entrance rather
                    // than at the object inside.
                    if (!sub.gameObject.activeSelf || !sub.GetComponent<BoxCollider2D>().enabled) continue;
                    if (sub.IsMiniGame && sub.SubscreenPrefab.GetComponent<AbstractGame>().IsActive)
                    {
                        _fxPositionList[0] = sub.transform.position;
                        // Slots 1-3 are cleared because the previous search may have filled
                        // ingredient positions that lie inside the subscreen.
                        for (var i = 1; i < _fxPositionList.Length; i++)
                            _fxPositionList[i] = Vector2.zero;
                        PlayVfx();
                        return;
                    }
                    
                    FindHintObject(hintInfo, false, sub.SubscreenPrefab.name);
                    if (_fxPositionList[0] == Vector2.zero) continue;

                    _fxPositionList[0] = sub.transform.position;
                    for (var i = 1; i < _fxPositionList.Length; i++)
                        _fxPositionList[i] = Vector2.zero;
                    PlayVfx();
                    return;
                }
            }
            
            // Counts the enabled transitions out of this location and remembers the last one seen.
            var count = 0;
            var transitionInd = 0;
            for (var i = 0; i < hintInfo.transitions.Length; ++i)
            {
                if (!hintInfo.transitions[i].GetComponent<BoxCollider2D>().enabled) continue;
                ++count;
                transitionInd = i;
            }

            // With exactly one exit there is nothing to choose, so it is marked without searching
            // further locations. Slots 1-3 are already zero because the last search found nothing.
            if (count == 1)
            {
                _fxPositionList[0] = hintInfo.transitions[transitionInd].position;
                PlayVfx();
            }
            else
            {
                ChekTransitions(hintInfo);
                
                if (_fxPositionList[0] != Vector2.zero)
                {
                    // ChekTransitions may leave ingredient positions from a distant location in
                    // slots 1-3, so only the exit in slot 0 is kept.
                    for (var i = 1; i < _fxPositionList.Length; i++)
                        _fxPositionList[i] = Vector2.zero;
                    
                    PlayVfx();
                }
            }
        }
        
        /// <summary>
        /// Breadth-first search over locations joined by enabled transitions, stopping at the first
        /// location, or one of its enabled subscreens, that has a hint. Each queued location
        /// carries the position of the transition out of the starting location that led to it, with
        /// Vector2.zero meaning the start itself. Example: for A to B to C with a hint in C, B is
        /// queued with the A-to-B exit; when B's transition to C finds the hint, slot 0 becomes
        /// that A-to-B exit. Because the search is breadth-first, the exit chosen leads toward a
        /// location that needs the fewest transitions. The start is marked visited so paths back to
        /// it are skipped. When nothing is found, slot 0 stays zero and the caller plays nothing.
        /// </summary>
        private void ChekTransitions(HintInfo hintInfo)
        {
            var locToCheckQueue    = new Queue<(HintInfo, Vector2)>();
            var locChecked = new HashSet<HintInfo>{hintInfo};
            locToCheckQueue.Enqueue((hintInfo, Vector2.zero));
            
            while (locToCheckQueue.Count != 0)
            {
                (HintInfo currHintInfo, var firstExitPosition) = locToCheckQueue.Dequeue();
                
                foreach (var transition in currHintInfo.transitions)
                {
                    if (!transition.GetComponent<BoxCollider2D>().enabled) continue;
                    var moveTo = transition.GetComponent<MoveCameraTo>().LocationToGo;
                    var newHintInfo = GetHintInfo(moveTo.name);
                    
                    if (locChecked.Contains(newHintInfo)) continue;
                    locChecked.Add(newHintInfo);
                    
                    if (firstExitPosition == Vector2.zero)
                    {
                        locToCheckQueue.Enqueue((newHintInfo, transition.position));
                    }
                    else
                    {
                        locToCheckQueue.Enqueue((newHintInfo, firstExitPosition));
                    }
                    
                    // currLocFlag is false, so a hint in another location never raises HintDone or
                    // clicks a book.
                    FindHintObject(newHintInfo, false);
                    if (_fxPositionList[0] != Vector2.zero)
                    {
                        if (firstExitPosition == Vector2.zero)
                        {
                            _fxPositionList[0] = transition.position;
                        }
                        else
                        {
                            _fxPositionList[0] = firstExitPosition;
                        }
                        
                        return;
                    }
                    else
                    {
                        foreach (var sub in newHintInfo.subScreens)
                        {
                            if (!sub.GetComponent<BoxCollider2D>().enabled) continue;

                            FindHintObject(newHintInfo, false, sub.SubscreenPrefab.name);
                            if (_fxPositionList[0] != Vector2.zero)
                            {
                                if (firstExitPosition == Vector2.zero)
                                {
                                    _fxPositionList[0] = transition.position;
                                }
                                else
                                {
                                    _fxPositionList[0] = firstExitPosition;
                                }
                                
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by location GameObject name that returns the first match, or null when no
        /// location has that name.
        /// </summary>
        private HintInfo GetHintInfo(string locationName)
        {
            foreach (var hintInfo in hintInfoList)
            {
                if(hintInfo.location.name == locationName)
                    return hintInfo;
            }
            return null;
        }

        /// <summary>
        /// An empty subScreenName selects the main-screen lists; otherwise the subscreen lists
        /// under that name are used, and a missing key leaves that list null so it is skipped.
        /// Priority runs from a ready GetItem, to a ready MagicBook, to a ready UseItem. Next comes
        /// a UseItem whose required item is complete in the inventory. Last is a MagicBook with
        /// ingredients in the inventory, then a ready HintOption. Only the first match is recorded.
        /// </summary>
        private void FindHintObject(HintInfo info, bool currLocFlag = true, string subScreenName = null)
        {
            List<GetItem> getItemList = null;
            List<MagicBook> magicBookList = null;
            List<UseItem> useItemList = null;
            List<HintOption> hintOptionList = null;

            if (string.IsNullOrEmpty(subScreenName))
            {
                getItemList = info.GetItemList;
                magicBookList = info.MagicBookList;
                useItemList = info.UseItemList;
                hintOptionList = info.HintOptionList;
            }
            else
            {
                info.SubGetItemList?.TryGetValue(subScreenName, out getItemList);
                info.SubMagicBookList?.TryGetValue(subScreenName, out magicBookList);
                info.SubUseItemList?.TryGetValue(subScreenName, out useItemList);
                info.SubHintOptionList?.TryGetValue(subScreenName, out hintOptionList);
            }

            // Clearing every slot first makes slot 0 being zero mean "nothing found" to each
            // caller.
            for (var i = 0; i < _fxPositionList.Length; i++)
                _fxPositionList[i] = Vector2.zero;
            
            if (getItemList != null)
            {
                foreach (var e in getItemList)
                {
                    // Unity objects destroyed since Start compare equal to null and are skipped.
                    if (e == null)
                        continue;
                    
                    if (!e.ReadyToHint()) continue;

                    _fxPositionList[0] = e.transform.position;
                    
                    if(currLocFlag)
                        EventManager.TriggerEvent(MyEventType.HintDone.ToString());
                    
                    return;
                }
            }

            if (magicBookList != null)
            {
                foreach (var e in magicBookList)
                {
                    if (e == null)
                        continue;

                    if (!e.ReadyToHint()) continue;

                    _fxPositionList[0] = e.transform.position;
                    return;
                }
            }

            if (useItemList != null)
            {
                foreach (var e in useItemList)
                {
                    if (e == null)
                        continue;

                    if (e.ReadyToHint())
                    {
                        _fxPositionList[0] = e.transform.position;
                        return;
                    }

                    // A zero position from the inventory is treated as the item not being
                    // available. A match marks the UseItem in slot 0 and the inventory item in
                    // slot 1.
                    var position = GameManager.Inventory.GetCompleteItemPosition(e.UsedItem.name);
                    if (!e.GetCollider().enabled) continue;

                    if (position == Vector2.zero) continue;
                    {
                        _fxPositionList[0] = e.transform.position;
                        _fxPositionList[1] = position;
                    }
                    

                    if (currLocFlag) EventManager.TriggerEvent(MyEventType.HintDone.ToString());
                    return;
                }

                // This ingredient pass sits inside the UseItem block, so it runs only when a
                // UseItem list exists and none of its entries matched.
                if (magicBookList != null)
                {
                    foreach (var e in magicBookList)
                    {
                        if (e == null)
                            continue;

                        // Up to three ingredient positions, one per slot 1-3. Missing ingredients
                        // stay zero and get no effect. Example: ingredients of zero, (2,1) and
                        // zero play particles 0 and 2 only.
                        var ingredients = new Vector2[3];
                        for (var i = 0; i < e.ItemPrefabsList.Count; i++)
                        {
                            ingredients[i] = GameManager.Inventory.GetCompleteItemPosition(e.ItemPrefabsList[i].name);
                        }

                        if (ingredients.All(position => position == Vector2.zero)) continue;
                        {
                            _fxPositionList[0] = e.transform.position;
                            _fxPositionList[1] = ingredients[0];
                            _fxPositionList[2] = ingredients[1];
                            _fxPositionList[3] = ingredients[2];
                        }

                        // Only in the current location is the book also clicked through
                        // OnMouseUpAsButton and HintDone raised.
                        if (!currLocFlag) return;
                        e.OnMouseUpAsButton();
                        EventManager.TriggerEvent(MyEventType.HintDone.ToString());
                        return;
                    }
                }
            }

            if (hintOptionList == null) return;
            foreach (var e in hintOptionList)
            {
                if (e == null)
                    continue;

                if (!e.ReadyToHint()) continue;

                _fxPositionList[0] = e.transform.position;
                return;
            }
            
        }
        
        /// <summary>
        /// Each non-zero slot moves its paired particle there and plays it along with its child
        /// systems; zero slots leave their particle untouched.
        /// </summary>
        private void PlayVfx()
        {
            for (var i = 0; i < _fxPositionList.Length; i++)
            {
                if (_fxPositionList[i] == Vector2.zero) continue;
                _fxList[i].transform.position = _fxPositionList[i];
                _fxList[i].Play(true);
            }
        }
        
        /// <summary>
        /// Appends to the existing list for the subscreen name, or starts a one-element list; the
        /// three overloads below do the same for their own component types.
        /// </summary>
        private static void AddToDictionary(IDictionary<string, List<MagicBook>> dictionary, string subName, MagicBook element)
        {
            if (dictionary.ContainsKey(subName))
            {
                dictionary[subName].Add(element);
            }
            else
            {
                dictionary.Add(subName, new List<MagicBook> {element});
            }
        }
        
        private static void AddToDictionary(IDictionary<string, List<GetItem>> dictionary, string subName, GetItem element)
        {
            if (dictionary.ContainsKey(subName))
            {
                dictionary[subName].Add(element);
            }
            else
            {
                dictionary.Add(subName, new List<GetItem> {element});
            }
        }
        
        private static void AddToDictionary(IDictionary<string, List<UseItem>> dictionary, string subName, UseItem element)
        {
            if (dictionary.ContainsKey(subName))
            {
                dictionary[subName].Add(element);
            }
            else
            {
                dictionary.Add(subName, new List<UseItem> {element});
            }
        }
        
        private static void AddToDictionary(IDictionary<string, List<HintOption>> dict, string subName, HintOption element)
        {
            if (dict.ContainsKey(subName))
            {
                dict[subName].Add(element);
            }
            else
            {
                dict.Add(subName, new List<HintOption> {element});
            }
        }
    }
}
