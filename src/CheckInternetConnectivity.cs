/*
 * Checks that a given URL is reachable and answers with an expected marker, then reports the
 * result through callbacks and a public host value. BeginCheck resets the state, stores the
 * callbacks, and starts two coroutines side by side: the request in Checking_Temp and a timer in
 * Waiting. A good response stops the timer and calls the success callback. Otherwise the request
 * path stops the timer and calls the failure callback. If the timer ends first, it stops every
 * coroutine and fails through Fail. ResolvingDomainName offers another route: it tries each DNS
 * address of the host in turn through Checking.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections;

public sealed class CheckInternetConnectivity : MonoBehaviour
{
    private static CheckInternetConnectivity _instance = null;
    /// <summary>
    /// Lazily creates a persistent GameObject that carries the single shared component, which
    /// survives scene loads.
    /// </summary>
    public static CheckInternetConnectivity GetInstance()
    {
        if (_instance == null)
        {
            GameObject checkerObject = new GameObject("CheckInternetConnectivityObject");
            _instance = checkerObject.AddComponent<CheckInternetConnectivity>();
            DontDestroyOnLoad(checkerObject);
        }
        return CheckInternetConnectivity._instance;
    }

    /// <summary>
    /// After a successful check, this holds the host of the URL that passed. Any failure leaves it
    /// empty. ServerClock uses it to rewrite its own request URL.
    /// </summary>
    public string ResolvedIPAddress { get; private set; }

    Action OnSucceeded = null;
    Action OnFailed = null;
    /// <summary>
    /// These flags let Fail and Success fire their callbacks at most once per BeginCheck.
    /// </summary>
    bool timeOut = false;
    bool failed = false;
    bool succeeded = false;

    void Start()
    {
    }

    private void OnApplicationQuit()
    {
        StopCoroutine("Checking");
    }

    public void BeginCheck(string cicres, Action onSucceeded, Action onFailed, float timeOutTime = 7f)
    {
        timeOut = false;
        failed = false;
        succeeded = false;
        ResolvedIPAddress = string.Empty;
        OnSucceeded = onSucceeded;
        OnFailed = onFailed;
        // Both coroutines are started by name, so StopCoroutine with the same names can cancel
        // each one.
        StartCoroutine("Checking_Temp", cicres);
        StartCoroutine("Waiting", timeOutTime);
    }

    public void ForceStop()
    {
        StopAllCoroutines();
    }

    IEnumerator Checking_Temp(string cicres)
    {
        if (string.IsNullOrEmpty(cicres))
        {
            Fail();
            yield break;
        }

        // Adds a random query value from 0 to 32767 so that repeated checks request differing
        // URLs.
        using (WWW www = new WWW(string.Format("{0}?randomness={1}", cicres, UnityEngine.Random.Range(0, 32768))))
        {
            yield return www;

            if (www.error == null && www.isDone && !timeOut)
            {
                StopCoroutine("Waiting");

                // The body is split on '*' with empty parts dropped, and only the first part is
                // compared with the marker.
                string[] checkValue = www.text.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);

                if (checkValue.Length > 0 && checkValue[0] == "FENNENIX")
                {
                    ResolvedIPAddress = new Uri(cicres).DnsSafeHost;
                    OnSucceeded();
                    yield break;
                }
            }

            // Reached on a request error, a non-matching body or a timeout. It calls OnFailed
            // directly rather than through Fail, so the failed flag stays unset.
            StopCoroutine("Waiting");
            ResolvedIPAddress = string.Empty;
            OnFailed();
        }
    }

    IEnumerator Checking(string cicres)
    {
        if (string.IsNullOrEmpty(cicres))
        {
            Fail();
            yield break;
        }

        using (WWW www = new WWW(string.Format("{0}?randomness={1}", cicres, UnityEngine.Random.Range(0, 32768))))
        {
            yield return www;

            if (www.error == null && www.isDone && !timeOut)
            {
                string[] checkValue = www.text.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);

                if (checkValue.Length > 0 && checkValue[0] == "FENNENIX")
                {
                    ResolvedIPAddress = new Uri(cicres).DnsSafeHost;
                    yield break;
                }
            }

            ResolvedIPAddress = string.Empty;
        }
    }

    IEnumerator ResolvingDomainName(string url)
    {
        IPAddress[] ipAddresses = null;
        Uri uri = new Uri(url);
        try
        {
            // A DNS lookup failure of any kind ends in Fail.
            IPHostEntry host = Dns.GetHostEntry(uri.DnsSafeHost);
            ipAddresses = host.AddressList;
        }
        catch (Exception)
        {
            Fail();
            yield break;
        }

        if (ipAddresses != null)
        {
            int iter = 0;
            while (iter < ipAddresses.Length)
            {
                // Swaps the host name in the URL for one address, then waits for Checking to
                // finish before trying the next. The first address that sets ResolvedIPAddress
                // wins.
                string toBeTested = url.Replace(uri.DnsSafeHost, ipAddresses[iter].ToString());
                yield return StartCoroutine("Checking", toBeTested);

                if (!string.IsNullOrEmpty(ResolvedIPAddress))
                {
                    StopCoroutine("Waiting");
                    Success();
                    yield break;
                }

                ++iter;
            }
        }

        Fail();
    }

    IEnumerator Waiting(float time)
    {
        yield return new WaitForSeconds(time);
        // Setting timeOut makes a late response count as failed. ForceStop also cancels the
        // request coroutine.
        timeOut = true;
        ForceStop();
        Fail();
    }
	
	private void Fail()
	{
		if (!failed)
		{
			failed = true;
			OnFailed();
		}
	}
	
	private void Success()
	{
		if (!succeeded)
		{
			succeeded = true;
			OnSucceeded();
		}
	}
}
