using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.Events;

namespace DraveLio
{
    /// <summary>
    /// Singleton created by Initialize on a persistent GameObject; it shows Unity Ads interstitials
    /// or rewarded videos. Show checks connectivity, then stores the caller's callback and the
    /// unpause flag. It passes the ad result to the on* handlers, which restore timeScale if asked
    /// and run the callback one frame later. When no ad is ready it can open the ADNotLoaded scene,
    /// and a static flag stops that scene opening twice. A repeating timer also reports estimated
    /// play time, with the interval growing longer.
    /// </summary>
    public class ADManager : MonoBehaviour
    {
        public enum ADTypes
        {
            INTERSTITIAL = 0,
            REWARDED_VIDEO = 1
        }

        /// <summary>
        /// Receives true when an interstitial closes or a rewarded video finishes, and false on
        /// failure or when a rewarded video is not finished.
        /// </summary>
        public delegate void ADCallback(bool completed);

        const string KEY = "YOUR_APP_KEY";
        const bool TEST_MODE = false;
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;
        // Available ad types on this app, every chosen type should be added to this constant
        const int TYPES = INTERSTITIAL | REWARDED_VIDEO;

        //APPMETRICA ANALITICK
        int i = 0;
        /// <summary>
        /// mainTime sums the interval lengths between SendTime calls; timerAnaliticks is the
        /// current interval in seconds.
        /// </summary>
        float mainTime = 0;
        float timerAnaliticks = 5;


        /// <summary>
        /// Set once by Initialize; Show dereferences it, so Initialize must run before any Show
        /// call.
        /// </summary>
        private static ADManager instance;

        /// <summary>
        /// Only one callback is pending at a time; a new Show call replaces an earlier one.
        /// </summary>
        private ADCallback callback;
        /// <summary>
        /// Blocks a second ADNotLoaded scene from loading; that scene resets it when it closes.
        /// </summary>
        public static bool ADNotLoadedVisible;
        /// <summary>
        /// Written by every Show call; when true, each result handler sets timeScale back to 1.
        /// </summary>
        static bool m_unpause = false;
        public static bool allowGDPR = false;
        private static float nextCheckInternet;

        public void onInterstitialLoaded( bool isPrecache)
        {
        }

        /// <summary>
        /// Both failure handlers report false to the callback.
        /// </summary>
        public void onInterstitialFailedToLoad()
        {
            if (m_unpause == true)
            {
                Time.timeScale = 1;
            }
            StartCoroutine(Callback(false));
        }

        public void onInterstitialShown()
        {

        }

        public void onInterstitialClosed()
        {          
            if (m_unpause == true)
            {
                Time.timeScale = 1;
            }           
            StartCoroutine(Callback(true));
        }

        public void onInterstitialClicked()
        {

        }

        public void onRewardedVideoLoaded(bool precache)
        {
            
        }

        public void onRewardedVideoFailedToLoad()
        {
            if (m_unpause == true)
            {
                Time.timeScale = 1;
            }            
            StartCoroutine(Callback(false));
        }

        public void onRewardedVideoShown()
        {

        }

        public void onRewardedVideoFinished(double amount, string name)
        {
            if (m_unpause == true)
            {
                Time.timeScale = 1;
            }            
            StartCoroutine(Callback(true));
        }

        /// <summary>
        /// Receives every rewarded result other than Finished, so a skipped or failed video reports
        /// false.
        /// </summary>
        public void onRewardedVideoClosed(bool finished)
        {
            if (m_unpause == true)
            {
                Time.timeScale = 1;
            }
            StartCoroutine(Callback(false));
        }

        /// <summary>
        /// Waits one frame before invoking, then clears the callback, so it fires at most once per
        /// Show.
        /// </summary>
        IEnumerator Callback( bool value)
        {
            yield return null;
            if (callback != null)
            {
                callback(value);
                callback = null;
            }
        }

        /// <summary>
        /// When IAP.adDisabled is true this reports true without checking the network, unless
        /// ignoreADDisabled is set.
        /// </summary>
        public static bool InternetAvailable( bool ignoreADDisabled = false )
        {
            if (!ignoreADDisabled && IAP.adDisabled)
            {
                return true;
            }
            return !(Application.internetReachability == NetworkReachability.NotReachable);
        }

