/*
 * Keeps a clock taken from a server time URL and falls back to local time until it is synced. Init
 * or RetrySync starts Sync. Sync needs CheckInternetConnectivity to have already set
 * ResolvedIPAddress, and swaps that value in for the URL's host. A good reply is parsed as a
 * DateTime and starts TickTok, which advances the copy one second per second. Pausing drops the
 * sync and stops all coroutines, and resuming syncs again.
 */
using UnityEngine.Networking;
using UnityEngine;
using System;
using System.Collections;

public sealed class ServerClock : MonoBehaviour
{
    private static ServerClock _instance;

    public string ClockUrl { get; private set; }

    public bool IsSynced { get; private set; }

    public bool IsSyncing { get; private set; }

    /// <summary>
    /// Valid only while IsSynced holds. Now and Today read it only then.
    /// </summary>
    public DateTime _now;

    private System.Object lockObject = new System.Object();

    public DateTime Now
    {
        get
        {
            if (IsSynced)
                return _now;
            return DateTime.Now;
        }
    }

    public DateTime Today
    {
        get
        {
            if (IsSynced)
                return _now.Date;
            return DateTime.Today;
        }
    }

    public Action AfterSyncedAction { get; set; }

    /// <summary>
    /// Reuses a scene object named "ServerClock", adding the component if it is missing. Only an
    /// object created here is marked to survive scene loads.
    /// </summary>
    public static ServerClock GetInstance()
    {
        if (_instance != null)
            return (ServerClock._instance);

        GameObject clockObject = GameObject.Find("ServerClock");

        if (clockObject == null)
        {
            clockObject = new GameObject("ServerClock");
            DontDestroyOnLoad(clockObject);
            _instance = clockObject.AddComponent<ServerClock>();
        }
        else
        {
            _instance = clockObject.GetComponent<ServerClock>();
            if (_instance == null)
                _instance = clockObject.AddComponent<ServerClock>();
        }

        return (ServerClock._instance);
    }

    void Start()
    {
    }
	
	private void OnApplicationPause(bool pause)
	{
		// Stopping coroutines also halts TickTok, so IsSynced is cleared rather than let Now
		// report a frozen time.
		if (pause)
		{
			IsSynced = false;
			StopAllCoroutines();
		}
		else
		{
			StartCoroutine("Sync");
		}
	}

    /// <summary>
    /// 初始化伺服器時間
    /// </summary>
    /// <param name="clockUrl">伺服器時間的網址</param>
    /// <param name="afterSyncedAction">時間同步完成後呼叫的Callback</param>
    public void Init(string clockUrl, Action afterSyncedAction = null)
    {
        this.ClockUrl = clockUrl;
        this.AfterSyncedAction = afterSyncedAction;
        this.IsSyncing = true;

        StartCoroutine("Sync");
    }

    public void RetrySync(Action afterSyncedAction = null)
    {
        lock (lockObject)
        {
            // Only an idle, unsynced clock restarts. The lock keeps the check and the state change
            // together when calls come from several threads.
            if (!IsSynced && !IsSyncing)
            {
                this.AfterSyncedAction = afterSyncedAction;
                this.IsSynced = false;
                this.IsSyncing = true;

                StartCoroutine("Sync");
            }
        }
    }

    IEnumerator Sync()
    {
        // Adds a random value from 0 to 9999 so that each sync requests a different URL.
        string downloadURL = string.Format("{0}?random={1}", ClockUrl, UnityEngine.Random.Range(0, 10000));

        // Without a host from a completed connectivity check, the sync ends unsynced and idle and
        // makes no request.
        if (string.IsNullOrEmpty(CheckInternetConnectivity.GetInstance().ResolvedIPAddress))
        {
            IsSynced = false;
            IsSyncing = false;
            yield break;
        }

        Uri uri = new Uri(downloadURL);
        string ret = downloadURL.Replace(uri.DnsSafeHost, CheckInternetConnectivity.GetInstance().ResolvedIPAddress);

        using (WWW www = new WWW(ret))
        {
            yield return www;

            if (www.error == null && www.isDone)
            {
                // The reply body must be text that DateTime.Parse accepts.
                _now = DateTime.Parse(www.text);
                IsSynced = true;

                if (AfterSyncedAction != null)
                {
                    AfterSyncedAction();
                    // The callback runs once per sync and is then cleared, so a later resume sync
                    // does not repeat it.
                    AfterSyncedAction = null;
                }

                IsSyncing = false;

                StartCoroutine("TickTok");
            }
            else
            {
                IsSynced = false;
                IsSyncing = false;
            }
        }
    }

    IEnumerator TickTok()
    {
        while (true)
        {
            // Each wait adds exactly one second, so between syncs _now follows the seconds counted
            // here, not a fresh server reading.
            yield return new WaitForSeconds(1f);
            _now = _now.AddSeconds(1);
        }
    }
}
