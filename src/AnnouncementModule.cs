using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One announcement of the game's servers. Data may carry a gift: "[encoded]" followed by the
/// Base64 of "Title:runtime_content_add:star:Amount", which UIAnnouncementView pays out.
/// </summary>
[Serializable]
public class AnnouncementInfo
{
    public string ID = string.Empty;
    public string Title = string.Empty;
    public string Contents = string.Empty;
    public string Data = string.Empty;
}

/// <summary>
/// Shows, one after the other, the announcements that the contents server lists at
/// "{ContentsServerAddress}/Android/announcements.json" (a JSON array of objects with ID, Title,
/// Contents and Data). Each is shown once a run; one whose "Announcement.{ID}" flag is stored (set
/// by UIAnnouncementView when "do not show again" is on) is never shown again. The first call
/// fetches the list, a failed fetch is tried again by the next call.
/// </summary>
public sealed class AnnouncementModule : MonoBehaviour
{
    public const string AppPreferencePath = "AppPreference";
    private const string kPlatform = "Android";
    private const string kListName = "announcements.json";

    private static AnnouncementModule _instance;

    public static AnnouncementModule GetInstance()
    {
        if (_instance == null)
        {
            GameObject moduleObject = new GameObject("AnnouncementModule");
            DontDestroyOnLoad(moduleObject);
            _instance = moduleObject.AddComponent<AnnouncementModule>();
        }
        return _instance;
    }

    private enum FetchState { NotFetched, Fetching, Fetched }

    private FetchState state = FetchState.NotFetched;
    private readonly Queue<AnnouncementInfo> waiting = new Queue<AnnouncementInfo>();

    /// <summary>
    /// Shows the next announcement not shown yet in the scene's UIAnnouncementView; closing the
    /// view calls this again, so the rest follow. Nothing happens while the view is showing one.
    /// </summary>
    public void ShowNextAnnouncement()
    {
        if (state == FetchState.NotFetched)
        {
            StartCoroutine(Fetch());
            return;
        }
        if (state == FetchState.Fetching)
            return;

        UIAnnouncementView view = FindObjectOfType<UIAnnouncementView>();
        if (view == null || view.IsShown)
            return;

        while (waiting.Count > 0)
        {
            AnnouncementInfo info = waiting.Dequeue();
            string flag = FlagOf(info);
            if (Storage.Exist(flag))
                continue;

            // A gift pays as soon as it is shown, so it is marked at once and never paid twice.
            if (!string.IsNullOrEmpty(info.Data) && info.Data.StartsWith("[encoded]"))
                Storage.Save(flag, true);

            view.SetData(info);
            view.Show();
            return;
        }
    }

    private IEnumerator Fetch()
    {
        state = FetchState.Fetching;

        AppPreference preference = Resources.Load<AppPreference>(AppPreferencePath);
        if (preference == null || string.IsNullOrEmpty(preference.ContentsServerAddress))
        {
            state = FetchState.NotFetched;
            yield break;
        }

        string url = string.Format("{0}/{1}/{2}", preference.ContentsServerAddress, kPlatform, kListName);
        using (WWW www = new WWW(url))
        {
            yield return www;

            JSONNode parsed = www.error == null ? JSON.Parse(www.text) : null;
            JSONArray list = parsed == null ? null : parsed.AsArray;
            if (list == null)
            {
                Debug.LogWarning("Announcements not fetched: " + (www.error ?? "unreadable list"));
                state = FetchState.NotFetched;
                yield break;
            }

            foreach (JSONNode node in list)
            {
                waiting.Enqueue(new AnnouncementInfo
                {
                    ID = node["ID"].Value,
                    Title = node["Title"].Value,
                    Contents = node["Contents"].Value,
                    Data = node["Data"].Value
                });
            }
        }

        state = FetchState.Fetched;
        ShowNextAnnouncement();
    }

    private static string FlagOf(AnnouncementInfo info)
    {
        return string.Format("Announcement.{0}", info.ID);
    }
}
