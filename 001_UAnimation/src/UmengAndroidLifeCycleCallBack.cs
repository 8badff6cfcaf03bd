/*
 * Forwards Unity's pause, resume and quit events to Umeng Analytics from an object kept alive
 * across scene loads.
 */
using UnityEngine;
using Umeng;
public class UmengAndroidLifeCycleCallBack : MonoBehaviour
{


    void Awake()
    {

        DontDestroyOnLoad(transform.gameObject);
    }

    

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Analytics.onPause();
        }
        else
        {
            Analytics.onResume();
        }
    }

    void OnApplicationQuit()
    {

        Analytics.onKillProcess();
    }
}
