/*
 * Runs the startup screen: it plays the logo clip, downloads the essential bundles, checks for a
 * new version, and moves to RootScene once all three are done. Start launches these as parallel Rx
 * streams that share three completion flags and has_new_version. The per-frame gate completes only
 * when logo_finished, download_finished and newversion_finished are all true. The logo timer
 * decides whether to show the loading bar and the update notice, and the download stream feeds
 * progress into that bar. Promotion refresh, re-login and account lookup run alongside and do not
 * hold back the jump.
 */
using DG.Tweening;
using LitJson;
using OTTUtils_1_0;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Logo : MonoBehaviour {
    public GameObject anim;
    public AudioSource au;
    public Image _slider;
    public GameObject dangbei_Img;
    public Text jiazai_text;
    public GameObject bg_blue;
    public Transform loading_gushi;

    public GameObject gengxin_panel;
    public Text genxin_tishi_text;
    public AudioClip _clip_gengxin;
    /// <summary>
    /// Loading captions, chosen by how far the download has progressed.
    /// </summary>
    string[] _texts = new string[5] {
            "正在加载主题场景……",
            "正在加载学习资源……",
            "正在加载图片资源……",
            "正在加载音频资源……",
            "正在加载字体资源……"
        };
    bool has_new_version;
    bool logo_finished;
    bool download_finished;
    bool newversion_finished;
    void Start() {
        TraceHelper.Trace("app_start");
        
        
        if (AppConfig.targetPlatform == TargetPlatform.DangBei) {
            dangbei_Img.SetActive(true);
        } else {
            dangbei_Img.SetActive(false);
        }
        PopupManager.GetInstance()._cb_back = () => {


        };
     
        // Polls every frame. When TakeWhile stops, the completion callback runs once, so the scene
        // jump happens on the frame after the last flag turns true.
        Observable.EveryUpdate()
            .TakeWhile(_ => !logo_finished || !download_finished || !newversion_finished)
            .Subscribe(_ => { }, () => {
                TraceHelper.Trace("jump_to_rootscene");
                TraceHelper.Flush();
                AssetBundle.LoadFromFile(Application.temporaryCachePath + "/" + AppConfig.EssentialBundles[0]);
                Navigator.JumpTo("RootScene");
            })
            .AddTo(this);
        Observable.Timer(TimeSpan.FromSeconds(au.clip.length))
            .ObserveOnMainThread()
            .SelectMany(_ => {
                TraceHelper.Trace("logo_anim_finished");
                logo_finished = true;

                DestroyImmediate(anim.gameObject);
                DestroyImmediate(dangbei_Img.gameObject);
                // The loading UI appears only if something is still pending: an unfinished
                // download or an update notice.
                if (!download_finished || has_new_version) {
                    bg_blue.SetActive(true);
                    loading_gushi.GetChild(UnityEngine.Random.Range(0, loading_gushi.childCount))
                        .gameObject.SetActive(true);

                    _slider.transform.parent.gameObject.SetActive(true);
                    jiazai_text.gameObject.SetActive(true);
                }

                // has_new_version is read only here. A version result that arrives after the logo
                // timer sets the flag but shows no panel.
                if (has_new_version) {
                    gengxin_panel.SetActive(true);

                    au.Stop();
                    au.clip = _clip_gengxin;
                    au.Play();

                    return Observable.Timer(TimeSpan.FromSeconds(_clip_gengxin.length))
                        .Do(__ => {

                            newversion_finished = true;
                            gengxin_panel.SetActive(false);
                        });
                } else {
                    newversion_finished = true;
                    return Observable.Return(0L);
                }
            })
            .Subscribe()
            .AddTo(this);

        CacheHelper.GetFreeGames()
            .ContinueWith(DownloadManager.DownloadMulti(AppConfig.EssentialBundles))
            .Subscribe(dms => {



                if (dms.progress != null) {
                    _slider.fillAmount = (float)dms.progress[0] / dms.progress[1];
                    // Maps progress to one of the five captions. At 0.5, 0.5*5=2.5 floors to 2,
                    // the third caption. At 1.0 the index 5 is clamped to 4.
                    jiazai_text.text = _texts[Mathf.Clamp(Mathf.FloorToInt(_slider.fillAmount * _texts.Length), 0, _texts.Length - 1)];
                }
                // A non-null paths marks the end of the download, so the bar is forced to full.
                if (dms.paths != null) {
                    download_finished = true;

                    _slider.fillAmount = 1;
                    jiazai_text.gameObject.SetActive(false);
                }
            }, ex => {
                TraceHelper.Trace("download_failed_in_logo");
                TraceHelper.Flush();
                // Any failure in the download chain is fatal: the app quits from the error popup's
                // callback.
                WisGlobal3.WisDo("Error", null, o => {
                    Debug.LogError("No Net Quit");
                    Application.Quit();
                });
            })
            .AddTo(this);
 

        CacheHelper.CheckNewVersion().ObserveOnMainThread().Subscribe(tq => {
            if (tq != null) {
                has_new_version = true;
                genxin_tishi_text.text = tq;
            }
        })
            .AddTo(this);
        CacheHelper.UpdatePromotion().Subscribe(_ => { }, e => Debug.LogException(e));
        CacheHelper.ReLogin().Subscribe(_ => {

            TraceHelper.Login();
            CacheHelper.GetAccountInfo(0);
        }, e => Debug.LogException(e));
    }
}
