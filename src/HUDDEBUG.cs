/*
 * Mirrors log messages onto this object's TextMesh while enabled. It keeps at most 20 timestamped
 * lines and drops the oldest every five seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
[RequireComponent(typeof(TextMesh))]
public class HUDDEBUG : MonoBehaviour {
    private TextMesh label;
    private List<string> logs;
    private float dt;
    private string cached;

    void Start() {
    }

    void OnEnable() {
        UnityEngine.Application.RegisterLogCallback(HandleLog);

        // The list is recreated on every enable, so lines from before a disable are lost.
        logs = new List<string>();
        label = gameObject.GetComponent<TextMesh>();
    }

    void OnDisable() {
        UnityEngine.Application.RegisterLogCallback(null);
    }

    void Update() {
        dt += UnityEngine.Time.deltaTime;

        // New messages do not reset the timer: three lines with no new logs are gone after about
        // 15 seconds.
        if (dt >= 5f) {
            dt = 0f;

            if (logs.Count > 0) {
                logs.RemoveAt(0);
                Print();
            }
        }
    }

    public void HandleLog(string logString, string stackTrace, LogType type) {
        logs.Add(string.Format("{0}\t{1}",
            System.DateTime.Now.ToLongTimeString(),
            logString));

        if (logs.Count > 20) logs.RemoveAt(0);

        Print();
    }


    private void Print() {
        StringBuilder sb = new StringBuilder();

        foreach (string log in logs) {
            sb.AppendLine(log);
        }

        cached = sb.ToString();

        if (label.text != cached) label.text = cached;
    }
}
