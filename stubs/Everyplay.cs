// Stand-in for Everyplay, the replay recording and sharing service: it keeps whether it records,
// the recording's metadata and the thumbnails taken, and prints what the service would show.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Everyplay {
	public static int ThumbnailsTaken;
	static bool recording;
	static Texture2D thumbnailTarget;
	static Dictionary<string, object> metadata = new Dictionary<string, object>();
	static Dictionary<string, object> lastRecording = new Dictionary<string, object>();

	public static bool IsRecordingSupported() => true;
	public static bool IsRecording() => recording;

	public static void StartRecording() {
		recording = true;
		metadata = new Dictionary<string, object>();
	}

	public static void StopRecording() {
		recording = false;
		lastRecording = metadata;
	}

	public static void SetMetadata(string key, object value) {
		metadata[key] = value;
	}

	public static void SetThumbnailTargetTexture(Texture2D texture) {
		thumbnailTarget = texture;
	}

	public static void TakeThumbnail() {
		if(recording && thumbnailTarget != null) {
			ThumbnailsTaken++;
		}
	}

	public static void ShowSharingModal() => Show("sharing of the last recording");
	public static void PlayLastRecording() => Show("the last recording");
	public static void ShowWithPath(string path) => Show(path);

	static void Show(string what) {
		Debug.Log("Everyplay shows " + what + " (" + string.Join(", ", lastRecording.Select(m => m.Key + " " + m.Value)) + ")");
	}
}
