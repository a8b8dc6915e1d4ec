// Stand-in for NativeShare (native share sheet plug-in): logs what it was asked to share and keeps the last request for the host to read.
using UnityEngine;

public class NativeShare
{
    static NativeShare instance;

    public string LastBody;
    public string LastImagePath;
    public string LastUrl;
    public string LastSubject;
    public int ShareCount;

    public static NativeShare GetInstance()
    {
        if (instance == null) instance = new NativeShare();
        return instance;
    }

    public void Share(string body, string pathToImage, string url, string subject)
    {
        LastBody = body;
        LastImagePath = pathToImage;
        LastUrl = url;
        LastSubject = subject;
        ShareCount++;
        Debug.Log(string.Format("NativeShare.Share: body=\"{0}\" image=\"{1}\" url=\"{2}\" subject=\"{3}\"", body, pathToImage, url, subject));
    }
}
