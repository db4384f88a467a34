/*
 * Plays up to three splash images one after another, then activates scene 1 once the last one has
 * faded out. The first two come from optional PNG files under the data folder, and the third is
 * always shown. The object survives the scene change through DontDestroyOnLoad; after the new
 * scene is active, it fades its panel out and destroys itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameSettings
{
    public class SplashLoader : MonoBehaviour
    {
        public Image splashPanel;

        public Image[] splashList;
        /// <summary>
        /// Index 2 starts true, so the last splash always plays and the callback that sets
        /// _splashDone is always scheduled.
        /// </summary>
        private readonly bool[] _splashInit = { false, false , true};

        private bool _splashDone;

        private static GameObject _loader;

        private void Awake()
        {
            _loader = gameObject;
            DontDestroyOnLoad(_loader);
        }

        private void Start()
        {
            if (System.IO.File.Exists(Application.dataPath + "/Splash/1.png"))
            {
                var fileData = System.IO.File.ReadAllBytes(Application.dataPath + "/Splash/1.png");
                var tex = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24,false)
                {
                    filterMode = FilterMode.Trilinear
                };
                // LoadImage resizes the texture to the PNG's own size, so the constructor
                // dimensions do not limit the image.
                tex.LoadImage(fileData);
                var sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height),new Vector2(0.5f,0.5f),100f);
                splashList[0].sprite = sprite;
                splashList[0].SetNativeSize();
                _splashInit[0] = true;
            }
            if (System.IO.File.Exists(Application.dataPath + "/Splash/2.png"))
            {
                var fileData = System.IO.File.ReadAllBytes(Application.dataPath + "/Splash/2.png");
                var tex = new Texture2D(1920, 1080, TextureFormat.RGB24, false)
                {
                    filterMode = FilterMode.Bilinear
                };
                tex.LoadImage(fileData);
                var sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height),new Vector2(0.5f,0.5f),100f);
                splashList[1].sprite = sprite;
                splashList[1].SetNativeSize();
                _splashInit[1] = true;
            }

            StartCoroutine(Utils.DelayedAction(0.25f, () =>
            {
                // index counts only the enabled splashes, so the timing closes up around a missing
                // file. With all three, the fade-in/out offsets are 0/2.25, 2.5/4.5 and 5/6.75
                // seconds; with only the third, they are 0/2.25.
                byte index = 0;
                for (int i = 0; i < _splashInit.Length; i++)
                {
                    if (!_splashInit[i]) continue;
                    index++;
                    StartCoroutine(Utils.FadeFromTo(0f, 1f, splashList[i], 0.25f, 2.5f * (index - 1)));
                    if (i == 2)
                    {
                        StartCoroutine(Utils.FadeFromTo(1f, 0f, splashList[i], 0.25f, 2.25f * index,
                            () => { _splashDone = true; }));
                    }
                    else
                    {
                        StartCoroutine(Utils.FadeFromTo(1f, 0f, splashList[i], 0.25f, 2.25f * index));
                    }
                }
                StartCoroutine(Utils.DelayedAction(0.25f, () => { StartCoroutine(LoadMenuScene()); }, true));
            }, true));
        }

        private IEnumerator LoadMenuScene()
        {
            yield return null;
            var asyncOperation = SceneManager.LoadSceneAsync(1);
            // Unity holds an async load at 0.9 progress while activation is withheld, so the scene
            // waits here until _splashDone is set.
            asyncOperation.allowSceneActivation = false;

            while (!asyncOperation.isDone)
            {
                if (asyncOperation.progress >= 0.9f)
                    asyncOperation.allowSceneActivation = _splashDone;
                yield return null;
            }
            // Runs after the new scene is active: the panel fades, and then the persistent loader
            // is destroyed.
            StartCoroutine(Utils.FadeFromTo(1f, 0f, splashPanel, 0.5f, 0, () => 
            {
                Destroy(_loader);
            }));
        }
    }
}
