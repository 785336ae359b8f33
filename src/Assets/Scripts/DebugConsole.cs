/*
 * Copies Unity log messages into an on-screen list while the component is enabled. Each message
 * clones the hidden Template row under Log content. Clicking a row shows that message and its
 * stack trace in the StackTrace panel. The message and stack-trace lists grow together, so one row
 * index addresses both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour
{
    private Dictionary<string, Transform> _transforms;
    private List<string> _logs;
    private List<string> _stackTraces;

    private void Awake ()
    {
        _transforms = new Dictionary<string, Transform> ();
        _transforms.Add ("Log.Content", transform.Find ("Log/Viewport/Content"));
        _transforms.Add ("StackTrace.Content", transform.Find ("StackTrace/Viewport/Content"));
        _transforms.Add ("StackTrace.TextField", transform.Find ("StackTrace/Viewport/Content/TextField"));
        _logs = new List<string> ();
        _stackTraces = new List<string> ();
    }

    private void OnEnable ()
    {
        // The handler is registered in OnEnable and removed in OnDisable, so messages logged while
        // the console is disabled are not captured.
        Application.RegisterLogCallback (HandleLog);
    }

    private void OnDisable ()
    {
        Application.RegisterLogCallback (null);
    }
    
    private void HandleLog (string _log, string _stackTrace, LogType _type)
    {
        // The log type is ignored, and every message is listed the same way.
        Insert(_log, _stackTrace);
    }

    private void Insert(string _log, string _stackTrace)
    {
        Transform content = _transforms ["Log.Content"];

        GameObject template = content.Find ("Template").gameObject;
        GameObject instance = Instantiate (template);
        instance.transform.SetParent (content, false);

        // The index is taken before the two Add calls, so the first message gets 0, which is its
        // position in both lists. The click lambda captures this per-call local.
        int index = _stackTraces.Count;
        instance.name = string.Format ("Log[{0}]", index);
        instance.SetActive (true);

        Button button = instance.GetComponent<Button> ();
        button.onClick.AddListener (() =>
        {
            OnClicked(index);
        });

        Text textField = instance.transform.Find ("TextField").GetComponent<Text> ();
        textField.text = _log;

        _logs.Add (_log);
        _stackTraces.Add (_stackTrace);
    }

    private void OnClicked (int _index)
    {
        Transform content = _transforms ["StackTrace.Content"];
        Text textField = content.Find ("TextField").GetComponent<Text> ();
        textField.text = _logs [_index] + "\n" + _stackTraces [_index];
    }
}
