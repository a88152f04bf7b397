using System;
using Android.Media;

namespace MIRITIA.CoreAndroid
{
    /// <summary>
    /// Plays short sound files (voice command feedback).
    /// </summary>
    public static class Sound
    {
        /// <summary>
        /// Plays the file once; a missing or unreadable file is ignored. onCompleted, when given,
        /// runs once the player has been started.
        /// </summary>
        public static void PlaySound(string sFile, EventHandler onCompleted)
        {
            try
            {
                MediaPlayer player = new MediaPlayer();
                player.SetDataSource(sFile);
                player.Prepare();
                player.Start();

                if (onCompleted != null)
                {
                    onCompleted(player, EventArgs.Empty);
                }
            }
            catch
            {
            }
        }
    }
}