        /// <summary>
        /// Loads the NoInternet scene on top of the current one and freezes game time.
        /// </summary>
        public static void ShowNOInternetConnectionON()
        {
            SceneManager.LoadScene("NoInternet", LoadSceneMode.Additive);
            Time.timeScale = 0;
        }

        public static void ShowADNotLoaded()
        {
            if (ADNotLoadedVisible)
            {
                //ignore.
                return;
            }

            ADNotLoadedVisible = true;

            SceneManager.LoadScene("ADNotLoaded", LoadSceneMode.Additive);
        }

        void Start()
        {
            // The first play-time report comes after 5 seconds, then one every timerAnaliticks
            // seconds.
            InvokeRepeating("SendTime", 5f, timerAnaliticks);
            Advertisement.Initialize("YOUR_GAME_ID");
        }

        public static void Initialize()
        {
            if (instance != null)
            {
                return;
            }
            GameObject go = new GameObject("ADManager");
            DontDestroyOnLoad(go);

            instance = go.AddComponent<ADManager>();
        }

        public static void TrackInAppPurchase(float value)
        {
        }
        
        /// <summary>
        /// Returns true only when an ad was started. Being offline or having no ready ad returns
        /// false. The unpause flag is stored before either check.
        /// </summary>
        public static bool Show(ADTypes value, bool showADNotLoaded, ADCallback callback = null, bool unpause = true)
        {
            m_unpause = unpause;

            if (!InternetAvailable())
            {
                ShowNOInternetConnectionON();
                return false;
            }

            // Stored before the ad starts so the result handlers can find it.
            instance.callback = callback;

            switch (value)
            {
                case ADTypes.INTERSTITIAL:
                    if (Advertisement.IsReady())
                    {
                        GameEngine.Utils.OptimizeMemory();
                        // Uses the default placement; Failed goes to the failure handler and any
                        // other result counts as closed.
                        Advertisement.Show(new ShowOptions { resultCallback = result =>
                        {
                            if (result == ShowResult.Failed) instance.onInterstitialFailedToLoad();
                            else instance.onInterstitialClosed();
                        } });
                    }
                    else
                    {
                        if (showADNotLoaded)
                        {
                            ShowADNotLoaded();
                        }
                            // Reported whether or not the not-loaded popup was shown.
                            AppMetrica.Instance.ReportEvent("Нет рекламы для показа");
                            return false;
                    }
                    break;
                case ADTypes.REWARDED_VIDEO:
                    // Uses the rewardedVideo placement; only Finished counts as success.
                    if (Advertisement.IsReady("rewardedVideo"))
                    {
                        GameEngine.Utils.OptimizeMemory();
                        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = result =>
                        {
                            if (result == ShowResult.Finished) instance.onRewardedVideoFinished(0, "rewardedVideo");
                            else instance.onRewardedVideoClosed(false);
                        } });
                    }
                    else
                    {
                        if (showADNotLoaded)
                        {
                            ShowADNotLoaded();
                        }
                            AppMetrica.Instance.ReportEvent("Нет рекламы для показа");
                            return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Interval schedule: the twelfth report (60 s total) switches to 10-second steps, and the
        /// eighteenth (120 s) switches to 30-second steps, which then stay in place. Each switch
        /// restarts InvokeRepeating with the new delay.
        /// </summary>
        void SendTime()
        {
            i++;
            mainTime += timerAnaliticks;
            if (timerAnaliticks < 10 && i >= 12)
            {
                CancelInvoke("SendTime");
                timerAnaliticks = 10;
                InvokeRepeating("SendTime", 10f, timerAnaliticks);
            }
            else if (timerAnaliticks < 30 && i >= 18)
            {
                CancelInvoke("SendTime");
                timerAnaliticks = 30;
                InvokeRepeating("SendTime", 30f, timerAnaliticks);
            }
            // mainTime is the sum of the intervals rather than measured time.
            AppMetrica.Instance.ReportEvent("Среднее время в игре: " + mainTime);
        }
    }
}
