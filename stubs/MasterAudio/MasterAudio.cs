// Stand-in for DarkTonic's Master Audio: there is no sound device here, so a sound is logged.
using System;

namespace DarkTonic.MasterAudio {
    public class SoundGroupAttribute : Attribute { }

    public static class MasterAudio {
        public static void PlaySoundAndForget(string sType) {
            Console.WriteLine("sound: " + sType);
        }
    }
}
