// Stand-in for the Everyplay SDK (game-play recording and sharing): headless, nothing is recorded,
// played or shared; the calls are only logged. ReadyForRecording is never raised (no recorder here).
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public static event ReadyForRecordingDelegate ReadyForRecording;
    public static void Show() => Debug.Log("[Everyplay] Show");
    public static void PlayLastRecording() => Debug.Log("[Everyplay] PlayLastRecording");
    public static void ShowSharingModal() => Debug.Log("[Everyplay] ShowSharingModal");
}
