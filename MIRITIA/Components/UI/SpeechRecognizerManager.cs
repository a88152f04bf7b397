/*
 * Runs a speech recognizer in a loop and passes each recognised phrase to subscribers of
 * OnVoiceCommand. The constructor creates the recognizer with this object as its listener and
 * prepares a free-form US English intent with partial results and up to five results;
 * StartListening starts a session with it. OnResults passes the top match to the event and calls
 * Restart, which tears down and recreates the recognizer and listens again. OnError does the same
 * for timeout, no-match and busy errors. Destroy sets a flag that blocks any further restart.
 */
using System;
using Android.Speech;
using Android.Media;
using Android.Content;
using Java.Lang;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;

namespace MIRITIA.Components.UI
{
   public class SpeechRecognizerManager : Java.Lang.Object, IRecognitionListener, TextToSpeech.IOnInitListener
   {
      private Context m_context;
      private SpeechRecognizer m_speech;
      private Intent m_speechIntent;
      /// <summary>
      /// Set by Destroy; Restart checks it so callbacks that arrive afterwards do not start a new
      /// session.
      /// </summary>
      private bool m_bDestroyed;

      private AudioManager audioManager;
      /// <summary>
      /// Music stream volume read at construction; muteAudio restores it plus one.
      /// </summary>
      private int musicLevel;

      public delegate bool EventHandler_VoiceCommand(string command);
      public event EventHandler_VoiceCommand OnVoiceCommand;
      /// <summary>
      /// Last recognised text, or the error name after a failure.
      /// </summary>
      public string Words;

      public SpeechRecognizerManager(Context _context)
      {
         m_context = _context;
         m_bDestroyed = false;
         Words = "";
         m_speech = SpeechRecognizer.CreateSpeechRecognizer(m_context);
         m_speech.SetRecognitionListener(this);
         m_speechIntent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
         m_speechIntent.PutExtra(RecognizerIntent.ExtraLanguageModel, "free_form");
         m_speechIntent.PutExtra(RecognizerIntent.ExtraLanguage, "en-US");
         m_speechIntent.PutExtra(RecognizerIntent.ActionRecognizeSpeech, RecognizerIntent.ExtraPreferOffline);
         m_speechIntent.PutExtra(RecognizerIntent.ExtraPartialResults, true);
         m_speechIntent.PutExtra(RecognizerIntent.ExtraMaxResults, 5);

         audioManager = (AudioManager)m_context.GetSystemService(Context.AudioService);
         musicLevel = audioManager.GetStreamVolume(Stream.Music);

      }

      private void Restart()
      {
         if (!m_bDestroyed)
         {
            if (m_speech != null)
            {
               m_speech.Cancel();
               m_speech.Destroy();
               // A fresh recognizer is created, this object is registered again as its listener,
               // and the intent is copied before listening starts again.
               m_speech = SpeechRecognizer.CreateSpeechRecognizer(m_context);
               m_speech.SetRecognitionListener(this);
               m_speechIntent = new Intent(m_speechIntent);
            }
            StartListening();
         }
      }

      public void Destroy()
      {
         m_bDestroyed = true;
         StopListening();
         m_speech.Destroy();
      }

      public void StartListening()
      {
         m_speech.StartListening(m_speechIntent);
      }

      public void StopListening()
      {
         m_speech.Cancel();
         m_speech.StopListening();
      }

      public void OnBeginningOfSpeech()
      {

      }

      public void OnBufferReceived(byte[] buffer)
      {

      }

      public void OnEndOfSpeech()
      {

      }

      public void OnError([GeneratedEnum] SpeechRecognizerError error)
      {
         // Words receives the error's enum name.
         Words = error.ToString();

         // Only these three errors restart listening; any other error leaves the recognizer
         // stopped.
         if (error == SpeechRecognizerError.SpeechTimeout
             || error == SpeechRecognizerError.NoMatch 
             || error == SpeechRecognizerError.RecognizerBusy)
         {
            this.Restart();
         }
      }

      public void OnEvent(int eventType, Bundle @params)
      {

      }

      public void OnPartialResults(Bundle partialResults)
      {

      }

      public void OnReadyForSpeech(Bundle @params)
      {

      }

      public void OnResults(Bundle results)
      {

         // The key literal is the value of SpeechRecognizer.ResultsRecognition; a missing, empty
         // or blank top result restarts listening instead.
         if (results != null && results.ContainsKey("results_recognition") && results.GetStringArrayList("results_recognition") != null && results.GetStringArrayList("results_recognition").Count > 0 && results.GetStringArrayList("results_recognition")[0].Trim().Length > 0)
         {
            var matches = results.GetStringArrayList(SpeechRecognizer.ResultsRecognition);

            if (matches == null)
            {
               Words = "Null";
            }
            else if (matches.Count == 0)
            {
               Words = "";
            }
            else
            {
               Words = matches[0];

               // Restart sits inside this check, so with no subscriber the loop ends after the
               // first usable result.
               if (OnVoiceCommand != null)
               {
                  OnVoiceCommand(Words);//匹配语音内容
                  Restart();//匹配到语音内容后重新开始录音
               }
            }
         }
         else
         {
            this.Restart();
         }
      }

      public void OnRmsChanged(float rmsdB)
      {

      }

      public void OnInit([GeneratedEnum] OperationResult status)
      {
      }

      void muteAudio(bool mute)
      {
         try
         {
            // Muting sets the music stream to 0; unmuting sets it to the saved level plus one,
            // with no sound or vibration feedback.
            if (mute)
               audioManager.SetStreamVolume(Stream.Music, 0, VolumeNotificationFlags.RemoveSoundAndVibrate);
            else
               audioManager.SetStreamVolume(Stream.Music, musicLevel + 1, VolumeNotificationFlags.RemoveSoundAndVibrate);
         }
         catch (System.Exception)
         {
            if (audioManager == null)
               return;
            if (mute)
               audioManager.SetStreamVolume(Stream.Music, 0, VolumeNotificationFlags.RemoveSoundAndVibrate);
            else
               audioManager.SetStreamVolume(Stream.Music, musicLevel + 1, VolumeNotificationFlags.RemoveSoundAndVibrate);
         }
      }
   }

}
