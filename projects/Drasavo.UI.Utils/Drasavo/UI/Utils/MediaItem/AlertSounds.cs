/*
 * Plays an embedded WAV resource a given number of times, two seconds apart, and returns 0 when
 * finished. If the resource stream cannot be found, nothing plays and 0 is still returned.
 */
using Drasavo.Data.General;
using Drasavo.Data.S52;
using System;
using System.IO;
using System.Media;
using System.Reflection;
using System.Threading.Tasks;

namespace Drasavo.UI.Utils.MediaItem
{
    public static class AlertSounds
    {
        public async static Task<int> Beep(int count = 1)
        {
            string resName = string.Format("Drasavo.IO.NMEA.Sound.{0}",
                                            "beep-07.wav");

            // The resource is looked up in the assembly that defines AlertSound, so resName must
            // match a resource embedded there.
            Assembly theAssembly = Assembly.GetAssembly(typeof(Drasavo.IO.Sound.AlertSound));

            using (Stream soundStream = theAssembly.GetManifestResourceStream(resName))
            {
                if (soundStream != null)
                {
                    using (SoundPlayer soundPlayer = new SoundPlayer(soundStream))
                    {
                        try
                        {
                            for (int i = 1; i <= count; i++)
                            {
                                soundPlayer.Play();
                                // SoundPlayer.Play returns at once, so this delay is what spaces
                                // the plays. It also runs after the last play, so count 3 takes
                                // about six seconds.
                                await Task.Delay(2000);
                            }
                        }
                        catch (Exception ex)
                        {
                            new ExceptionHandler(ex, "Alert Sound");
                        }
                    }
                }
            }
            return 0;
        }
    }
}
