// Stand-in for Android.Speech and Android.Speech.Tts: this device has no microphone, no speech
// recognition service and no text-to-speech engine; the calls are accepted and nothing is heard or said.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Speech
{
	public enum SpeechRecognizerError { NetworkTimeout = 1, Network = 2, Audio = 3, Server = 4, Client = 5, SpeechTimeout = 6, NoMatch = 7, RecognizerBusy = 8, InsufficientPermissions = 9 }

	public static partial class RecognizerIntent
	{
		public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
		public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
		public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
		public const string ExtraMaxResults = "android.speech.extra.MAX_RESULTS";
		public const string ExtraPartialResults = "android.speech.extra.PARTIAL_RESULTS";
		public const string ExtraPreferOffline = "android.speech.extra.PREFER_OFFLINE";
	}

	public partial interface IRecognitionListener : IJavaObject
	{
		void OnBeginningOfSpeech();
		void OnBufferReceived(byte[] buffer);
		void OnEndOfSpeech();
		void OnError(SpeechRecognizerError error);
		void OnEvent(int eventType, Bundle @params);
		void OnPartialResults(Bundle partialResults);
		void OnReadyForSpeech(Bundle @params);
		void OnResults(Bundle results);
		void OnRmsChanged(float rmsdB);
	}

	public partial class SpeechRecognizer : Java.Lang.Object
	{
		public const string ResultsRecognition = "results_recognition";

		private IRecognitionListener m_listener;

		public static bool IsRecognitionAvailable(Context context) { return false; }
		public static SpeechRecognizer CreateSpeechRecognizer(Context context) { return new SpeechRecognizer(); }

		public void SetRecognitionListener(IRecognitionListener listener) { m_listener = listener; }
		public void StartListening(Intent recognizerIntent) { }
		public void StopListening() { }
		public void Cancel() { }
		public void Destroy() { }
	}
}

namespace Android.Speech.Tts
{
	public enum OperationResult { Error = -1, Success = 0, Stopped = -2 }
	public enum QueueMode { Flush = 0, Add = 1 }
	public enum LanguageAvailableResult { MissingData = -1, NotSupported = -2, Available = 0 }

	public partial class TextToSpeech : Java.Lang.Object
	{
		public partial interface IOnInitListener : IJavaObject
		{
			void OnInit(OperationResult status);
		}

		/// <summary>No engine here: the listener is told that start-up failed.</summary>
		public TextToSpeech(Context context, IOnInitListener listener)
		{
			if (listener != null)
				listener.OnInit(OperationResult.Error);
		}

		public LanguageAvailableResult SetLanguage(Java.Util.Locale loc) { return LanguageAvailableResult.NotSupported; }
		public OperationResult Speak(string text, QueueMode queueMode, System.Collections.Generic.IDictionary<string, string> @params) { return OperationResult.Error; }
	}
}
