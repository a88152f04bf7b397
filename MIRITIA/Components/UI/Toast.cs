using System;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android;
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Speech.Tts;
using Java.Util;


namespace MIRITIA.Components.UI
{   
    /// <summary>
    /// Keeps the last toast shown so the next call can cancel it.
    /// </summary>
    public class Toast
    {
		//Toast da visualizzare
		public static Android.Widget.Toast   m_currToast;

        //TTS
        static TTSManager m_TTSManager;
        
        public static Android.Widget.Toast MakeText(Android.Content.Context context, String text, ToastLength length)
        {
            Color background = Color.Transparent;
            // A zero style value means no background is configured, so the toast keeps Transparent
            // and DoMakeText leaves the system background alone.
            if(StyleManager.Toast_BackgroundStyle!=0)
            {                
                background = new Color(StyleManager.Toast_BackgroundStyle);
            }
            return DoMakeText(context, text, length, background);
           
        }

        public static Android.Widget.Toast MakeText(Android.Content.Context context, String text, ToastLength length, Color background)
        {            
            return DoMakeText(context, text, length, background);
        }        

        static Android.Widget.Toast DoMakeText(Android.Content.Context context, String messaggio, ToastLength length, Color background)
        {
			// Only one toast is tracked: cancelling the previous one makes a new message replace
			// it at once instead of queuing behind it.
			if (m_currToast != null)
            {
                //Vi era un toast precedente, lo cancello
                m_currToast.Cancel();                
            }
            //Creo il nuovo Toast
            Android.Widget.Toast at = Android.Widget.Toast.MakeText(Android.App.Application.Context, messaggio, length);
                        
            // The text style and background are applied only below Android 11 (API 30); from R on,
            // customising the view of a text toast is not supported, and at.View can be null
            // there.
            if (Build.VERSION.SdkInt < BuildVersionCodes.R)
            {
                //Dalla versione 11 il background non può più essere modificato
                if (StyleManager.Toast_Style > 0)
                {
                    ((TextView)at.View.FindViewById(Android.Resource.Id.Message)).SetTextAppearance(Android.App.Application.Context, StyleManager.Toast_Style);
                }
                // Transparent is the "no colour" marker, so a caller cannot request a truly
                // transparent background.
                if (background != Android.Graphics.Color.Transparent)
                {
                    //Imposto il backgroud
                    at.View.SetBackgroundColor(background);
                }
            }
            //Recupero il riferimento al toast

            m_currToast = at;

            return at;

        }
    }

    /// <summary>
    /// TTSEngine
    /// </summary>
    public class TTSManager : Java.Lang.Object, TextToSpeech.IOnInitListener
    {		
        TextToSpeech m_tts;

        /// <summary>
        /// Avvia il servizio
        /// </summary>
        public TTSManager(Context context)
        {           
            // m_tts is always null in a new instance, so every TTSManager starts its own engine.
            if (m_tts == null)
            {
                m_tts = new TextToSpeech(context, this);
            }
        }
        
        /// <summary>
        /// Init del TTS
        /// </summary>
        /// <param name="status">status</param>
        public void OnInit(Android.Speech.Tts.OperationResult status)
        {
            
            // The language is set only after the engine reports success; before OnInit runs, Speak
            // may produce nothing.
            if (status == Android.Speech.Tts.OperationResult.Success)
            {
                //Impostiamo il Language in italiano
                m_tts.SetLanguage(Java.Util.Locale.Italy);
            }


        }

        /// <summary>
        /// Pronuncia il testo
        /// </summary>
        /// <param name="text">Testo da speackerare</param>
        public void Speak(string text)
        {
            //Text to Speech
            m_tts.Speak(text, QueueMode.Flush, null);
        }
        
    }

}
